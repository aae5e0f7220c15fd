// Stand-in for the Office shared library (Microsoft.Office.Core): the task pane dock positions.
namespace Microsoft.Office.Core
{
    public enum MsoCTPDockPosition
    {
        msoCTPDockPositionLeft = 0,
        msoCTPDockPositionTop = 1,
        msoCTPDockPositionRight = 2,
        msoCTPDockPositionBottom = 3,
        msoCTPDockPositionFloating = 4,
    }
}
