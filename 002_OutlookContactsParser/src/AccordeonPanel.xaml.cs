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
                            ContactDataAMOCRMEx contact = (ContactDataAMOCRMEx)baseContact;
                            if (contact.Email == email)
                            {
                                // Passes the matching contact to the task pane's
                                // HandleClientsFromCache. UpdateLayout then re-measures both tab
                                // items so the new content appears at once, and the return stops
                                // the search at the first match.
                                ThisAddIn.Instance.taskPaneControl.HandleClientsFromCache(contact);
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
                if (!Properties.Settings.Default.EmailsToIgnore.Contains(email))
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
                    var document = GetDocumentXaml(control);

                    // Ties the document's PageWidth to the enclosing RichTextBox's ActualWidth, so
                    // text wraps at the control's width. The ancestor lookup resolves once the
                    // next line places the document inside the control.
                    document.SetBinding(FlowDocument.PageWidthProperty, new Binding()
                    {
                        Path = new PropertyPath(RichTextBox.ActualWidthProperty),
                        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(RichTextBox) }
                    });

                    control.Document = document;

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
}
