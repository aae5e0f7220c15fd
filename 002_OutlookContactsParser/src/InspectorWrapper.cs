using System;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Tools;

namespace OutlookContactsParser
{
    /// <summary>
    /// Holds one Outlook inspector and its task pane; the pane is exposed read-only.
    /// </summary>
    public class InspectorWrapper
    {
        private Outlook.Inspector inspector;
        private CustomTaskPane taskPane;

        /// <summary>
        /// The handler is empty, so visibility changes of the pane have no effect.
        /// </summary>
        private void TaskPane_VisibleChanged(object sender, EventArgs e)
        {

        }

        public CustomTaskPane CustomTaskPane
        {
            get { return taskPane; }
        }
    }
}
