// Stand-in for the VSTO runtime's ribbon types (Microsoft.Office.Tools.Ribbon) that the add-in's
// ribbon collection derives from.
namespace Microsoft.Office.Tools.Ribbon
{
    public interface RibbonFactory
    {
    }

    public class RibbonCollectionBase
    {
        private readonly RibbonFactory factory;

        protected RibbonCollectionBase(RibbonFactory factory)
        {
            this.factory = factory;
        }
    }
}
