// Stand-in for Outlook's windows: explorers (a folder view with its selection) and inspectors
// (one item open in its own window), opened and closed by the host.
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn
{
    public class OutlookExplorer : Explorer
    {
        private readonly OutlookApplication application;
        private ExplorerEvents_CloseEventHandler close;

        internal OutlookExplorer(OutlookApplication application, MAPIFolder folder)
        {
            this.application = application;
            CurrentFolder = folder;
            Selection = new OutlookSelection(new object[0]);
        }

        public MAPIFolder CurrentFolder { get; private set; }
        public Selection Selection { get; private set; }

        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;

        event ExplorerEvents_CloseEventHandler ExplorerEvents_Event.Close
        {
            add { close += value; }
            remove { close -= value; }
        }

        public void Select(params object[] items)
        {
            Selection = new OutlookSelection(items);
            SelectionChange?.Invoke();
        }

        public void Close()
        {
            close?.Invoke();
            application.Closed(this);
        }
    }

    public class OutlookInspector : Inspector
    {
        private readonly OutlookApplication application;
        private InspectorEvents_CloseEventHandler close;

        internal OutlookInspector(OutlookApplication application, object item)
        {
            this.application = application;
            CurrentItem = item;
        }

        public object CurrentItem { get; private set; }

        event InspectorEvents_CloseEventHandler InspectorEvents_Event.Close
        {
            add { close += value; }
            remove { close -= value; }
        }

        public void Close()
        {
            close?.Invoke();
            application.Closed(this);
        }
    }

    public class OutlookSelection : ItemList<object>, Selection
    {
        internal OutlookSelection(IEnumerable<object> items) : base(items)
        {
        }

        public object this[object Index]
        {
            get { return Get(Index); }
        }
    }

    public class OutlookExplorers : ItemList<Explorer>, Explorers
    {
        internal OutlookExplorers() : base(new Explorer[0])
        {
        }

        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;

        internal Explorer Last
        {
            get { return items.Count > 0 ? items[items.Count - 1] : null; }
        }

        internal void Add(Explorer explorer)
        {
            items.Add(explorer);
            NewExplorer?.Invoke(explorer);
        }

        internal void Remove(Explorer explorer)
        {
            items.Remove(explorer);
        }
    }

    public class OutlookInspectors : ItemList<Inspector>, Inspectors
    {
        internal OutlookInspectors() : base(new Inspector[0])
        {
        }

        public event InspectorsEvents_NewInspectorEventHandler NewInspector;

        internal void Add(Inspector inspector)
        {
            items.Add(inspector);
            NewInspector?.Invoke(inspector);
        }

        internal void Remove(Inspector inspector)
        {
            items.Remove(inspector);
        }
    }
}
