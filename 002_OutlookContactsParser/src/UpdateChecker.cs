/*
 * Checks a remote XML manifest for a newer build of this add-in, at most once every
 * DayUpdateInterval days, on a background thread fed by a blocking queue. StartSurveillance must
 * run first, because CheckUpdate does nothing until _is_running is set; StopSurveillance completes
 * the queue. A Build element whose Name equals AppName and whose Version is above CurrentVersion
 * sets UpdateLink and VersionAvailable and marks the parent NotUpdated. Network, parsing and
 * version errors are swallowed, and the state stays as it was.
 */
using System;
using System.Net;
using System.IO;
using System.Collections.Concurrent;


using System.Xml;
using System.Threading;



namespace OutlookContactsParser
{
    public partial class UpdateChecker
    {      
        public enum UpdateState
        {
            Updated,
            NotUpdated
        }

        static readonly string AppName = "Outlook";
        static readonly string CurrentVersion = "1.4.0.0";
        static readonly string DownloadPath = "https://updates.example/version.xml";
        static readonly uint DayUpdateInterval = 3;
        
        ThisAddIn _parent;
        DateTime _lastCheckTime;

        string _availableVersionName;
        public string UpdateLink { get; set; }
        public string VersionAvailable
        {
            get { return _availableVersionName; }
            set { _availableVersionName = value; }

        }

        /// <summary>
        /// _is_running is volatile because CheckUpdate and StopSurveillance use it from threads
        /// other than the worker.
        /// </summary>
        Thread _thread;
        BlockingCollection<VoidCallback> _taskQueue;
        volatile bool _is_running;

        public UpdateChecker(ThisAddIn parent)
        {
            _parent = parent;
            _lastCheckTime = DateTime.MinValue;
            _availableVersionName = CurrentVersion;
            _taskQueue = new BlockingCollection<VoidCallback>();
        }

        /// <summary>
        /// Runs queued tasks one at a time on the worker thread and swallows their exceptions. The
        /// loop ends once the queue is completed and drained, or right after a task once
        /// _is_running is false.
        /// </summary>
        private void HandleTasks()
        {
            foreach (VoidCallback task in _taskQueue.GetConsumingEnumerable())
            {
                try
                {
                    task();
                }
                catch (System.Exception)
                {
                }
                if (!_is_running) break;
            }
        }

        public void StartSurveillance()
        {
            _thread = new Thread(HandleTasks); 
            _thread.Start();
            // The flag is set only after the thread starts. This holds because the worker reads it
            // only after a task, and no task can be queued before it is true.
            _is_running = true;
        }

        public void StopSurveillance()
        {
            _is_running = false;
            _taskQueue.CompleteAdding();
        }

        /// <summary>
        /// Queues one check when running and when TimeToUpdate allows it. TimeToUpdate moves the
        /// last-check time forward even if the download later fails.
        /// </summary>
        public void CheckUpdate()
        {                       

            if (!_is_running || !TimeToUpdate()) return;

            _taskQueue.Add( () => {
                try
                {
                    string xml;
                    using (WebClient client = new WebClient())
                    {
                        xml = client.DownloadString(DownloadPath);
                    }
                    XmlDocument xmldoc = new XmlDocument();
                    // With no resolver, DTDs and external entities named in the downloaded XML are
                    // not fetched.
                    xmldoc.XmlResolver = null;
                    xmldoc.LoadXml(xml);
                    XmlNodeList buildList = xmldoc.GetElementsByTagName("Build");
                    for (int i = 0; i < buildList.Count; i++)
                    {
                        XmlNode node = buildList[i];
                        // A malformed Version value makes the Version constructor throw, which
                        // ends the whole check without looking at later Build nodes. The first
                        // matching node wins.
                        if (node.Attributes["Name"] != null &&
                            node.Attributes["Name"].Value == AppName &&
                            node.Attributes["Version"] != null &&
                            new Version(node.Attributes["Version"].Value) > new Version(CurrentVersion) &&
                            node.Attributes["Path"] != null)
                        {
                            this.UpdateLink = node.Attributes["Path"].Value;
                            this.VersionAvailable = node.Attributes["Version"].Value;
                            _parent.UpdateState = UpdateChecker.UpdateState.NotUpdated;
                            break;
                        }
                    }
                }
                catch (System.Exception)
                {
                    return;
                }
            });}

        /// <summary>
        /// Returns true on the first call, since _lastCheckTime starts at DateTime.MinValue, and
        /// again once three days have passed. Each true result records now, so a check at 10:00
        /// allows the next one three days later at 10:00.
        /// </summary>
        public bool TimeToUpdate()
        {
            DateTime now = DateTime.UtcNow;
            if (now > _lastCheckTime)
            {
                TimeSpan time = now - _lastCheckTime;
                if (time.TotalDays >= DayUpdateInterval)
                {
                    _lastCheckTime = now;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does the same download and match as the task queued by CheckUpdate, but on the calling
        /// thread and without the time or running checks.
        /// </summary>
        private void HandleUpdateTask()
        {
            try
            {
                string xml;
                using (WebClient client = new WebClient())
                {
                    xml = client.DownloadString(DownloadPath);
                }
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.LoadXml(xml);
                XmlNodeList buildList = xmldoc.GetElementsByTagName("Build");
                for (int i = 0; i < buildList.Count; i++)
                {
                    XmlNode node = buildList[i];
                    if (node.Attributes["Name"] != null &&
                        node.Attributes["Name"].Value == AppName &&
                        node.Attributes["Version"] != null &&
                        new Version(node.Attributes["Version"].Value) > new Version(CurrentVersion) &&
                        node.Attributes["Path"] != null)
                    {
                        this.UpdateLink = node.Attributes["Path"].Value;
                        this.VersionAvailable = node.Attributes["Version"].Value;
                        _parent.UpdateState = UpdateChecker.UpdateState.NotUpdated;
                        break;
                    }
                }
            }
            catch (System.Exception)
            {
                return;
            }  
        }

    }
}
