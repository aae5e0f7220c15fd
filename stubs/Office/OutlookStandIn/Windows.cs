// Stand-in for Outlook's window collections: this host opens no explorer or inspector, so both
// stay empty.
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn
{
    public class OutlookExplorers : ItemList<Explorer>, Explorers
    {
        internal OutlookExplorers() : base(new Explorer[0])
        {
        }

        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;
    }

    public class OutlookInspectors : ItemList<Inspector>, Inspectors
    {
        internal OutlookInspectors() : base(new Inspector[0])
        {
        }

        public event InspectorsEvents_NewInspectorEventHandler NewInspector;
    }
}
