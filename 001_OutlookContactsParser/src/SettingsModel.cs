/*
 * Backs a settings window for the Outlook add-in. Dependency properties hold the plugin switch,
 * CRM account, tokens, license key and connection result, and the Connect, Disconnect and Finish
 * commands act on them. The constructor loads Settings.Default, picks a starting connection state
 * (refreshing the token when all credentials are present), and fills Notifications with the
 * license expiry and user-limit messages from ThisAddIn.Instance.GetLicenseInfo. Connect and
 * Disconnect change only the in-memory properties. Nothing reaches Settings.Default until Finish
 * saves it, passes the license key and state to ThisAddIn.Instance, and then calls the Close
 * delegate.
 */
using System;
using OutlookContactsParser.Properties;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace OutlookContactsParser
{
    public class SettingsModel : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Its parameter is the expiry moment, shown in local time as dd-MMM-yy with Russian
        /// culture. The DateTime.Now given here is replaced in the constructor. The button reads
        /// Settings.Default.LicenseKey when clicked, so it uses the key saved at that moment.
        /// </summary>
        private readonly Notification LICENSE_EXPIRATION_DATE = new Notification(
            param => new FlowDocument(new Paragraph(new Run("Ключ действителен до " + ((DateTime)param).ToLocalTime().ToString("dd-MMM-yy", System.Globalization.CultureInfo.GetCultureInfo("ru-ru"))))),
            DateTime.Now,
            "Продлить",
            param => System.Diagnostics.Process.Start("http://license-portal.example/renewlicense?utm_source=application&license=" + Settings.Default.LicenseKey),
            false);

        /// <summary>
        /// Its parameter is the licensed user count, passed with three noun forms to
        /// Utils.OrdinalFormat to build the text. The 5 here is replaced by the license's
        /// MaxClients in the constructor.
        /// </summary>
        private readonly Notification LICENSE_MAX_USERS = new Notification(
            param => new FlowDocument(new Paragraph(new Run("Ключом одновременно может пользоватся " + Utils.OrdinalFormat((int)param, new[] { "пользователь", "пользователя", "пользователей" })))),
            5,
            "Увеличить лимит",
            param => System.Diagnostics.Process.Start("http://license-portal.example/increaselicense?utm_source=application&license=" + Settings.Default.LicenseKey),
            false);

        public static readonly DependencyProperty IsPluginEnabledProperty =
            DependencyProperty.Register("IsPluginEnabled", typeof(bool), typeof(SettingsModel), new PropertyMetadata(false));

        public bool IsPluginEnabled
        {
            get { return (bool)GetValue(IsPluginEnabledProperty); }
            set { SetValue(IsPluginEnabledProperty, value); }
        }


        public static readonly DependencyProperty CRMAccountProperty =
            DependencyProperty.Register("CRMAccount", typeof(string), typeof(SettingsModel), new PropertyMetadata(""));

        public string CRMAccount
        {
            get { return (string)GetValue(CRMAccountProperty); }
            set { SetValue(CRMAccountProperty, value); }
        }


        /// <summary>
        /// After Connect runs, this holds the client's access token rather than a typed name, and
        /// Finish saves it as UserName.
        /// </summary>
        public static readonly DependencyProperty UserNameProperty =
            DependencyProperty.Register("UserName", typeof(string), typeof(SettingsModel), new PropertyMetadata(""));

        public string UserName
        {
            get { return (string)GetValue(UserNameProperty); }
            set { SetValue(UserNameProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so it reads null until the constructor assigns a result.
        /// </summary>
        public static readonly DependencyProperty ConnectionResultProperty =
            DependencyProperty.Register("ConnectionResult", typeof(AmoCRM.AuthenticationResult), typeof(SettingsModel));
        public AmoCRM.AuthenticationResult ConnectionResult
        {
            get { return (AmoCRM.AuthenticationResult)GetValue(ConnectionResultProperty); }
            set { SetValue(ConnectionResultProperty, value); }
        }

        public static readonly DependencyProperty LicenseKeyProperty =
            DependencyProperty.Register("LicenseKey", typeof(string), typeof(SettingsModel), new PropertyMetadata(""));

        public string LicenseKey
        {
            get { return (string)GetValue(LicenseKeyProperty); }
            set { SetValue(LicenseKeyProperty, value); }
        }

        /// <summary>
        /// After Connect runs, this holds the client's refresh token. The constructor later passes
        /// the saved value to OAuthRefreshToken.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(string), typeof(SettingsModel), new PropertyMetadata(""));

        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        /// <summary>
        /// Set by whoever shows the window. Finish calls it last and skips the call when it is
        /// null.
        /// </summary>
        public Action Close;


        public static readonly DependencyProperty IsAmoCRMConnectedProperty =
            DependencyProperty.Register("IsAmoCRMConnected", typeof(bool), typeof(SettingsModel), new PropertyMetadata(false));

        public bool IsAmoCRMConnected
        {
            get { return (bool)GetValue(IsAmoCRMConnectedProperty); }
            set
            {
                SetValue(IsAmoCRMConnectedProperty, value);
                // This is the only property that also raises PropertyChanged, so PropertyChanged
                // subscribers hear about no other property change.
                OnPropertyChanged("IsAmoCRMConnected");
            }
        }



        public CommandClass CheckConnection { get; set; }

        public CommandClass Connect { get; set; }
        public CommandClass Disconnect { get; set; }
        public CommandClass Finish { get; set; }

        /// <summary>
        /// Holds the two license notifications, added once in the constructor.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Notification> Notifications { get; set; }

        public SettingsModel()
        {
            // Expects the code TextBox as its parameter; any other object fails the cast. The
            // client's result sets IsAmoCRMConnected only when the state is Valid. UserName and
            // Password take whatever tokens the client then holds, even after a failed OAuth.
            Connect = new CommandClass(codeBox =>
                {
                    var code = ((TextBox) codeBox).Text ?? "";
                    // Trimmed before the empty check, so an account or code made only of spaces
                    // reports NoData.
                    CRMAccount = CRMAccount.Trim();
                    code = code.Trim();
                    if (CRMAccount.Length == 0 || code.Length == 0)
                    {
                        ConnectionResult = new AmoCRM.AuthenticationResult(AmoCRM.AuthenticationResult.ResultState.NoData);
                        return;
                    }
                    ConnectionResult = ThisAddIn.Instance.amocrm_client.OAuth(CRMAccount, code);
                    IsAmoCRMConnected = ConnectionResult.State.Equals(AmoCRM.AuthenticationResult.ResultState.Valid);
                    UserName = ThisAddIn.Instance.amocrm_client.AccessToken;
                    Password = ThisAddIn.Instance.amocrm_client.RefreshToken;
                }
            );

            // Finish captures this same instance and writes the edited values back into it.
            var settings = Settings.Default;
            IsPluginEnabled = settings.IsPluginEnabled;
            CRMAccount = settings.CRMAccount;
            UserName = settings.UserName;
            LicenseKey = settings.LicenseKey;
            Password = settings.Password;
            // For example, an account with empty tokens gives NoData without any network call. All
            // three empty gives Undefined. All three set lets the token refresh decide the state.
            if (CRMAccount.Length == 0 && UserName.Length == 0 && Password.Length == 0)
            {
                ConnectionResult = new AmoCRM.AuthenticationResult(AmoCRM.AuthenticationResult.ResultState.Undefined);
            }
            else if (CRMAccount.Length == 0 || UserName.Length == 0 || Password.Length == 0)
            {
                ConnectionResult = new AmoCRM.AuthenticationResult(AmoCRM.AuthenticationResult.ResultState.NoData);
            }
            else
            {
                // The saved Password is the refresh token stored by a previous Connect and Finish.
                ConnectionResult = ThisAddIn.Instance.amocrm_client.OAuthRefreshToken(settings.CRMAccount, settings.Password);
            }

            IsAmoCRMConnected = ConnectionResult.State.Equals(AmoCRM.AuthenticationResult.ResultState.Valid);

            Notifications = new System.Collections.ObjectModel.ObservableCollection<Notification>();
            
            var license_info = ThisAddIn.Instance.GetLicenseInfo();
            // For example, DaysLeft 30 gives a moment 30 days from now, which the expiry
            // notification prints as a local date.
            LICENSE_EXPIRATION_DATE.Parameter = DateTime.Now + TimeSpan.FromDays(license_info.DaysLeft);
            LICENSE_MAX_USERS.Parameter = license_info.MaxClients;
            Notifications.Add(LICENSE_EXPIRATION_DATE);
            Notifications.Add(LICENSE_MAX_USERS);

            // Clears the connection only in memory. The stored settings keep the old values unless
            // Finish runs afterwards.
            Disconnect = new CommandClass(
                o =>
                    {
                        IsPluginEnabled = false;
                        CRMAccount = "";
                        UserName = "";
                        Password = "";
                        IsAmoCRMConnected = false;
                        ConnectionResult = new AmoCRM.AuthenticationResult(AmoCRM.AuthenticationResult.ResultState.Undefined);
                    }
            );

            // Trims the account and key again because they may have been edited after Connect. It
            // copies every field into Settings.Default before Save, so a partial write cannot
            // happen.
            Finish = new CommandClass(passwordBox =>
                {
                    CRMAccount = CRMAccount.Trim();
                    LicenseKey = LicenseKey.Trim();

                    settings.IsPluginEnabled = IsPluginEnabled;
                    settings.CRMAccount = CRMAccount;
                    settings.UserName = UserName;
                    settings.Password = Password;
                    settings.LicenseKey = LicenseKey;
                    settings.IsAmoCRMConnected = IsAmoCRMConnected;
                    settings.Save();

                    ThisAddIn.Instance.LicenseKey = LicenseKey;
                    // An enum cast converts by numeric value, so the add-in's ResultState and the
                    // client's ResultState must keep matching underlying values.
                    ThisAddIn.Instance.ConnectionState = (Bitrix24Authenticator.AuthenticationResult.ResultState)ConnectionResult.State;

                    Close?.Invoke();
                }
            );
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Reads the delegate once into a local, so the null check and the call see the same
            // handler list.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

}
