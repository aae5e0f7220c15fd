// Stand-in for the VSTO runtime's task panes (Microsoft.Office.Tools): a pane holds a user control
// for one explorer or inspector window; the host here shows none of them.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Office.Tools
{
    public class CustomTaskPane
    {
        private bool visible;

        internal CustomTaskPane(UserControl control)
        {
            Control = control;
        }

        public event EventHandler VisibleChanged;

        public UserControl Control { get; private set; }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value)
                    return;
                visible = value;
                VisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class CustomTaskPaneCollection
    {
        private readonly List<CustomTaskPane> panes = new List<CustomTaskPane>();

        internal CustomTaskPaneCollection()
        {
        }

        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            CustomTaskPane pane = new CustomTaskPane(control);
            panes.Add(pane);
            return pane;
        }

        /// <summary>
        /// Takes the pane off the list only; its control is left to the caller.
        /// </summary>
        public bool Remove(CustomTaskPane customTaskPane)
        {
            return panes.Remove(customTaskPane);
        }
    }
}
