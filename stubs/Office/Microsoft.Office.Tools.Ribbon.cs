// Stand-in for the VSTO runtime's ribbon types (Microsoft.Office.Tools.Ribbon) that the add-in's
// ribbon collection derives from.
namespace Microsoft.Office.Tools.Ribbon
{
    public interface RibbonFactory
    {
    }

    public class RibbonCollectionBase
    {
        protected RibbonCollectionBase(RibbonFactory factory)
        {
        }
    }
}
