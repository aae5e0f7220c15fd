/*
 * Code-behind for the accordion control, plus small controls and commands that its XAML uses for
 * contact and deal items. AddButton and KeyInputCombobox (on Ctrl+Enter) raise the bubbling Add
 * routed event, carrying their ContactDataAMOCRMNew DataContext. Ignore, company and contact-page
 * commands work on the item passed as the command parameter. The ignore command saves emails to
 * user settings, and the page commands open CRM web pages built from the CRMAccount setting. When
 * the mails or attachments tab is selected, the matching contact is found by email and handed to
 * the task pane.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using CoreSystem.Collections;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Serialization;
using OutlookContactsParser.Properties;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using ComboBox = System.Windows.Controls.ComboBox;
using Task = System.Threading.Tasks.Task;


namespace OutlookContactsParser
{
	/// <summary>
	/// The logic for accordion.xaml
	/// </summary>
	public partial class accordion : UserControl
	{


		/// <summary>
		/// The event bubbles, so Add raised by AddButton or KeyInputCombobox inside item templates
		/// reaches handlers on the accordion or its ancestors.
		/// </summary>
		public static readonly RoutedEvent AddEvent = EventManager.RegisterRoutedEvent(
			"Add", RoutingStrategy.Bubble, typeof(AddEventHandler), typeof(accordion));
#pragma warning disable 618


		public accordion()
		{
			InitializeComponent();
		}
#pragma warning restore 618
		public event RoutedEventHandler Add
		{
			add { AddHandler(AddEvent, value); }
			remove { RemoveHandler(AddEvent, value); }
		}

		void Button_Click(object sender, RoutedEventArgs e)
		{


		}
		/// <summary>
		/// A positive Delta (wheel up, e.g. 120 per notch) lowers the offset by that many units,
		/// moving the view up. Marking it handled suppresses the ScrollViewer's own line-step
		/// scrolling.
		/// </summary>
		private void ContactsView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			var scrollviewer = (ScrollViewer)sender;
			scrollviewer.ScrollToVerticalOffset(scrollviewer.VerticalOffset - e.Delta);
			e.Handled = true;
		}


		private void Ignore_Button_Click(object sender, RoutedEventArgs e)
		{

		}

		private void UserControl_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
		}

		private void ContactExTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged also bubbles up from nested selectors, so only changes whose source
			// is a TabControl are handled.
			if (e.Source is TabControl) {
				TabControl parent = (TabControl)e.Source;
				var tbiMails = (TabItem)parent.FindName("ContactExTabItemMails");
				var tbiAttachments = (TabItem)parent.FindName("ContactExTabItemAttachments");
				if (tbiMails.IsSelected || tbiAttachments.IsSelected) {
					var emailTB = (TextBlock)parent.FindName("ContactExEmail");
					var shownEmail = emailTB.Text.ToLower();
					var model = (AccordeonModel)this.DataContext;

					// Compares the lowercased on-screen text to the lowercased stored Email.
					foreach (var c in model.Contacts) {
						var exContact = c as ContactDataAMOCRMEx;
						if (exContact != null) {

							// A null Email counts as empty, so it can only match an empty
							// on-screen address.
							if ((exContact.Email ?? "").ToLower() == shownEmail) {
								ThisAddIn.Instance.taskPaneControl.HandleClientsFromCache(exContact);

								tbiMails.UpdateLayout();
								tbiAttachments.UpdateLayout();
								// Only the first contact with a matching email is passed to the
								// task pane.
								break;
							}
						}
					}
				}
			}
		}

		private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var listViewItem = (sender as ListViewItem);
			var dealdata = listViewItem.DataContext as DealDataAMOCRM;
			// Items whose DataContext is not a deal are ignored, so clicking them opens nothing.
			if (dealdata != null) {
				// The CRMAccount setting becomes the subdomain and the deal Id becomes the last
				// path segment.
				var dealUri = new Uri(string.Format(@"https://{0}.amocrm.ru/leads/detail/{1}", Settings.Default.CRMAccount,
							dealdata.Id));
				Process.Start(new ProcessStartInfo(dealUri.AbsoluteUri));
			}
		}
	}

	public class AddEventArgs : RoutedEventArgs
	{
		public ContactDataAMOCRMNew Data { get; set; }

		public AddEventArgs(ContactDataAMOCRMNew data) : base(accordion.AddEvent)
		{
			Data = data;
		}
	}

	public class AddButton : Button
	{
		public AddButton()
		{
			Click += AddButton_Click;
		}

		void AddButton_Click(object sender, RoutedEventArgs e)
		{
			RaiseEvent(new AddEventArgs((ContactDataAMOCRMNew)DataContext));
		}
	}

	public class IgnoreContactCommand : ICommand
	{
		public DispatchedObservableCollection<ContactDataAMOCRMBase> Contacts { get; set; }

		public bool CanExecute(object parameter)
		{
			return true;
		}

		public event EventHandler CanExecuteChanged;

		public void Execute(object parameter)
		{
			// The parameter must be a ContactDataAMOCRMNew, or the cast throws.
			var data = (ContactDataAMOCRMNew)parameter;

			// The setting can be null before any email has been stored, so the collection is
			// created on first use.
			if (Settings.Default.EmailsToIgnore == null) {
				Settings.Default.EmailsToIgnore = new StringCollection();
			}
			// Emails already in the list are skipped, so the list holds no duplicates.
			foreach (string email in data.emails) {
				if (!Settings.Default.EmailsToIgnore.Contains(email))
					Settings.Default.EmailsToIgnore.Add(email);
			}

			// Settings are saved before the list check, so the emails stay ignored even when the
			// item is not in Contacts.
			Settings.Default.Save();

			data.IsIgnored = true;
			// Removing the item and adding it back moves it to the end of the list, collapsed.
			var i = Contacts.IndexOf(data);
			if (i == -1)
				return;
			Contacts.Remove(data);
			data.ExpandedByDefault = false;
			Contacts.Add(data);
		}
	}

	public class OpenCompanyPage : ICommand
	{
		public bool CanExecute(object parameter)
		{
			return true;
		}

		public event EventHandler CanExecuteChanged;

		public void Execute(object parameter)
		{

			var data = (ContactDataAMOCRMEx)parameter;
			// The item's CompanyId fills the path of the company page.
			var uriCompany =
				new Uri(string.Format(@"https://{0}.amocrm.ru/companies/detail/{1}", Settings.Default.CRMAccount,
							data.CompanyId));
			Process.Start(new ProcessStartInfo(uriCompany.AbsoluteUri));
		}
	}
	public class OpenUserPage : ICommand
	{
		public bool CanExecute(object parameter)
		{
			return true;
		}

		public event EventHandler CanExecuteChanged;

		public void Execute(object parameter)
		{

			var data = (ContactDataAMOCRMEx)parameter;
			var contactUri =
				new Uri(string.Format("https://{0}.amocrm.ru/contacts/detail/{1}", Settings.Default.CRMAccount, data.id));
			Process.Start(new ProcessStartInfo(contactUri.AbsoluteUri));
		}
	}
	public class KeyInputCombobox : System.Windows.Controls.ComboBox
	{
		public KeyInputCombobox()
		{
			this.KeyDown += this.KeyInputCombobox_KeyDown;
			// Opening the dropdown or focusing the box clears ShowPopup on the data item. The
			// DataContext must be a ContactDataAMOCRMNew.
			this.DropDownOpened += this.ClosePopup;
			this.GotFocus += this.ClosePopup;
		}
		void KeyInputCombobox_KeyDown(object sender, KeyEventArgs e)
		{
			// Modifiers is compared with ==, so Ctrl+Shift+Enter does not raise Add. Only Ctrl
			// alone does.
			if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.Return) {
				RaiseEvent(new AddEventArgs((ContactDataAMOCRMNew)DataContext));
			}
		}
		void ClosePopup(object sender, EventArgs e)
		{
			((ContactDataAMOCRMNew)DataContext).ShowPopup = false;
		}
	}
	public class NewContactPopup : System.Windows.Controls.Primitives.Popup
	{
		public NewContactPopup()
		{
			// Any mouse press on the popup clears ShowPopup on its data item.
			this.MouseDown += ClosePopup;
		}

		void ClosePopup(object sender, EventArgs e)
		{
			((ContactDataAMOCRMNew)DataContext).ShowPopup = false;
		}
	}
	public class NewContactExpander : System.Windows.Controls.Expander
	{
		public NewContactExpander()
		{
			this.Expanded += ShowPopup;
			// Collapsing the expander clears ShowPopup. Expanding calls ShowPopup, which changes
			// nothing.
			this.Collapsed += ClosePopup;
		}
		void ClosePopup(object sender, EventArgs e)
		{
			((ContactDataAMOCRMNew)DataContext).ShowPopup = false;
		}

		void ShowPopup(object sender, EventArgs e)
		{

		}
	}
}
