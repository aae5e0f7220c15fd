/*
 * Provides a WPF view model for the settings dialog, backed by dependency properties the view can
 * bind to. The constructor builds two license notifications and loads the saved settings into the
 * properties. It also works out an initial connection state and fills the notifications from the
 * add-in's license info. Three commands take a TextBox as their parameter: GetAuthorizationCode
 * asks the portal for a code, CheckConnection gets or refreshes tokens, and Finish does the same
 * and then saves everything. Finish also hands the key and state to the add-in and raises Close.
 */
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using OutlookContactsParser.Properties;
using static OutlookContactsParser.Bitrix24Authenticator;
using System.Diagnostics;
using System.Globalization;

namespace OutlookContactsParser
{
    public class SettingsModel: DependencyObject
    {
        /// <summary>
        /// The formatter casts its parameter to DateTime and prints it as day-month-year in Russian
        /// culture. Its action opens the renewal page with the license key URI-escaped, using an
        /// empty string if the key is null.
        /// </summary>
        readonly Notification LICENSE_EXPIRATION_DATE;
        readonly Notification LICENSE_MAX_USERS;

        public SettingsModel()
        {
            // DateTime.Now is only a placeholder, and the license info replaces it further down.
            // Because the value comes from DateTime.Now, it has Local kind, so ToLocalTime leaves
            // it unchanged.
            LICENSE_EXPIRATION_DATE = new Notification(
                param => new FlowDocument(new Paragraph(new Run("Ключ действителен до " + ((DateTime)param).ToLocalTime().ToString("dd-MMM-yy", CultureInfo.GetCultureInfo("ru-ru"))))),
                DateTime.Now,
                "Продлить",
                param => Process.Start("http://licensing.example/renewlicense?utm_source=application&license=" + Uri.EscapeDataString(Settings.Default.LicenseKey ?? "")),
                false
            );
            // The formatter casts its parameter to int and hands three noun forms to
            // Utils.OrdinalFormat. The initial 5 is later replaced by the licensed client count.
            LICENSE_MAX_USERS = new Notification(
                param => new FlowDocument(new Paragraph(new Run("Ключом одновременно может пользоватся " + Utils.OrdinalFormat((int)param, "пользователь", "пользователя", "пользователей")))),
                5,
                "Увеличить лимит",
                param => Process.Start("http://licensing.example/increaselicense?utm_source=application&license=" + Uri.EscapeDataString(Settings.Default.LicenseKey ?? "")),
                false
            );

            // The parameter is cast to TextBox, so any other type throws InvalidCastException.
            // Null text is treated as empty.
            GetAuthorizationCode = new CommandClass(
                bitrixPortalBox =>
                {
                    var portal = ((TextBox)bitrixPortalBox).Text ?? "";
                    // Trimmed before the emptiness check, so a portal of only spaces counts as
                    // missing.
                    portal = portal.Trim();
                    if (portal.Length == 0)
                    {
                        // The command returns here without contacting the authenticator.
                        ConnectionResult = new AuthenticationResult(AuthenticationResult.ResultState.NoPortalName);
                        return;
                    }
                    // ConnectionResult is not updated here, so it keeps its previous value.
                    ThisAddIn.Instance.bitrix24_client.Authenticator.requestCode(portal);
                }
            );

            // The Finish command captures this same Settings.Default instance and writes to it
            // later.
            var settings = Settings.Default;
            IsPluginEnabled = settings.IsPluginEnabled;
            BitrixPortal = settings.BitrixPortal;
            LicenseKey = settings.LicenseKey;
            RequestCode = settings.RequestCode;
            // The initial state depends on the saved portal and code. Both empty gives Undefined.
            // Exactly one empty gives NoData, for example portal "x" with code "". Both present
            // refreshes the token now, while the dialog is being built, and shows the
            // authenticator's result.
            if (BitrixPortal.Length == 0 && RequestCode.Length == 0)// no data
            {
                ConnectionResult = new AuthenticationResult(AuthenticationResult.ResultState.Undefined);
            }
            else if (BitrixPortal.Length == 0 || RequestCode.Length == 0)// not everything is filled
            {
                ConnectionResult = new AuthenticationResult(AuthenticationResult.ResultState.NoData);
            }
            else
            {
                ThisAddIn.Instance.bitrix24_client.Authenticator.updateAccessToken(BitrixPortal);
                ConnectionResult = ThisAddIn.Instance.bitrix24_client.Authenticator.getAuthResult();
            }

            Notifications = new ObservableCollection<Notification>();
            var li = ThisAddIn.Instance.GetLicenseInfo();
            // For example, 30 days left gives a date 30 days after the moment the dialog was
            // built.
            LICENSE_EXPIRATION_DATE.Parameter = DateTime.Now + TimeSpan.FromDays(li.DaysLeft);
            LICENSE_MAX_USERS.Parameter = li.MaxClients;

            // The notifications appear in this order: expiry date first, then the user limit.
            Notifications.Add(LICENSE_EXPIRATION_DATE);
            Notifications.Add(LICENSE_MAX_USERS);

            CheckConnection = new CommandClass(
                bitrixUserCodeBox =>
                {
                    // The sender is expected to be the code TextBox; an empty or blank code or
                    // portal reports NoData without calling the authenticator.
                    var code = ((TextBox)bitrixUserCodeBox).Text ?? "";
                    code = code.Trim();
                    // The trimmed portal is written back to the property, so the bound view shows
                    // it trimmed as well.
                    BitrixPortal = BitrixPortal.Trim();
                    if (BitrixPortal.Length == 0 || code.Length == 0)
                    {
                        ConnectionResult = new AuthenticationResult(AuthenticationResult.ResultState.NoData);
                        return;
                    }
                    // A code that differs from the saved one is treated as new and exchanged for
                    // tokens. An equal code refreshes the existing token instead. For example, a
                    // saved "abc" and an entered " abc " become equal after trimming, so the token
                    // is refreshed.
                    if (code != Settings.Default.RequestCode)
                    {
                        ThisAddIn.Instance.bitrix24_client.Authenticator.requestAccessToken(BitrixPortal, code);
                    }
                    else
                    {
                        ThisAddIn.Instance.bitrix24_client.Authenticator.updateAccessToken(BitrixPortal);
                    }
                    // The result is read after either path, so it reflects the call just made.
                    ConnectionResult = ThisAddIn.Instance.bitrix24_client.Authenticator.getAuthResult();
                }
            );

            // Unlike CheckConnection, a new code is first exchanged and then refreshed at once.
            // There is no early return on NoData, so the settings are still saved and the dialog
            // still closes.
            Finish = new CommandClass(
                bitrixUserCodeBox =>
                {
                    var code = ((TextBox)bitrixUserCodeBox).Text ?? "";
                    code = code.Trim();
                    BitrixPortal = BitrixPortal.Trim();
                    if (BitrixPortal.Length == 0 || code.Length == 0)
                    {
                        ConnectionResult = new AuthenticationResult(AuthenticationResult.ResultState.NoData);
                    }
                    else
                    {
                        if (code != Settings.Default.RequestCode)
                        {
                            ThisAddIn.Instance.bitrix24_client.Authenticator.requestAccessToken(BitrixPortal, code);
                            ThisAddIn.Instance.bitrix24_client.Authenticator.updateAccessToken(BitrixPortal);
                        }
                        else
                        {
                            ThisAddIn.Instance.bitrix24_client.Authenticator.updateAccessToken(BitrixPortal);
                        }
                        ConnectionResult = ThisAddIn.Instance.bitrix24_client.Authenticator.getAuthResult();
                    }
                    // The license key is trimmed before it is stored and before it is passed to
                    // the add-in.
                    LicenseKey = LicenseKey.Trim();

                    settings.IsPluginEnabled = IsPluginEnabled;
                    settings.BitrixPortal = BitrixPortal;
                    // The stored code is the trimmed text.
                    settings.RequestCode = code;
                    settings.LicenseKey = LicenseKey;

                    // The authenticator's state is saved before the settings file.
                    ThisAddIn.Instance.bitrix24_client.Authenticator.save();
                    settings.Save();

                    // This pushes the new key and connection state to the running add-in.
                    ThisAddIn.Instance.LicenseKey = LicenseKey;
                    ThisAddIn.Instance.ConnectionState = ConnectionResult.State;

                    // If the view has not set Close, nothing happens here.
                    Close?.Invoke();
                }
            );
        }

        /// <summary>
        /// Finish invokes this only after saving.
        /// </summary>
        public Action Close;

        /// <summary>
        /// The registered defaults are false, "", null, "" and "", and the constructor overwrites
        /// them from the saved settings.
        /// </summary>
        public static readonly DependencyProperty IsPluginEnabledProperty =
            DependencyProperty.Register(nameof(IsPluginEnabled), typeof(bool), typeof(SettingsModel), new PropertyMetadata(false));

        public bool IsPluginEnabled
        {
            set { SetValue(IsPluginEnabledProperty, value); }
            get { return (bool)GetValue(IsPluginEnabledProperty); }
        }

        public static readonly DependencyProperty BitrixPortalProperty =
            DependencyProperty.Register(nameof(BitrixPortal), typeof(string), typeof(SettingsModel), new PropertyMetadata(""));

        public string BitrixPortal
        {
            set
            {
                SetValue(BitrixPortalProperty, value);
            }
            get
            {
                return (string)GetValue(BitrixPortalProperty);
            }
        }

        public static readonly DependencyProperty ConnectionResultProperty =
            DependencyProperty.Register(nameof(ConnectionResult), typeof(AuthenticationResult), typeof(SettingsModel), new PropertyMetadata(null));

        /// <summary>
        /// Every constructor branch assigns this, and each command may replace it.
        /// </summary>
        public AuthenticationResult ConnectionResult
        {
            set { SetValue(ConnectionResultProperty, value); }
            get { return (AuthenticationResult)GetValue(ConnectionResultProperty); }
        }

        public static readonly DependencyProperty LicenseKeyProperty =
            DependencyProperty.Register(nameof(LicenseKey), typeof(string), typeof(SettingsModel), new PropertyMetadata(""));

        public string LicenseKey
        {
            set
            {
                SetValue(LicenseKeyProperty, value);
            }
            get
            {
                return (string)GetValue(LicenseKeyProperty);
            }
        }

        public static readonly DependencyProperty RequestCodeProperty =
            DependencyProperty.Register(nameof(RequestCode), typeof(string), typeof(SettingsModel), new PropertyMetadata(""));

        public string RequestCode
        {
            set
            {
                SetValue(RequestCodeProperty, value);
            }
            get
            {
                return (string)GetValue(RequestCodeProperty);
            }
        }

        /// <summary>
        /// These are assigned once in the constructor, and the view binds to them.
        /// </summary>
        public CommandClass CheckConnection { get; set; }
        public CommandClass GetAuthorizationCode { get; set; }
        public CommandClass Finish { get; set; }
        /// <summary>
        /// This holds the two license notifications, filled in the constructor.
        /// </summary>
        public ObservableCollection<Notification> Notifications { get; set; }

    }
}
