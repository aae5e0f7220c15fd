/*
 * Attaches a contacts task pane to one Outlook explorer window and keeps it in step with that
 * window. The constructor builds the pane and subscribes to the explorer's events. Each selection
 * change passes the explorer to the pane's control. When the window closes, the pane is removed
 * and its control is disposed.
 */
using System;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Tools;


namespace OutlookContactsParser
{
    public class ExplorerWrapper
    {
        private Outlook.Explorer explorer;
        private CustomTaskPane taskPane;

        /// <summary>
        /// Adds a contacts pane to the explorer; selecting a mail there loads it, and closing the
        /// explorer removes the pane.
        /// </summary>
        public ExplorerWrapper(Outlook.Explorer Explorer)
        {
            explorer = Explorer;
            // The inspector argument is null because an explorer has no single open item, so the
            // control gets its mail only through SelectionChanged.
            TaskPaneControl control = new TaskPaneControl(null, Globals.ThisAddIn);
            // This overwrites the add-in's shared taskPaneControl, so it ends up pointing at
            // whichever pane was built last.
            Globals.ThisAddIn.taskPaneControl = control;
            // Passing the explorer binds the pane to that window, so it shows only there.
            taskPane = Globals.ThisAddIn.CustomTaskPanes.Add(control, ThisAddIn.TaskPaneTitle, explorer);
            taskPane.VisibleChanged += new EventHandler(TaskPane_VisibleChanged);
            taskPane.Visible = true;

            // The cast to ExplorerEvents_Event on the next line is needed because Explorer also
            // has a Close method, and the cast picks the Close event instead.
            explorer.SelectionChange += new Outlook.ExplorerEvents_10_SelectionChangeEventHandler(Explorer_SelectionChange);
            ((Outlook.ExplorerEvents_Event)explorer).Close += new Outlook.ExplorerEvents_CloseEventHandler(Explorer_Close);
        }

        private void Explorer_SelectionChange()
        {
            ((TaskPaneControl)taskPane.Control).SelectionChanged(explorer);
        }

        private void Explorer_Close()
        {
            // The pane is removed from the collection before its control is disposed, and the
            // fields are cleared afterwards.
            Globals.ThisAddIn.CustomTaskPanes.Remove(taskPane);
            taskPane.Control.Dispose();
            taskPane = null;
            explorer = null;
        }

        private void TaskPane_VisibleChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// This returns null once the explorer has closed.
        /// </summary>
        public CustomTaskPane CustomTaskPane
        {
            get { return taskPane; }
        }

    }
}
