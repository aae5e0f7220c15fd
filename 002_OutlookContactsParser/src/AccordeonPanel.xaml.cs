/*
 * Code-behind and helpers for the CRM contacts side panel. The accordion control lists the model's
 * contacts. Switching to a contact's mail or attachment tab asks the task pane to fill that
 * contact from cache, and pressing on a deal row opens the deal in the browser. Small command and
 * control classes raise the bubbling Add event for a new contact, record ignored addresses in user
 * settings, open contact and company pages, and clear a new contact's ShowPopup flag on focus,
 * collapse or click. Bitrix24Authenticator is a state machine that opens browser authorization,
 * trades the returned code for tokens, refreshes them and persists them in Settings, and callers
 * read each outcome through getAuthResult.
 */
using CoreSystem.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Documents;
using System.Diagnostics;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;

namespace OutlookContactsParser
{
    public partial class accordion : UserControl
    {
        public accordion()
        {
            // Loads the XAML, which attaches the MouseMove, tab SelectionChanged and ListViewItem
            // press handlers used below.
            InitializeComponent();
        }

        /* Add New Contact Button */
        public static readonly RoutedEvent AddEvent = EventManager.RegisterRoutedEvent(
            "Add", RoutingStrategy.Bubble, typeof(AddEventHandler), typeof(accordion));

        /// <summary>
        /// Wraps AddEvent with the routed AddHandler and RemoveHandler. Because AddEvent bubbles, a
        /// handler attached to the accordion receives Add when it is raised by an AddButton or
        /// KeyInputCombobox anywhere inside it.
        /// </summary>
        public event RoutedEventHandler Add
        {
            add { AddHandler(AddEvent, value); }
            remove { RemoveHandler(AddEvent, value); }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        // fix lack of scrollbar wheel support
        private void ContactsView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            // Delta is positive when the wheel rolls away from the user, so subtracting it scrolls
            // toward the top. For example, Delta 120 at offset 300 moves to offset 180.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            // Marking the tunnelling preview event handled stops the bubbling MouseWheel, so inner
            // controls do not scroll a second time.
            e.Handled = true;
        }

        private void Ignore_Button_Click(object sender, RoutedEventArgs e)
        {
            Button senderButton = (Button)sender;
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void ContactExTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also bubbles up from nested selectors such as list views inside the
            // tabs, and checking Source keeps only changes raised by a TabControl.
            if (e.Source is TabControl)
            {
                TabControl tabControl = e.Source as TabControl;
                // FindName searches the namescope of the data template, so it returns the tab
                // items of this one templated contact rather than those of another contact.
                TabItem tabItemMail = (TabItem)tabControl.FindName("ContactExTabItemMails");
                TabItem tabItemAttachments = (TabItem)tabControl.FindName("ContactExTabItemAttachments");

                // Only the mail and attachment tabs need loaded data, because the first tab shows
                // just the address.
                if (tabItemMail.IsSelected || tabItemAttachments.IsSelected)
                {
                    TextBlock label = (TextBlock)tabControl.FindName("ContactExEmail");
                    // The lowercased address from the bound TextBlock is the key, and the loop
                    // below uses an exact string comparison against each contact's Email.
                    string email = label.Text.ToLower();

                    // The cast requires DataContext to be an AccordeonModel, and it throws if
                    // another type is set.
                    AccordeonModel model = (AccordeonModel)DataContext;
                    foreach (ContactDataAMOCRMBase baseContact in model.Contacts)
                    {
                        if (baseContact is ContactDataAMOCRMEx)
                        {
                            ContactDataAMOCRMEx cont = (ContactDataAMOCRMEx)baseContact;
                            if (cont.Email == email)
                            {
                                // Passes the matching contact to the task pane's
                                // HandleClientsFromCache. UpdateLayout then re-measures both tab
                                // items so the new content appears at once, and the return stops
                                // the search at the first match.
                                ThisAddIn.Instance.taskPaneControl.HandleClientsFromCache(cont);
                                tabItemMail.UpdateLayout();
                                tabItemAttachments.UpdateLayout();

                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Attached to every ListViewItem through the style's EventSetter. Only rows whose
        /// DataContext is a DealDataAMOCRM react, and because the event is not marked handled,
        /// normal selection still happens.
        /// </summary>
        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListViewItem listViewItem = sender as ListViewItem;
            DealDataAMOCRM dealData = listViewItem.DataContext as DealDataAMOCRM;
            if (dealData != null)
            {
                Uri targetBitrixUrl = new Uri(String.Format("https://{0}/crm/deal/show/{1}/",
                    Utils.refinedPortalName(Properties.Settings.Default.BitrixPortal),
                    dealData.Id));

                ProcessStartInfo sInfo = new ProcessStartInfo(targetBitrixUrl.AbsoluteUri);
                // Starting a process on a URL goes through the shell, which opens the page in the
                // default browser.
                Process.Start(sInfo);
            }
        }
    }

    /// <summary>
    /// Constructed with AddEvent, so RaiseEvent routes it as the accordion's Add event, and Data
    /// carries the contact to create.
    /// </summary>
    public class AddEventArgs : RoutedEventArgs
    {
        public AddEventArgs(ContactDataAMOCRMNew data) : base(accordion.AddEvent)
        {
            Data = data;
        }

        public ContactDataAMOCRMNew Data { get; set; }
    }

    public class AddButton : Button
    {
        public AddButton()
        {
            Click += new RoutedEventHandler(AddButton_Click);
        }

        void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // The cast requires DataContext to be a ContactDataAMOCRMNew, and any other type
            // throws an InvalidCastException.
            RaiseEvent(new AddEventArgs((ContactDataAMOCRMNew) DataContext));
        }
    }

    /// <summary>
    /// Contacts must be assigned before Execute runs, because the reordering step below reads it.
    /// </summary>
    public class IgnoreContactCommand : ICommand
    {
        public DispatchedObservableCollection<ContactDataAMOCRMBase> Contacts { get; set; }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            ContactDataAMOCRMNew contact = (ContactDataAMOCRMNew)parameter;
            // The settings collection stays null until the first address is ignored, so it is
            // created lazily here.
            if (Properties.Settings.Default.EmailsToIgnore == null)
            {
                Properties.Settings.Default.EmailsToIgnore = new System.Collections.Specialized.StringCollection();
            }

            foreach (var email in contact.emails)
            {
                // The Contains check keeps the stored list free of duplicates. StringCollection
                // compares ordinally, so addresses that differ only in case are both stored.
                if (Properties.Settings.Default.EmailsToIgnore.Contains(email) == false)
                {
                    Properties.Settings.Default.EmailsToIgnore.Add(email);
                }
            }
            // The ignore list is saved before the list is touched, so it persists even when the
            // contact is not in Contacts.
            Properties.Settings.Default.Save();

            contact.IsIgnored = true;

            int i = Contacts.IndexOf(contact);
            // A contact missing from Contacts is still marked ignored and stored, but the list is
            // left as it is.
            if (i == -1)
                return;

            // Removing and re-adding moves the contact to the end, collapsed by default. For
            // example, ignoring A in [A, B, C] gives [B, C, A].
            Contacts.Remove(contact);

            contact.ExpandedByDefault = false;
            Contacts.Add(contact);
        }
        #endregion
    }

    public class OpenCompanyPage : ICommand
    {
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            ContactDataAMOCRMEx contact = (ContactDataAMOCRMEx)parameter;
            // Opens the company page for the contact's CompanyId, in the same URL form as the deal
            // page.
            Uri targetBitrixUrl = new Uri(String.Format("https://{0}/crm/company/show/{1}/",
                Utils.refinedPortalName(Properties.Settings.Default.BitrixPortal),
                contact.CompanyId));

            ProcessStartInfo sInfo = new ProcessStartInfo(targetBitrixUrl.AbsoluteUri);
            Process.Start(sInfo);
        }
        #endregion
    }

    public class OpenUserPage : ICommand
    {
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            ContactDataAMOCRMEx contact = (ContactDataAMOCRMEx)parameter;
            // Opens the contact page by the contact's id, in the same URL form as the deal page.
            Uri targetBitrixUrl = new Uri(String.Format("https://{0}/crm/contact/show/{1}/",
                Utils.refinedPortalName(Properties.Settings.Default.BitrixPortal),
                contact.id));

            ProcessStartInfo sInfo = new ProcessStartInfo(targetBitrixUrl.AbsoluteUri);
            Process.Start(sInfo);
        }
        #endregion
    }

    /// <summary>
    /// Lets Ctrl+Enter in the combo box add a new contact, and hides the new contact's popup once
    /// the user opens the drop-down or focuses the box.
    /// </summary>
    public class KeyInputCombobox : ComboBox
    {
        public KeyInputCombobox()
        {
            this.KeyDown += new KeyEventHandler(KeyDown_event);
            this.DropDownOpened += new EventHandler(ClosePopup_event);
            this.GotFocus += new RoutedEventHandler(ClosePopup_event);
        }

        private void KeyDown_event(object sender, KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+Enter does not raise Add.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control
                && e.Key == Key.Return)
            {
                // Raises the same AddEventArgs as AddButton, so one Add handler serves both the
                // button and the keyboard.
                RaiseEvent(new AddEventArgs((ContactDataAMOCRMNew)this.DataContext));
            }
        }

        private void ClosePopup_event(object sender, EventArgs e)
        {
            ((ContactDataAMOCRMNew)this.DataContext).ShowPopup = false;
        }
    }

    /// <summary>
    /// Closes itself on any mouse press inside it by clearing ShowPopup on its bound new contact.
    /// </summary>
    public class NewContactPopup : Popup
    {
        public NewContactPopup()
        {
            this.MouseDown += new MouseButtonEventHandler(ClosePopup_event);
        }

        private void ClosePopup_event(object sender, EventArgs e)
        {
            ((ContactDataAMOCRMNew)this.DataContext).ShowPopup = false;
        }
    }

    public class NewContactExpander : Expander
    {
        public NewContactExpander()
        {
            this.Expanded += new RoutedEventHandler(ShowPopup_event);
            // Only collapsing clears ShowPopup, so expanding leaves the flag as it was.
            this.Collapsed += new RoutedEventHandler(ClosePopup_event);
        }

        private void ClosePopup_event(object sender, EventArgs e)
        {
            ((ContactDataAMOCRMNew)this.DataContext).ShowPopup = false;
        }

        private void ShowPopup_event(object sender, EventArgs e)
        {
            ;
        }
    }

    public static class ExpanderBehaviours
    {
        /// <summary>
        /// An attached property created through EventBehaviourFactory for Expander.ExpandedEvent,
        /// which lets XAML attach an ICommand to the Expanded event.
        /// </summary>
        public static readonly DependencyProperty ExpandedCommand =
            EventBehaviourFactory.CreateCommandExecutionEventBehaviour(Expander.ExpandedEvent, "ExpandedCommand", typeof(ExpanderBehaviours));

        public static void SetExpandedCommand(DependencyObject o, ICommand value)
        {
            o.SetValue(ExpandedCommand, value);
        }

        public static ICommand GetExpandedCommand(DependencyObject o)
        {
            return o.GetValue(ExpandedCommand) as ICommand;
        }
    }


    /// <summary>
    /// PasswordBox.Password is not a dependency property, so it cannot be bound. The Pass attached
    /// property is bound instead, and its callback copies each new value into Password, while text
    /// typed into the box is not written back by this code.
    /// </summary>
    class PasswordBoxBehaviours
    {
        public static readonly DependencyProperty PassProperty = DependencyProperty.RegisterAttached(
             "Pass",
             typeof(string),
             typeof(PasswordBoxBehaviours),
             new FrameworkPropertyMetadata()
             {
                 BindsTwoWayByDefault = true,
                 PropertyChangedCallback = (obj, e) =>
                 {
                     var control = (PasswordBox)obj;
                     var text = GetPass(control);
                     control.Password = text;
                 }
             });

        public static string GetPass(DependencyObject obj)
        {
            return (string)obj.GetValue(PassProperty);
        }

        public static void SetPass(DependencyObject obj, string value)
        {
            obj.SetValue(PassProperty, value);
        }
    }

    public class RichTextBoxBehaviours : DependencyObject
    {
        public static readonly DependencyProperty DocumentXamlProperty =
            DependencyProperty.RegisterAttached("DocumentXaml", typeof(FlowDocument), typeof(RichTextBoxBehaviours),
            new FrameworkPropertyMetadata()
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = (obj, e) =>
                {
                    var control = (RichTextBox)obj;
                    var docXaml = GetDocumentXaml(control);

                    // Ties the document's PageWidth to the enclosing RichTextBox's ActualWidth, so
                    // text wraps at the control's width. The ancestor lookup resolves once the
                    // next line places the document inside the control.
                    docXaml.SetBinding(FlowDocument.PageWidthProperty, new Binding()
                    {
                        Path = new PropertyPath(RichTextBox.ActualWidthProperty),
                        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(RichTextBox) }
                    });

                    control.Document = docXaml;

                }
            });

        public static FlowDocument GetDocumentXaml(DependencyObject obj)
        {
            return (FlowDocument)obj.GetValue(DocumentXamlProperty);
        }

        public static void SetDocumentXaml(DependencyObject obj, FlowDocument value)
        {
            obj.SetValue(DocumentXamlProperty, value);
        }
    }

    /// <summary>
    /// The normal flow is requestCode to open the browser, then requestAccessToken with the code
    /// the user receives, then getAccessToken for each call. load restores saved tokens and
    /// refreshes them at start-up.
    /// </summary>
    public sealed class Bitrix24Authenticator
    {
        // should be global var for all addin
        private static string BitrixClientId = "YOUR_CLIENT_ID";
        private static string BitrixClientSecret = "YOUR_CLIENT_SECRET";
        /// <summary>
        /// This scope string is sent with both the code exchange request and the refresh request.
        /// </summary>
        private static string BitrixScope = "user,crm,task";

        #region States
        /// <summary>
        /// Each state decides what authenticate, getAccessToken and updateAccessToken do. State
        /// changes happen only through setState, either from a public method or after a successful
        /// code exchange.
        /// </summary>
        private abstract class AuthenticatorState
        {
            public abstract void authenticate(Bitrix24Authenticator authenticator);
            public abstract string getAccessToken(Bitrix24Authenticator authenticator);
            public abstract void updateAccessToken(Bitrix24Authenticator authenticator);
        }

        /// <summary>
        /// The starting state. authenticate opens the portal's authorization page in the browser,
        /// and getAccessToken returns an empty string because no token exists yet.
        /// </summary>
        private class RequestTokenState : AuthenticatorState
        {
            #region authenticate
            public override void authenticate(Bitrix24Authenticator authenticator)
            {
                string url = string.Format("https://{0}/oauth/authorize/?response_type=code&client_id={1}",
                                           authenticator.m_bitrixPortal,
                                           Bitrix24Authenticator.BitrixClientId);

                Process.Start(url);
            }
            #endregion

            #region getAccessToken
            public override string getAccessToken(Bitrix24Authenticator authenticator)
            {
                return "";
            }
            #endregion

            public override void updateAccessToken(Bitrix24Authenticator authenticator) { }
        }

        private class GetAccessTokenState : AuthenticatorState
        {
            #region authenticate
            public override void authenticate(Bitrix24Authenticator authenticator)
            {
                // Exchanges m_requestCode for tokens. The portal and code must already be stored
                // on the authenticator before this runs.
                string url = string.Format("https://{0}/oauth/token/?grant_type=authorization_code&client_id={1}&client_secret={2}&code={3}&scope={4}",
                                            authenticator.m_bitrixPortal,
                                            Bitrix24Authenticator.BitrixClientId,
                                            Bitrix24Authenticator.BitrixClientSecret,
                                            authenticator.m_requestCode,
                                            Bitrix24Authenticator.BitrixScope);

                using (WebClient client = new WebClient())
                {
                    string responce = client.DownloadString(url);
                    authenticator.parseServerResponse(responce);
                    // The state moves to ValidTokenState only after the download and parse
                    // succeed. If either throws, the state stays here and safeCall reports the
                    // failure.
                    authenticator.setState(new ValidTokenState());
                }
            }
            #endregion

            #region getAccessToken
            public override string getAccessToken(Bitrix24Authenticator authenticator)
            {
                return "";
            }
            #endregion

            public override void updateAccessToken(Bitrix24Authenticator authenticator) { }
        }

        public class RefreshTokenExpiredException : Exception
        {
            public RefreshTokenExpiredException() { }
            public RefreshTokenExpiredException(string message) : base(message) { }
            public RefreshTokenExpiredException(string message, Exception inner) : base(message, inner) { }
        }

        private class ValidTokenState : AuthenticatorState
        {
            #region authenticate
            public override void authenticate(Bitrix24Authenticator authenticator)
            { }
            #endregion

            #region getAccessToken
            public override string getAccessToken(Bitrix24Authenticator authenticator)
            {
                DateTime baseTime = DateTime.UtcNow;
                // Example: the token expires at 12:00 UTC. At 11:59 the cached token is returned.
                // At 12:01 it is refreshed if the refresh token is still live, otherwise
                // RefreshTokenExpiredException is thrown. This path is not wrapped in safeCall, so
                // that exception and any WebException from the refresh reach the caller, and the
                // refreshed token is not saved here.
                if (baseTime.CompareTo(authenticator.m_accessTokenExpiresTime) < 0)
                {
                    return authenticator.m_accessToken;
                }
                else
                {
                    if (baseTime.CompareTo(authenticator.m_refreshTokenExpiresTime) < 0)
                    {
                        sendUpdateRequest(authenticator);
                        return authenticator.m_accessToken;
                    }
                    else throw new RefreshTokenExpiredException("Refresh token has expired.");
                }
            }
            #endregion

            public override void updateAccessToken(Bitrix24Authenticator authenticator)
            {
                sendUpdateRequest(authenticator);
            }

            /// <summary>
            /// Replaces both tokens and both expiry times through parseServerResponse, and saving
            /// is left to the public updateAccessToken.
            /// </summary>
            private void sendUpdateRequest(Bitrix24Authenticator authenticator)
            {
                string url = string.Format("https://{0}/oauth/token/?grant_type=refresh_token&client_id={1}&client_secret={2}&refresh_token={3}&scope={4}",
                                           authenticator.m_bitrixPortal,
                                           Bitrix24Authenticator.BitrixClientId,
                                           Bitrix24Authenticator.BitrixClientSecret,
                                           authenticator.m_refreshToken,
                                           Bitrix24Authenticator.BitrixScope);

                using (WebClient client = new WebClient())
                {
                    string responce = client.DownloadString(url);
                    authenticator.parseServerResponse(responce);
                }
            }
        }
        #endregion

        #region public api
        public Bitrix24Authenticator()
        {
            // Starting in RequestTokenState means getAccessToken returns an empty string until
            // load or requestAccessToken succeeds.
            m_state = new RequestTokenState();
        }

        public string getAccessToken()
        {
            return m_state.getAccessToken(this);
        }

        public void requestCode(string portalName)
        {
            m_bitrixPortal = Utils.refinedPortalName(portalName);
            setState(new RequestTokenState());
            // A Valid result here only means the browser was launched, because the user still has
            // to bring back the code.
            m_result = safeCall(authenticate);
        }

        public void requestAccessToken(string portalName, string code)
        {
            // The code must be stored before the state changes, because GetAccessTokenState reads
            // m_requestCode.
            m_requestCode = code;
            m_bitrixPortal = Utils.refinedPortalName(portalName);
            setState(new GetAccessTokenState());
            m_result = safeCall(authenticate);

            if (m_result.State == AuthenticationResult.ResultState.Valid)
            {
                save();
            }
        }

        public void updateAccessToken(string portalName)
        {
            m_bitrixPortal = Utils.refinedPortalName(portalName);
            // Forces a refresh whatever the expiry times are, so m_refreshToken must already hold
            // a token, for example from load.
            setState(new ValidTokenState());
            m_result = safeCall(update);
            if (m_result.State == AuthenticationResult.ResultState.Valid)
            {
                save();
            }
        }

        public AuthenticationResult getAuthResult()
        {
            return m_result;
        }

        public string getBitrixPortal()
        {
            return m_bitrixPortal;
        }

        /// <summary>
        /// Save token data to Settings.Default and persist it.
        /// </summary>
        public void save()
        {
            Properties.Settings settings = Properties.Settings.Default;
            // Writes only when an access token is present, so a failed exchange never replaces
            // stored tokens with empty values. The portal name is not written here.
            if (hasToken(m_accessToken))
            {
                settings.AccessToken = m_accessToken;
                settings.AccessTokenExpiresTime = m_accessTokenExpiresTime;
                settings.RefreshToken = m_refreshToken;
                settings.RefreshTokenExpiresTime = m_refreshTokenExpiresTime;
                settings.Save();
            }
        }

        public void load()
        {
            Properties.Settings settings = Properties.Settings.Default;
            if (hasToken(settings.AccessToken))
            {
                m_accessToken = settings.AccessToken;
                m_accessTokenExpiresTime = settings.AccessTokenExpiresTime;
                m_refreshToken = settings.RefreshToken;
                m_refreshTokenExpiresTime = settings.RefreshTokenExpiresTime;
                m_bitrixPortal = settings.BitrixPortal;
                // The state is set before updateAccessToken, which sets it again and refreshes
                // straight away. On success the new tokens are saved, and on failure m_result is
                // InValid while the loaded values stay in use.
                setState(new ValidTokenState());
                updateAccessToken(m_bitrixPortal);
            }
        }

        public sealed class AuthenticationResult
        {
            public enum ResultState
            {
                Valid,
                InValid,
                NoData,
                NoPortalName,
                Undefined
            };

            /// <summary>
            /// Error is filled only for InValid, so it stays null for every other state.
            /// </summary>
            public AuthenticationResult(ResultState state, HttpStatusCode statusCode)
            {
                State = state;
                if (State == ResultState.InValid)
                {
                    errorCodeToString(statusCode);
                }
            }

            public AuthenticationResult(ResultState state)
            {
                State = state;
            }

            public ResultState State { get; private set; }

            public string Error { get; private set; }

            private void errorCodeToString(HttpStatusCode statusCode)
            {
                // 400 and 403 get their own messages and every other status gets a general
                // connection message. Because of safeCall's mapping, network failures fall into
                // the general case and non-web exceptions take the 400 message.
                switch (statusCode)
                {
                    case HttpStatusCode.BadRequest:
                        Error = "Возможно неправильно задан код авторизации";
                        break;
                    case HttpStatusCode.Forbidden:
                        Error = "Возможно неправильно задан портал Bitrix24";
                        break;
                    default:
                        Error = "Ошибка HTTP подключения к Bitrix24";
                        break;
                }
            }
        }
        #endregion

        #region privates
        private void parseServerResponse(string content)
        {
            JObject data = JObject.Parse(content);
            m_accessToken = (string)data["access_token"];
            m_refreshToken = (string)data["refresh_token"];
            DateTime baseTime = DateTime.UtcNow;
            // expires_in is read as seconds. For example, "3600" makes the access token expire one
            // hour after now.
            double accessTokenAliveTime = Convert.ToDouble((string)data["expires_in"]);
            m_accessTokenExpiresTime = baseTime.AddSeconds(accessTokenAliveTime);
            // The refresh token's lifetime is not read from the response, and it is fixed at one
            // month from the same base time.
            m_refreshTokenExpiresTime = baseTime.AddMonths(1);
        }

        private void authenticate()
        {
            m_state.authenticate(this);
        }

        private void update()
        {
            m_state.updateAccessToken(this);
        }

        private void setState(AuthenticatorState state)
        {
            m_state = state;
        }

        private bool hasToken(string accessToken)
        {
            // Null and empty strings both count as having no token.
            return (accessToken != null) && (accessToken.Length != 0);
        }

        /// <summary>
        /// Turns the outcome of call into an AuthenticationResult instead of letting it throw.
        /// Success gives Valid, and every failure gives InValid with a status code that selects the
        /// error message.
        /// </summary>
        private AuthenticationResult safeCall(VoidCallback call)
        {
            try
            {
                call();
                return new AuthenticationResult(AuthenticationResult.ResultState.Valid);
            }
            catch (WebException ex)
            {
                AuthenticationResult result = null;
                // ProtocolError means the server answered with an HTTP error status, so that
                // response's status code picks the message. Other failures such as name resolution
                // or timeouts are reported as NotFound.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    result = new AuthenticationResult(AuthenticationResult.ResultState.InValid,
                                                        ((HttpWebResponse)ex.Response).StatusCode);
                }
                else
                {
                    result = new AuthenticationResult(AuthenticationResult.ResultState.InValid,
                                                        HttpStatusCode.NotFound);
                }

                return result;
            }
            catch (Exception)
            {
                // Non-web failures, such as a malformed JSON response, are reported as BadRequest.
                AuthenticationResult result = new AuthenticationResult(
                    AuthenticationResult.ResultState.InValid, HttpStatusCode.BadRequest);

                return result;
            }
        }
        #endregion

        #region members
        /// <summary>
        /// Holds the portal name as returned by Utils.refinedPortalName, which is how the token
        /// URLs use it.
        /// </summary>
        private string m_bitrixPortal;
        private string m_requestCode;
        private string m_accessToken;
        private string m_refreshToken;
        private DateTime m_accessTokenExpiresTime;
        private DateTime m_refreshTokenExpiresTime;
        private AuthenticatorState m_state;
        /// <summary>
        /// Stays null until the first call to requestCode, requestAccessToken or updateAccessToken,
        /// so getAuthResult can return null before then.
        /// </summary>
        private AuthenticationResult m_result;
        #endregion
    }
}
