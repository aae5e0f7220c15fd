/*
 * Supplies two WPF value converters, which turn a list of deals into a total price and into
 * whether that total should be shown, and the add-in class itself. On startup the add-in reads the
 * saved licence key, starts the CRM client and the contacts cache, and starts update checks and a
 * background licence check. It also hooks search completion and wraps every explorer and inspector
 * window, both those already open and those opened later. Licence, connection and update states
 * are kept in fields, and their setters raise events for the panes. Finished searches tagged with
 * a contact id refill that contact's mail and attachment lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Microsoft.Office.Tools.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;

using Microsoft.Office.Tools.Ribbon;
using System.Windows.Forms.Integration;

using Microsoft.Office.Core;


using CoreSystem.Collections;

namespace OutlookContactsParser
{
    /// <summary>
    /// Sums the Price of every deal in a bound list and appends the first deal's currency: deals of
    /// 100 and 250.5 in USD give "350.5 USD", with the number formatted in the current culture.
    /// Anything but a non-empty list gives "NaN".
    /// </summary>
    [System.Windows.Markup.MarkupExtensionReturnType(typeof(TotalPriceConverter))]
	internal class TotalPriceConverter : System.Windows.Markup.MarkupExtension, System.Windows.Data.IValueConverter
	{
		private static TotalPriceConverter _converter;

		/// <summary>
		/// Every XAML use shares one instance, created on first use.
		/// </summary>
		public override object ProvideValue(System.IServiceProvider serviceProvider)
		{
			return TotalPriceConverter._converter ?? (TotalPriceConverter._converter = new TotalPriceConverter());
		}
		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{  
            if (!(value is System.Collections.IList))
                return "NaN";
            var list = (System.Collections.IList)value;

            if (list.Count > 0)
            {   
                // The first deal's currency stands for the whole sum; the visibility converter
                // below hides the total when the currencies differ.
                DealDataAMOCRM firstDeal = list.Cast<DealDataAMOCRM>().First();
                decimal totalPrice = 0;
                foreach (var deal in list.Cast<DealDataAMOCRM>())
                {
                    totalPrice += deal.Price;
                }
                return totalPrice.ToString() + " " + firstDeal.Currency;
            } 
            else
            {
                return "NaN";    
            }          
		}
		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Converting back yields the value's text.
			return value.ToString();
		}
	}

    /// <summary>
    /// Yields "Hidden" when the value is not a list, or when any deal has an empty currency or one
    /// unlike the first deal's: USD with USD gives "Visible", while USD with EUR gives "Hidden". An
    /// empty list gives "Visible".
    /// </summary>
    [System.Windows.Markup.MarkupExtensionReturnType(typeof(TotalPriceVisibilityConverter))]
    internal class TotalPriceVisibilityConverter : System.Windows.Markup.MarkupExtension, System.Windows.Data.IValueConverter
	{
		private static TotalPriceVisibilityConverter _converter;

		public override object ProvideValue(System.IServiceProvider serviceProvider)
		{
			return TotalPriceVisibilityConverter._converter ?? (TotalPriceVisibilityConverter._converter = new TotalPriceVisibilityConverter());
		}
		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{  
            if (!(value is System.Collections.IList))
                return "Hidden";
            var list = (System.Collections.IList)value;

            if (list.Count > 0)
            {   
                DealDataAMOCRM firstDeal = list.Cast<DealDataAMOCRM>().First();
                foreach (var deal in list.Cast<DealDataAMOCRM>())
                {   //если валюты различаются - то суммарная стоимость отображаться не должна
                    if ((deal.Currency != firstDeal.Currency)||(deal.Currency.Length == 0))
                        return "Hidden";
                }
            } 
            return "Visible";
		}
		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value.ToString();
		}
	}

    /// <summary>
    /// The add-in itself: Outlook constructs it and raises Startup. It owns the CRM client of its
    /// edition, the contacts cache, the licence and update checks, and a task pane for every
    /// explorer and inspector, and passes their states on to the panes through events.
    /// </summary>
    public sealed partial class ThisAddIn
    {
        /// <summary>
        /// None is the state before SetLicense has been called with a result.
        /// </summary>
        public enum LicenseState
        {
            None,
            Failure,
            NoLicense,
            Active
        }

        /// <summary>
        /// Snapshot built by GetLicenseInfo.
        /// </summary>
        public class LicenseInfo
        {
            public LicenseState LicenseState { get; set; }
            public int DaysLeft { get; set; }
            public int MaxClients { get; set; }
            public bool MaxClientsExceeded { get; set; }
        }

        public const string TaskPaneTitle = "Контакты CRM";
        /// <summary>
        /// The licence checker authenticates the server under this name.
        /// </summary>
        private const string LicenseServer = "license.vendor.example";

        /// <summary>
        /// Static access to the running add-in through the Globals object.
        /// </summary>
        public static ThisAddIn Instance
        {
            get { return Globals.ThisAddIn; }
        }

        public ClientsCache clients_cache;
        public UpdateChecker update_checker;

        /// <summary>
        /// Mails and attachments of each known contact, keyed by CRM id; the search-complete
        /// handler fills them and the panes show them.
        /// </summary>
        public Dictionary<int, DispatchedObservableCollection<MailReference>> searchResults = new Dictionary<int, DispatchedObservableCollection<MailReference>>();
        /// <summary>
        /// Created together with the mail list for the same id by the search-complete handler.
        /// </summary>
        public Dictionary<int, DispatchedObservableCollection<AttachmentReference>> attachResults = new Dictionary<int, DispatchedObservableCollection<AttachmentReference>>();
        public Dictionary<int, DateTime> searchTimes = new Dictionary<int, DateTime>();
        public TimeSpan advancedSearchTimeout = new TimeSpan(0, 5, 0);

        /// <summary>
        /// Each of these events is raised on every assignment by the matching setter, or by
        /// SetLicense for the licence, even when the value is unchanged.
        /// </summary>
        public event EventHandler<EventArg<LicenseState>> LicenseStateResultArrived;
        public event EventHandler<EventArg<Bitrix24Authenticator.AuthenticationResult.ResultState>> ConnectionStateResultArrived;
        public event EventHandler<EventArg<UpdateChecker.UpdateState>> UpdateStateResultArrived;
        public event VoidCallback AuthenticationExpired;

        private LicenseChecker license_checker;
        private System.Threading.Thread license_thread;
        /// <summary>
        /// Declared volatile, so that a read on one thread sees a state written on another.
        /// </summary>
        private volatile LicenseState license_state = LicenseState.None;
        private string license_key;
        private Bitrix24Authenticator.AuthenticationResult.ResultState connection_state = Bitrix24Authenticator.AuthenticationResult.ResultState.Undefined;
        private UpdateChecker.UpdateState update_state = UpdateChecker.UpdateState.Updated;

        /// <summary>
        /// Kept in fields, so that the collections whose NewExplorer and NewInspector events are
        /// hooked stay referenced while the add-in runs.
        /// </summary>
        private Outlook.Explorers explorers;
        private Outlook.Inspectors inspectors;
        /// <summary>
        /// Each wrapper stays in its list until its window raises Close.
        /// </summary>
        private List<ExplorerWrapper> explorerWrappers = new List<ExplorerWrapper>();
        private List<InspectorWrapper> inspectorWrappers = new List<InspectorWrapper>();
        /// <summary>
        /// The pane the user works in. It is kept as a plain control, so that the add-in itself
        /// loads where the WPF view cannot.
        /// </summary>
        private System.Windows.Forms.Control task_pane_control;

        public TaskPaneControl taskPaneControl
        {
            // The stored control is cast on every read, so a control of any other type throws
            // InvalidCastException here.
            get { return (TaskPaneControl)task_pane_control; }
            set { task_pane_control = value; }
        }

        /// <summary>
        /// Setting a new key checks the licence again.
        /// </summary>
        public string LicenseKey
        {
            get { return license_key; }
            set
            {
                license_key = value;
                // Every assignment starts a new licence check, even when the key is the same.
                CheckLicense();
            }
        }

        public Bitrix24Authenticator.AuthenticationResult.ResultState ConnectionState
        {
            get { return connection_state; }
            set
            {
                connection_state = value;
                ConnectionStateResultArrived?.Invoke(this, new EventArg<Bitrix24Authenticator.AuthenticationResult.ResultState>(value));
            }
        }

        public UpdateChecker.UpdateState UpdateState
        {
            get { return update_state; }
            set
            {
                update_state = value;
                UpdateStateResultArrived?.Invoke(this, new EventArg<UpdateChecker.UpdateState>(value));
            }
        }

        partial void StartCrmClient();
        partial void FinishCrmClient();

        /// <summary>
        /// The CRM client starts before the cache, whose worker thread begins at once and sends its
        /// requests through that client. Windows already open are wrapped before the handlers are
        /// attached, so they get the same handling as windows opened later.
        /// </summary>
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            license_key = Properties.Settings.Default.LicenseKey;
            StartCrmClient();
            clients_cache = new ClientsCache(this);
            update_checker = new UpdateChecker(this);
            update_checker.StartSurveillance();
            update_checker.CheckUpdate();
            CheckLicense();

            Application.AdvancedSearchComplete += new Outlook.ApplicationEvents_11_AdvancedSearchCompleteEventHandler(Application_AdvancedSearchComplete);

            explorers = Application.Explorers;
            inspectors = Application.Inspectors;
            foreach (Outlook.Explorer explorer in explorers)
                Explorers_NewExplorer(explorer);
            foreach (Outlook.Inspector inspector in inspectors)
                Inspectors_NewInspector(inspector);
            explorers.NewExplorer += new Outlook.ExplorersEvents_NewExplorerEventHandler(Explorers_NewExplorer);
            inspectors.NewInspector += new Outlook.InspectorsEvents_NewInspectorEventHandler(Inspectors_NewInspector);
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            // The cache stops first, while the CRM client still exists. The licence thread is
            // joined last and with no time limit, so shutdown waits for a check that is still
            // running.
            clients_cache.Finish();
            FinishCrmClient();
            update_checker.StopSurveillance();
            license_thread.Join();
        }

        private void Explorers_NewExplorer(Outlook.Explorer Explorer)
        {
            ExplorerWrapper wrapper = new ExplorerWrapper(Explorer);
            explorerWrappers.Add(wrapper);
            ((Outlook.ExplorerEvents_Event)Explorer).Close += () => explorerWrappers.Remove(wrapper);
        }

        private void Inspectors_NewInspector(Outlook.Inspector Inspector)
        {
            InspectorWrapper wrapper = new InspectorWrapper(Inspector);
            inspectorWrappers.Add(wrapper);
            ((Outlook.InspectorEvents_Event)Inspector).Close += () => inspectorWrappers.Remove(wrapper);
        }

        /// <summary>
        /// Asks the licence server on a background thread; the result arrives through SetLicense.
        /// </summary>
        private void CheckLicense()
        {
            // Each call creates a fresh thread and a fresh checker and overwrites both fields.
            // Shutdown joins only the thread started last, and GetLicenseInfo reads only the
            // checker created last.
            license_thread = new System.Threading.Thread(() =>
            {
                license_checker = new LicenseChecker(this, LicenseServer);
                license_checker.CheckLicense();
            });
            license_thread.Start();
        }

        public LicenseState GetLicense()
        {
            return license_state;
        }

        public void SetLicense(LicenseState state)
        {
            license_state = state;
            LicenseStateResultArrived?.Invoke(this, new EventArg<LicenseState>(state));
        }

        /// <summary>
        /// license_checker is assigned on the licence thread, so until that thread has run,
        /// DaysLeft, MaxClients and MaxClientsExceeded keep their default values.
        /// </summary>
        public LicenseInfo GetLicenseInfo()
        {
            LicenseInfo info = new LicenseInfo();
            info.LicenseState = license_state;
            if (license_checker != null)
            {
                info.DaysLeft = license_checker.Days_Left;
                info.MaxClients = license_checker.Max_Clients;
                info.MaxClientsExceeded = license_checker.MaxClientsExceeded;
            }
            return info;
        }

        public void NotifyAuthenticationExpired()
        {
            AuthenticationExpired?.Invoke();
        }

        /// <summary>
        /// A search tagged "cid=&lt;id&gt;" was started for that contact: its mails and their
        /// attachments replace what the contact showed, newest first.
        /// </summary>
        private void Application_AdvancedSearchComplete(Outlook.Search SearchObject)
        {
            string tag = SearchObject.Tag;
            int id;
            // Only a tag of "cid=" followed by an integer is handled: "cid=42" gives id 42, while
            // a missing tag, other text or "cid=x" ends the handler here.
            if (tag == null || !tag.StartsWith("cid=") || !int.TryParse(tag.Substring(4), out id))
                return;

            List<MailReference> mails = new List<MailReference>();
            List<AttachmentReference> attachments = new List<AttachmentReference>();
            foreach (object item in SearchObject.Results)
            {
                // The results can hold items other than mails; those items are skipped.
                Outlook.MailItem mail = item as Outlook.MailItem;
                if (mail == null)
                    continue;
                mails.Add(new MailReference(this) { Subject = mail.Subject, ItemId = mail.EntryID, SenderName = mail.SenderName, ReceivedTime = mail.ReceivedTime });
                // Each attachment carries its mail's sender, received time and EntryID.
                foreach (Outlook.Attachment attachment in mail.Attachments)
                {
                    attachments.Add(new AttachmentReference(this) { DisplayName = attachment.DisplayName, FileName = attachment.FileName,
                        SenderName = mail.SenderName, ReceivedTime = mail.ReceivedTime, MailID = mail.EntryID });
                }
            }
            // Mails are ordered by MailReference's own comparison, and attachments by ReceivedTime
            // with the two operands swapped.
            mails.Sort();
            attachments.Sort((a1, a2) => a2.ReceivedTime.CompareTo(a1.ReceivedTime));

            // Both collections for an id are created together, so the attachment collection exists
            // whenever the mail collection does.
            if (!searchResults.ContainsKey(id))
            {
                searchResults[id] = new DispatchedObservableCollection<MailReference>();
                attachResults[id] = new DispatchedObservableCollection<AttachmentReference>();
            }
            // The existing collections are refilled rather than replaced, so a pane bound to them
            // keeps the same reference; each refill raises a Clear notification followed by one
            // Reset from AddRange.
            searchResults[id].Clear();
            searchResults[id].AddRange(mails);
            attachResults[id].Clear();
            attachResults[id].AddRange(attachments);
        }

        #region VSTO generated code

        /// <summary>
        /// Hooks Startup and Shutdown, whose handlers do all the setup and teardown.
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        #endregion
    }
}
