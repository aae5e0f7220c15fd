/*
 * Attaches a contacts task pane to one Outlook inspector window. It creates the pane control with
 * that inspector and shows the pane. When the inspector closes, it removes the pane and disposes
 * its control.
 */
using System;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Tools;

namespace OutlookContactsParser
{
    public class InspectorWrapper
    {
        private Outlook.Inspector inspector;
        private CustomTaskPane taskPane;

        /// <summary>
        /// Adds a contacts pane to the inspector, which loads the inspector's mail; closing the
        /// inspector removes the pane.
        /// </summary>
        public InspectorWrapper(Outlook.Inspector Inspector)
        {
            inspector = Inspector;
            // Unlike the explorer case, the control gets the inspector itself, so it can read the
            // open item directly.
            TaskPaneControl control = new TaskPaneControl(inspector, Globals.ThisAddIn);
            // This replaces the add-in's shared taskPaneControl, so the latest window created
            // wins.
            Globals.ThisAddIn.taskPaneControl = control;
            taskPane = Globals.ThisAddIn.CustomTaskPanes.Add(control, ThisAddIn.TaskPaneTitle, inspector);
            taskPane.VisibleChanged += new EventHandler(TaskPane_VisibleChanged);
            taskPane.Visible = true;

            ((Outlook.InspectorEvents_Event)inspector).Close += new Outlook.InspectorEvents_CloseEventHandler(Inspector_Close);
        }

        private void Inspector_Close()
        {
            // The pane is removed before its control is disposed, and both references are then
            // cleared.
            Globals.ThisAddIn.CustomTaskPanes.Remove(taskPane);
            taskPane.Control.Dispose();
            taskPane = null;
            inspector = null;
        }

        private void TaskPane_VisibleChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// This is null after the inspector closes.
        /// </summary>
        public CustomTaskPane CustomTaskPane
        {
            get { return taskPane; }
        }
    }
}
