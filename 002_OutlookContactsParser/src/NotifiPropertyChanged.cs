/*
 * Holds the view models behind the add-in's panel, built on a base class that raises
 * PropertyChanged by property name. AccordeonModel listens to the add-in's connection, license,
 * update and authentication events and to its own Contacts and Notifications collections. Each
 * such change recomputes the one State the panel displays. Notifications render a FlowDocument
 * from a formatter and a parameter, and a new update or authentication notice replaces an earlier
 * one of the same type. LicenseModel carries the license error text and action, and PhoneInfo is a
 * comparable phone entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Forms.Integration;
using System.Windows.Controls.Primitives;
using CoreSystem.Collections;

namespace OutlookContactsParser
{
    public class NotifiPropertyChanged: INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached. The name passed must match the bound
        /// property's name for a WPF binding to refresh.
        /// </summary>
        protected void OnChange(string property_name)
        {
            if(PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property_name));
        }
    }

    public partial class AccordeonModel : NotifiPropertyChanged
    {
        public CommandClass OpenSettings { get; set; }
        public CommandClass Buy { get; set; }
        public CommandClass ShowHelp { get; set; }
        public DispatchedObservableCollection<ContactDataAMOCRMBase> Contacts { get; set; }
        public DispatchedObservableCollection<Notification> Notifications { get; set; }
        /// <summary>
        /// These statics are reassigned by every AccordeonModel constructor. IgnoreContactCommand
        /// therefore holds the Contacts collection of the most recently constructed model.
        /// </summary>
        public static IgnoreContactCommand IgnoreContactCommand;
        public static OpenCompanyPage OpenCompanyPageCommand;
        public static OpenUserPage OpenUserPageCommand;
        private AccordeonState _state;

        public CommandClass Expanded { get; set; }

        /// <summary>
        /// Each of these is built once per model and reused. ToggleNotification can then find the
        /// same notification instance in Notifications, and UpdateLicenseState can switch
        /// LicenseModel between the two fixed objects.
        /// </summary>
        private readonly Notification LICENSE_EXPIRES_IN_5_DAYS;
        private readonly LicenseModel LICENSE_ERROR_KEY_REJECTED;
        private readonly LicenseModel LICENSE_ERROR_LIMIT_EXCEEDED;

        private ThisAddIn _main;

        public AccordeonModel(ThisAddIn main)
        {
            _main = main;

            OpenSettings = new CommandClass(OpenSettingsForm);
            Buy = new CommandClass(OpenBuySite);
            ShowHelp = new CommandClass(OpenHelpSite);
            // Expanding a known contact asks the cache to load its details, deals and tasks again.
            Expanded = new CommandClass((param) =>
            {
                ContactDataAMOCRMEx contact = param as ContactDataAMOCRMEx;
                if (contact != null)
                    _main.clients_cache.MakeSecondaryRequest(contact.id);
            });

            Contacts = new DispatchedObservableCollection<ContactDataAMOCRMBase>();
            Notifications = new DispatchedObservableCollection<Notification>();

            LICENSE_EXPIRES_IN_5_DAYS = new Notification(LicenseExpireSoonMessage, 0, "Продлить", OpenLicenseSite);
            LICENSE_ERROR_KEY_REJECTED = new LicenseModel()
            {
                Title = "Лицензионный ключ не принят",
                DescriptionFormat = "Ключ не задан, неверен или срок его действия истек.{0}",
                DescriptionData = "",
                Action = "Купить ключ",
                DoAction = new CommandClass(OpenLicenseBuySite)
            };
            LICENSE_ERROR_LIMIT_EXCEEDED = new LicenseModel()
            {
                Title = "Превышено число пользователей",
                DescriptionFormat = "Ключом одновременно могут пользоваться не более {0}.",
                DescriptionData = "",
                Action = "Увеличить лимит",
                DoAction = new CommandClass(OpenLicenseIncreaseSite)
            };

            IgnoreContactCommand = new IgnoreContactCommand() { Contacts = Contacts };
            OpenCompanyPageCommand = new OpenCompanyPage();
            OpenUserPageCommand = new OpenUserPage();

            // Any add or remove in either collection recomputes the screen state. For example, the
            // first contact arriving moves Empty to List when connection and license are fine.
            Contacts.CollectionChanged += Collection_Changed;
            Notifications.CollectionChanged += Collection_Changed;
            Properties.Settings.Default.PropertyChanged += Settings_PropertyChanged;
            _main.ConnectionStateResultArrived += ConnectionState_ResultArrived;
            _main.LicenseStateResultArrived += LicenseState_ResultArrived;
            _main.UpdateStateResultArrived += UpdateState_ResultArrived;
            _main.AuthenticationExpired += AuthenticationExpired;

            // The initial state is computed only after the collections, license models and
            // handlers exist. These calls read Contacts.Count, assign the license models and may
            // change Notifications.
            UpdateConnectionState();
            UpdateLicenseState();
            // An update already found before this model existed is shown at once. Later results
            // arrive through UpdateStateResultArrived.
            if (_main.UpdateState == UpdateChecker.UpdateState.NotUpdated)
                ShowUpdateNotification();
        }

        public AccordeonState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                // The change is raised on every set, even when the new value equals the old one.
                OnChange("State");
            }
        }

        private bool _licenseExpired;
        public bool LicenseExpired { get { return _licenseExpired; } set { _licenseExpired = value; OnChange("LicenseExpired"); } }

        private bool _connectFails;
        private LicenseModel _licenseModel;

        public LicenseModel LicenseModel
        {
            get { return _licenseModel; }
            set { _licenseModel = value; OnChange("LicenseModel"); }
        }

        public bool ConnectFails { get { return _connectFails; } set { _connectFails = value; OnChange("ConnectFails"); } }

        private void UpdateConnectionState()
        {
            Bitrix24Authenticator.AuthenticationResult.ResultState connectionState = ThisAddIn.Instance.ConnectionState;
            // Every result other than Valid counts as a failed connection.
            if (connectionState == Bitrix24Authenticator.AuthenticationResult.ResultState.Valid)
                ConnectFails = false;
            else
                ConnectFails = true;

            UpdateScreenState();
        }

        private void UpdateLicenseState()
        {
            ThisAddIn.LicenseInfo licenseInfo = ThisAddIn.Instance.GetLicenseInfo();

            // None, Failure and NoLicense all mark the license as expired. A state not named here
            // leaves LicenseExpired and LicenseModel unchanged, but still updates the expiry
            // notice below.
            switch (licenseInfo.LicenseState)
            {
                case ThisAddIn.LicenseState.None:
                case ThisAddIn.LicenseState.Failure:
                case ThisAddIn.LicenseState.NoLicense:
                    LicenseExpired = true;
                    if (licenseInfo.MaxClientsExceeded)
                    {
                        LicenseModel = this.LICENSE_ERROR_LIMIT_EXCEEDED;
                        // DescriptionData is written after the model is assigned. Its setter
                        // raises a change for Description, so a bound view shows the new limit.
                        // With MaxClients 10, the {0} in the format is filled with 10.
                        LICENSE_ERROR_LIMIT_EXCEEDED.DescriptionData = licenseInfo.MaxClients.ToString();
                    }
                    else
                        LicenseModel = this.LICENSE_ERROR_KEY_REJECTED;
                    break;
                case ThisAddIn.LicenseState.Active:
                    LicenseExpired = false;
                    break;
            }

            // The days count becomes the message parameter. The notice is shown only for an active
            // license with 5 or fewer days left: DaysLeft 3 adds it, and DaysLeft 6 removes it if
            // it is present.
            this.LICENSE_EXPIRES_IN_5_DAYS.Parameter = (object)licenseInfo.DaysLeft;
            ToggleNotification(this.LICENSE_EXPIRES_IN_5_DAYS, licenseInfo.LicenseState == ThisAddIn.LicenseState.Active && licenseInfo.DaysLeft <= 5);

            UpdateScreenState();
        }

        /// <summary>
        /// Keeps the notification in the list at most once. Enabled adds it only if absent,
        /// disabled removes it only if present, and every other case changes nothing.
        /// </summary>
        private void ToggleNotification(Notification notification, bool enabled)
        {
            if (!enabled && this.Notifications.Contains(notification))
            {
                this.Notifications.Remove(notification);
            }
            else
            {
                if (!enabled || this.Notifications.Contains(notification))
                    return;
                this.Notifications.Add(notification);
            }
        }

        private FlowDocument GetUpdateMessage()
        {
            string prefix = "Доступно обновление до ";
            var paragraph = new Paragraph(new Run(prefix + "версии " + _main.update_checker.VersionAvailable));
            // Offset prefix.Length + 1 from the paragraph start steps over the Run's opening tag
            // and the prefix text. Offset -1 from the end steps back over its closing tag. The
            // bold, underlined span thus covers the word after the prefix and the version number.
            var start = paragraph.ContentStart.GetPositionAtOffset(prefix.Length + 1);
            var end = paragraph.ContentEnd.GetPositionAtOffset(-1);
            var versionSpan = new Span(start, end);
            versionSpan.FontWeight = FontWeights.Bold;
            versionSpan.TextDecorations = TextDecorations.Underline;

            return new FlowDocument(paragraph);
        }

        private void ShowUpdateNotification()
        {
            // The formatter ignores its parameter and rebuilds the text from VersionAvailable each
            // time Message is read.
            var notification = new UpdateModel((param) => 
            {
                return GetUpdateMessage();
            }, 5, "Установить", (param) => {
                System.Diagnostics.Process.Start(_main.update_checker.UpdateLink);
            });

            // Only the first UpdateModel is removed. Breaking right after Remove ends the loop
            // before the modified collection would be enumerated again, which would throw.
            foreach (Notification model in Notifications)
            {
                if (model is UpdateModel)
                {
                    Notifications.Remove(model);
                    break;
                }
            }

            Notifications.Add(notification);
        }

        /// <summary>
        /// Метод выплняющийся после нажатия кнопки "Обновить" в окне с ошибкой авторизации Bitrix24
        /// </summary>
        private void UpdateAuthentication()
        {
            foreach (Notification model in Notifications)
            {
                if (model is AuthenticationModel)
                {
                    Notifications.Remove(model);
                    break;
                }
            }

            // Reuses the settings command. Its window is shown modally, so this call returns only
            // after the window closes.
            this.OpenSettings.Execute(null);
        }

        private void ShowAuthenticationExpiredNotification()
        {
            var notification = new AuthenticationModel((param) =>
            {
                var message = new FlowDocument();
                message.Blocks.Add(new Paragraph(new Run("Срок действия ключа авторизации Bitrix24 истек.")));
                return message;
            }, 5, "Обновить", (param) => {
                UpdateAuthentication();
            });

            // Uses the same replace-then-add scheme as the update notice, so a repeated expiry
            // event does not stack notices.
            foreach (Notification model in Notifications)
            {
                if (model is AuthenticationModel)
                {
                    Notifications.Remove(model);
                    break;
                }
            }

            Notifications.Add(notification);
        }

        /// <summary>
        /// Chooses one state in priority order: a connection failure wins over a license error, and
        /// a license error wins over an empty contact list. The list is shown only when all three
        /// checks pass. CheckUpdate runs first on every recomputation, including each collection
        /// change.
        /// </summary>
        private void UpdateScreenState()
        {
            _main.update_checker.CheckUpdate();

            if (ConnectFails)
                State = AccordeonState.CantConnect;
            else if (LicenseExpired)
                State = AccordeonState.LicenseKeyError;
            else if (Contacts.Count == 0)
                State = AccordeonState.Empty;
            else
                State = AccordeonState.List;
        }

        #region CommandsImplementation

        private static FlowDocument LicenseExpireSoonMessage(object param)
        {
            // param must be the int that UpdateLicenseState stored in Parameter. OrdinalFormat
            // picks among the three given word forms by that count.
            return new FlowDocument(new Paragraph(new Run("Срок действия лицензионного ключа подходит к концу - осталось " + Utils.OrdinalFormat((int)param, "день", "дня", "дней"))));
        }

        private static void OpenLicenseSite(object param)
        {
            // The stored license key is appended to the opened address. The same pattern is used
            // by the buy and increase handlers below.
            System.Diagnostics.Process.Start("http://vendor.example/renewlicense?utm_source=application&license=" + Properties.Settings.Default.LicenseKey);
        }

        private static void OpenLicenseBuySite(object param)
        {
            System.Diagnostics.Process.Start("http://vendor.example/buy?utm_source=application&license=" + Properties.Settings.Default.LicenseKey);
        }

        private static void OpenLicenseIncreaseSite(object param)
        {
            System.Diagnostics.Process.Start("http://vendor.example/increaselicense?utm_source=application&license=" + Properties.Settings.Default.LicenseKey);
        }

        private static void OpenSettingsForm(object param)
        {
            var model = new SettingsModel();

            var view = new SettingsWindow() { DataContext = model };

            // Close is wired before ShowDialog so the settings model can close its own window.
            // ShowDialog blocks until that happens.
            model.Close = () => { view.Close(); };

            view.ShowDialog();
        }

        private static void OpenBuySite(object param)
        {
            System.Diagnostics.Process.Start("http://vendor.example/buy?utm_source=application&license=" + Properties.Settings.Default.LicenseKey);
        }

        private static void OpenHelpSite(object param)
        {
            System.Diagnostics.Process.Start("http://vendor.example/help?utm_source=application");
        }

        #endregion

        #region EventHandlers

        void Collection_Changed(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            this.UpdateScreenState();
        }

        private static void Settings_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "LicenseKey")
                return;
        }

        /// <summary>
        /// The event arguments are ignored, and the state is read again from the add-in instance.
        /// </summary>
        private void ConnectionState_ResultArrived(object sender, EventArg<Bitrix24Authenticator.AuthenticationResult.ResultState> arg)
        {
            this.UpdateConnectionState();
        }

        private void LicenseState_ResultArrived(object sender, EventArg<ThisAddIn.LicenseState> arg)
        {
            this.UpdateLicenseState();
        }

        private void UpdateState_ResultArrived(object sender, EventArg<UpdateChecker.UpdateState> arg)
        {
            this.ShowUpdateNotification();
        }

        private void AuthenticationExpired()
        {
            this.ShowAuthenticationExpiredNotification();
        }

        private FlowDocument UpdateMessageFormat(object param)
        {
            return GetUpdateMessage();
        }

        private void UpdateInformationRequest(object param)
        {
            System.Diagnostics.Process.Start(_main.update_checker.UpdateLink);
        }

        #endregion
    }

    /// <summary>
    /// Holds the license error text and the action offered for it. Description is derived from
    /// DescriptionFormat and DescriptionData, so both setters raise the change under the name
    /// Description.
    /// </summary>
    public class LicenseModel : NotifiPropertyChanged
    {
        string _descriptionFormat;
        string _descriptionData;

        public string Title { get; set; }
        public string Action { get; set; }
        public CommandClass DoAction { get; set; }

        public string DescriptionFormat
        {
            get { return _descriptionFormat; }
            set { _descriptionFormat = value; OnChange("Description"); }
        }

        public string DescriptionData
        {
            get { return _descriptionData; }
            set { _descriptionData = value; OnChange("Description"); }
        }

        public string Description
        {
            // Formats on each read. DescriptionFormat must be set before this is read, because
            // string.Format rejects a null format.
            get { return string.Format(_descriptionFormat, _descriptionData); }
            set { }
        }
    }

    /// <summary>
    /// One panel notice whose Message is rendered on each read by passing Parameter to
    /// MessageFormat. Setting either property therefore raises Message, and a bound view rebuilds
    /// the document.
    /// </summary>
    public class Notification: NotifiPropertyChanged
    {
        bool _closed;
        object _parameter;
        Func<object, FlowDocument> _messageFormat;

        public string Action { get; set; }
        public CommandClass DoAction { get; set; }
        public CommandClass Close { get; set; }

        public Func<object, FlowDocument> MessageFormat
        {
            get { return _messageFormat; }
            set { _messageFormat = value; OnChange("Message"); }
        }
        public object Parameter
        {
            get { return _parameter; }
            set { _parameter = value; OnChange("Message"); }
        }
        public FlowDocument Message
        {
            // MessageFormat must be set before Message is read, since it is invoked directly.
            get { return MessageFormat(Parameter); }
            set { }
        }
        public bool Closed
        {
            get { return _closed; }
            set { _closed = value; OnChange("Closed"); }
        }

        public Notification(
            Func<object, FlowDocument> messageFormat,
            object parameter, 
            string action,
            Action<object> doAction,
            bool closable = true
            )
        {
            MessageFormat = messageFormat;
            Parameter = parameter;
            Action = action;
            // The wrapper passes the command parameter through to doAction. doAction must not be
            // null by the time the command runs.
            DoAction = new CommandClass((param) => {
                doAction(param);
            });
            // With closable false, Close stays null and the view gets no close command. Closing
            // only sets Closed and leaves the item in Notifications.
            Close = closable ? new CommandClass((param) => {
                Closed = true;
            }) : null;
        }
    }

    /// <summary>
    /// Adds no members. The type itself lets ShowUpdateNotification find and replace the previous
    /// update notice.
    /// </summary>
    public class UpdateModel: Notification
    {
        public UpdateModel(
            Func<object, FlowDocument> messageFormat,
            object parameter,
            string action,
            Action<object> doAction,
            bool closable = true
            ) : base (messageFormat, parameter, action, doAction, closable)
        { }
    }

    /// <summary>
    /// Adds no members. The type lets the authentication handlers find and replace the previous
    /// expiry notice.
    /// </summary>
    public class AuthenticationModel: Notification
    {
        public AuthenticationModel(
            Func<object, FlowDocument> messageFormat,
            object parameter,
            string action,
            Action<object> doAction,
            bool closable = true
            ) : base(messageFormat, parameter, action, doAction, closable)
        { }
    }

    /// <summary>
    /// Two entries are equal when both Phone and Type match. The hash uses Phone alone, so equal
    /// entries hash alike, and entries that differ only in Type share a hash.
    /// </summary>
    public class PhoneInfo
    {
        public string Phone { get; set; }
        public PhoneType Type { get; set; }

        public override bool Equals(object obj)
        {
            var p = obj as PhoneInfo;
            if (p == null) { return false; }
            return (Phone.Equals(p.Phone) && Type.Equals(p.Type));
        }

        public override int GetHashCode()
        {
            return Phone.GetHashCode();
        }
    }
}
