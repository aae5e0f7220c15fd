/*
 * Side pane that, for a mail open in an inspector or selected in an explorer, turns its body,
 * sender and recipients into contact entries through MailParser. It asks the add-in's
 * clients_cache which addresses belong to known contacts and shows both kinds in a WPF accordion
 * hosted by elementHost1. TaskPaneControl_Load or ReCheckTimer_Tick calls LoadFromMail, and the
 * cache answers through HandleClientsFromCache, which orders the list and fills _accordeonModel.
 * Clear runs before each reload; it resets the parser and advances cache_requests_key, so late
 * answers for the previous mail are dropped. Mail searches for known contacts use Outlook's
 * AdvancedSearch.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Reflection;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CoreSystem.Collections;
using Microsoft.Office.Interop.Outlook;

namespace OutlookContactsParser
{
    public partial class TaskPaneControl : UserControl
    {
        private ThisAddIn mainAddin;
        private Inspector myInspector;
        private Explorer myExplorer;
        private MailParser mailParser;

        AccordeonModel _accordeonModel;

        /// <summary>
        /// Request generation number: Clear increments it, and a cache answer carrying any other
        /// value is ignored.
        /// </summary>
        int cache_requests_key;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ImageList ImagesList;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private accordion accordion1;
        private System.Windows.Forms.Timer ReCheckTimer;

        /// <summary>
        /// ins may be null; the explorer is only set later by SelectionChanged. The accordion's Add
        /// event carries the user's request to create a contact to accordion1_Add.
        /// </summary>
        public TaskPaneControl(Inspector ins, ThisAddIn main)
        {
            mainAddin = main;
            myInspector = ins;

            myExplorer = null;

            mailParser = new MailParser();
            InitializeComponent();

            _accordeonModel = new AccordeonModel(main);
            accordion1.DataContext = _accordeonModel;
            accordion1.Add += new System.Windows.RoutedEventHandler(accordion1_Add);
        }

        /// <summary>
        /// Fills the parser first and only then asks the cache, because HandleClientsFromCache
        /// builds new-contact entries from the parser through GetDataByEmail.
        /// </summary>
        private void LoadFromMail(MailItem mailItem, bool forceCacheUpdate = false)
        {
            string body = mailItem.Body;
            // A null body becomes empty, so the parser always receives a string.
            if (body == null)
                body = "";
            mailParser.ParseMail(body, mailItem.SenderEmailAddress, mailItem.SenderName, mailItem.Subject);

            if (mailItem.SenderEmailAddress != null)
                mailParser.AddFromToEntry(mailItem.SenderEmailAddress, mailItem.SenderName);
            foreach (Recipient recipient in mailItem.Recipients)
                if (recipient.Address != null)
                    mailParser.AddFromToEntry(recipient.Address, recipient.Name);

            // Addresses are lowercased, and a sender who is also a recipient stays in the list
            // twice. Recipients need an '@' here, while the sender only needs a non-empty address.
            List<string> addrs = new List<string>();
            if (mailItem.SenderEmailAddress != null && mailItem.SenderEmailAddress != "")   
                addrs.Add(mailItem.SenderEmailAddress.ToLower());
            foreach (Recipient recipient in mailItem.Recipients)
                if (recipient.Address!= null && recipient.Address.Contains('@'))
                    addrs.Add(recipient.Address.ToLower());

            // The current key travels with the request, so an answer that arrives after a later
            // Clear can be recognized and dropped.
            mainAddin.clients_cache.MakePrimaryRequest(addrs, HandleClientsFromCache, cache_requests_key, forceCacheUpdate);
        }

        /// <summary>
        /// Runs every 500 ms while enabled. It waits until exactly one mail item is selected and
        /// its body has been downloaded; Selection is indexed from 1.
        /// </summary>
        private void ReCheckTimer_Tick(object sender, EventArgs e)
        {
            if (myExplorer == null)
                return;
            if (myExplorer.Selection.Count != 1)
                return;
            MailItem mailItem = myExplorer.Selection[1] as MailItem;
            if (mailItem == null)
                return;
            if (mailItem.DownloadState == OlDownloadState.olHeaderOnly)
                return;
            // Clear also disables the timer, so each SelectionChanged leads to at most one load.
            Clear();
            LoadFromMail(mailItem);
        }

        /// <summary>
        /// Called when the explorer's selection changes: the pane follows that explorer, and the
        /// timer loads the selected mail once it is downloaded.
        /// </summary>
        public void SelectionChanged(Explorer explorer)
        {
            myExplorer = explorer;
            mainAddin.taskPaneControl = this;
            ReCheckTimer.Enabled = true;
        }

        /// <summary>
        /// When an ignore list exists, removes the new contact's addresses from it and saves the
        /// settings, so the contact is not hidden after the reload. It then asks bitrix24_client to
        /// create the user. The callback goes through Invoke onto the control's thread and reloads
        /// the explorer's selected mail, or else the inspector's item, with forceCacheUpdate set.
        /// This is the only caller here that sets it.
        /// </summary>
        private void accordion1_Add(object sender, System.Windows.RoutedEventArgs e)
        {
            ContactDataAMOCRMNew newContact = ((AddEventArgs) e).Data;


            if (OutlookContactsParser.Properties.Settings.Default.EmailsToIgnore != null)
            {
                foreach (string addr in newContact.emails)
                {
                    if (OutlookContactsParser.Properties.Settings.Default.EmailsToIgnore.Contains(addr))
                        OutlookContactsParser.Properties.Settings.Default.EmailsToIgnore.Remove(addr);
                }
                OutlookContactsParser.Properties.Settings.Default.Save();
            }

            ThisAddIn.Instance.bitrix24_client.AddUser(
                newContact.Name, newContact.Email, newContact.Job, newContact.Organization, newContact.Phone,
                () =>
                {
                    Invoke(new System.Action(() => {
                        Clear();
                        MailItem mailItem = myExplorer != null ? myExplorer.Selection[1] as MailItem : 
                            (myInspector != null ? myInspector.CurrentItem as MailItem : null);
                        if (mailItem == null) return;
                        LoadFromMail(mailItem, true);
                    }));                    
                }
            );
        }

        /// <summary>
        /// Leaves an empty list and empty text, then recomputes the drop-down height, which for no
        /// items is just two border heights.
        /// </summary>
        private void ClearCombobox(ComboBox x)
        {
            x.Items.Clear();
            x.Text = "";
            UpdateDropDownHeight(x);
        }
		
		/// <summary>
		/// The timer is stopped first, so a pending tick cannot reload the old selection. The fresh
		/// parser and the incremented key keep anything from the previous mail from surviving,
		/// including cache answers still in flight.
		/// </summary>
		public void Clear()
		{
			ReCheckTimer.Enabled = false;
			mailParser = new MailParser();
			_accordeonModel.Contacts.Clear();
			cache_requests_key++;
            Refresh();
		}

        /// <summary>
        /// Counts the visible contacts, skipping ignored new ones. If exactly one is visible it is
        /// expanded by default; if several are, all are collapsed. Known contacts also get their
        /// mail and attachment result collections, created once per CRM id and shared by every
        /// contact object with that id.
        /// </summary>
        private void PreProcessAMOCRMContacts(DispatchedObservableCollection<ContactDataAMOCRMBase> contacts)
        {
            uint visibleCount = 0;
            ContactDataAMOCRMNew lastNewContact = null;
            ContactDataAMOCRMEx lastKnownContact = null;

            foreach (ContactDataAMOCRMBase contact in contacts)
            {
                if (contact is ContactDataAMOCRMNew)
                {
                    ContactDataAMOCRMNew new_contact = contact as ContactDataAMOCRMNew;
                    if (new_contact.IsIgnored)
                        continue;
                    visibleCount++;
                    lastNewContact = new_contact;
                }
                else
                    if (contact is ContactDataAMOCRMEx)
                    {
                        visibleCount++;
                        ContactDataAMOCRMEx knownContact = contact as ContactDataAMOCRMEx;
                        lastKnownContact = knownContact;

                        // Both dictionaries are filled together, so checking searchResults alone
                        // stands for both.
                        if (!mainAddin.searchResults.ContainsKey(knownContact.id))
                        { 
                            mainAddin.searchResults.Add(knownContact.id, new DispatchedObservableCollection<MailReference>());
                            mainAddin.attachResults.Add(knownContact.id, new DispatchedObservableCollection<AttachmentReference>());
                        }
                        knownContact.Attachments = mainAddin.attachResults[knownContact.id];
                        knownContact.Mails = mainAddin.searchResults[knownContact.id];
                    }
            }

            // With visibleCount == 1 exactly one of lastNewContact and lastKnownContact was set, so the
            // one that is not null is that contact.
            if (visibleCount == 1)
            {
                if (lastNewContact != null)
                    lastNewContact.ExpandedByDefault = true;
                else
                    lastKnownContact.ExpandedByDefault = true;
                return;
            }

            // With no visible contacts nothing changes. With several, every contact, ignored ones
            // included, is collapsed.
            if (visibleCount > 1)
            {
                foreach (ContactDataAMOCRMBase contact in contacts)
                {
                    if (contact is ContactDataAMOCRMNew)
                    {
                        ContactDataAMOCRMNew new_contact = contact as ContactDataAMOCRMNew;
                        new_contact.ExpandedByDefault = false;
                        continue;
                    }
                    if (contact is ContactDataAMOCRMEx)
                    {
                        visibleCount++;
                        ContactDataAMOCRMEx knownContact = contact as ContactDataAMOCRMEx;
                        knownContact.ExpandedByDefault = false;
                    }
                }
            }
        }

        /// <summary>
        /// Cache callback for one request. Invoke runs the body on the UI thread, and the calling
        /// thread waits until the list is rebuilt.
        /// </summary>
        public void HandleClientsFromCache(ContactDataAMOCRMEx[] contacts, List<string> searchEmails, int request_key)
        {
            Invoke(new MethodInvoker (() => {
            // Rejects replies for requests made before the last Clear. The check runs on the UI
            // thread, as Clear does.
            if (request_key != cache_requests_key)
                return;

            // Every email of every known contact. A searched address found here gets no
            // new-contact entry, and the match is exact, so case matters.
            IEnumerable<string> knownEmails = from contact in contacts 
                                              from email in contact.emails
                                              select email;

            DispatchedObservableCollection<ContactDataAMOCRMBase> allContacts = new DispatchedObservableCollection<ContactDataAMOCRMBase>();
            // Adds one new contact per remaining searched address, in search order, with
            // non-ignored ones before ignored ones. OrderBy is stable, so each group keeps its
            // order.
            allContacts.AddRange (
                    from email in searchEmails 
                    where !knownEmails.Contains(email) 
                    select new { email=email, contact=mailParser.GetDataByEmail(email) } into e
                    orderby e.contact.IsIgnored
                    select e.contact);

            int lastVisibleIndex;
            // Each known contact goes right after the last entry that is not an ignored new
            // contact. From [N1, N2, I1] with K1 and K2, K1 lands at index 2, giving [N1, N2, K1,
            // I1], and then K2 lands at 3, giving [N1, N2, K1, K2, I1]. If every entry is ignored,
            // the index ends at -1 and the contact goes first.
            foreach (ContactDataAMOCRMEx contact in contacts)
            {
                for (lastVisibleIndex = allContacts.Count - 1; lastVisibleIndex >= 0; lastVisibleIndex--)
                {
                    if (allContacts[lastVisibleIndex] as ContactDataAMOCRMNew == null || !(allContacts[lastVisibleIndex] as ContactDataAMOCRMNew).IsIgnored)
                        break;
                }

                allContacts.Insert(lastVisibleIndex +1, contact);
            }

            // Expansion flags and result collections are set before the model is replaced, so the
            // accordion receives finished objects.
            PreProcessAMOCRMContacts(allContacts);
            _accordeonModel.Contacts.Clear();
            _accordeonModel.Contacts.AddRange(allContacts); }));
        }

        /// <summary>
        /// Starts a mail search for one known contact unless one was started within
        /// advancedSearchTimeout. A contact with no entry in searchTimes is always due.
        /// </summary>
        public void HandleClientsFromCache(ContactDataAMOCRMEx contact)
        {
            Invoke (new MethodInvoker (() => {
                if (!mainAddin.searchTimes.ContainsKey(contact.id) || mainAddin.searchTimes[contact.id] + mainAddin.advancedSearchTimeout < DateTime.UtcNow)
                {
                    // A search that fails removes this time again, so the next call retries it.
                    mainAddin.searchTimes[contact.id] = DateTime.UtcNow;
                    SearchEmailsByAddresses(contact.emails, contact.id);
                }
            }));
        }

        /// <summary>
        /// Builds a DASL filter and a folder scope, then starts an asynchronous AdvancedSearch over
        /// subfolders too. The search is tagged "cid=" plus the id, for example "cid=42".
        /// </summary>
        public void SearchEmailsByAddresses(List<string> addresses, int id)
        {
            try
            {
                string filter = "";
                // Each address adds three LIKE clauses, on the sender, the To display and the Cc
                // display, all joined by OR, so two addresses give six clauses. An empty list
                // leaves the filter empty.
                foreach (string address in addresses)
                {
                    if (filter != "")
                       filter += " OR ";

                    // Single quotes are doubled so the address stays inside the quoted string
                    // literal.
                    string escaped = (address ?? "").Replace("'", "''");
                    filter += "\"urn:schemas:httpmail:fromemail\" LIKE '%" + escaped + "%' OR ";
                    filter += "\"urn:schemas:httpmail:displayto\" LIKE '%" + escaped + "%' OR ";
                    filter += "\"urn:schemas:httpmail:displaycc\" LIKE '%" + escaped + "%'";
                }

                string scope = "";
                
                // The store comes from the pane's explorer folder, else from the active explorer's
                // folder, else it is the session's default store.
                Store store = myExplorer != null ? myExplorer.CurrentFolder.Store
                         : ( (mainAddin.Application.ActiveExplorer() != null && mainAddin.Application.ActiveExplorer().CurrentFolder!= null)  
                            ? mainAddin.Application.ActiveExplorer().CurrentFolder.Store : mainAddin.Application.Session.DefaultStore);

                // Only top-level mail folders go into the scope, and Deleted Items and Junk are
                // left out by comparing folder names.
                foreach (Folder folder in store.GetRootFolder().Folders)
                {
                    
                    if (folder.DefaultItemType == OlItemType.olMailItem 
                        && folder.Name != mainAddin.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems).Name
                        && folder.Name != mainAddin.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderJunk).Name)
                    {
                        if (scope != "")
                            scope += ", ";
                        scope += "'" + folder.FolderPath.Replace("'", "''") + "'";
                    }
                }
                mainAddin.Application.AdvancedSearch(scope, filter, true, "cid=" + id.ToString());
            }
            catch (System.Exception)
            {
                mainAddin.searchTimes.Remove(id);
                return;
            }
        }

        private void TaskPaneControl_Load(object sender, EventArgs e)
        {
            MailItem mailItem = null;
            if (myInspector == null)
                return;
            mailItem = myInspector.CurrentItem as MailItem;
            if (mailItem == null)
                return;
            LoadFromMail(mailItem);
        }

        /// <summary>
        /// Owner-draw measuring: each item is as tall as its text wrapped to the drop-down width
        /// minus 4 pixels, plus 2.
        /// </summary>
        private void ComboBox_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            ComboBox comboBox = null;
            try
            {
                comboBox = (ComboBox)sender;
            }
            catch
            {
                return;
            }
            if (comboBox == null)
                return;
            string text = comboBox.Items[e.Index].ToString();
            SizeF size = e.Graphics.MeasureString(text, comboBox.Font, comboBox.DropDownWidth - 4);
            e.ItemHeight = (int)size.Height + 2;
            e.ItemWidth = comboBox.DropDownWidth;
        }

        /// <summary>
        /// Paints highlight colors for the selected item and window colors otherwise. Any drawing
        /// exception is swallowed, so one bad item does not break the list.
        /// </summary>
        private void ComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            ComboBox comboBox = null;
            try
            {
                comboBox = (ComboBox)sender;
            }
            catch
            {
                return;
            }
            if (comboBox == null)
                return;
            try
            {
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                    e.Graphics.DrawString(comboBox.Items[e.Index].ToString(), e.Font, SystemBrushes.HighlightText, e.Bounds);
                }
                else
                {
                    e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
                    e.Graphics.DrawString(comboBox.Items[e.Index].ToString(), e.Font, SystemBrushes.WindowText, e.Bounds);
                }
                e.DrawFocusRectangle();
            }
            catch
            {
            }

        }

        /// <summary>
        /// Keeps the drop-down as wide as the box and calls the non-public RefreshItems, found by
        /// reflection and skipped if absent, so item heights are measured again for the new width.
        /// A zero width sets 1, since DropDownWidth cannot go below 1.
        /// </summary>
        private void ComboBox_Resize(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox == null)
                return;
            if (comboBox.Width > 0)
            {
                comboBox.DropDownWidth = comboBox.Width;
                MethodInfo refreshItems = comboBox.GetType().GetMethod("RefreshItems", BindingFlags.NonPublic | BindingFlags.Instance);
                if (refreshItems != null)
                    refreshItems.Invoke(comboBox, null);
                UpdateDropDownHeight(comboBox);
            }
            else
                comboBox.DropDownWidth = 1;
        }

        /// <summary>
        /// Sums the item heights plus one border height per item and two more. For example, three
        /// 15-pixel items with 1-pixel borders give 45 + 5 = 50.
        /// </summary>
        private void UpdateDropDownHeight(ComboBox comboBox)
        {
            int height = 0;

            for (int i = 0; i < comboBox.Items.Count; i++)
                height += comboBox.GetItemHeight(i);

            height += SystemInformation.BorderSize.Height * (comboBox.Items.Count + 2);

            if (height == 106)
                ++height;

            comboBox.DropDownHeight = height;
        }

        /// <summary>
        /// components owns the image list and the timer, so disposing it also stops ReCheckTimer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// accordion1 fills the control inside elementHost1, and ReCheckTimer is created disabled
        /// with a 500 ms interval.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskPaneControl));
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.accordion1 = new accordion();
            this.ImagesList = new System.Windows.Forms.ImageList(this.components);
            this.ReCheckTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(236, 469);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.accordion1;
            // 
            // ImagesList
            // 
            this.ImagesList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImagesList.ImageStream")));
            this.ImagesList.TransparentColor = System.Drawing.Color.Transparent;
            this.ImagesList.Images.SetKeyName(0, "task_call.png");
            this.ImagesList.Images.SetKeyName(1, "task_mail.png");
            this.ImagesList.Images.SetKeyName(2, "task_meeting.png");
            // 
            // ReCheckTimer
            // 
            this.ReCheckTimer.Interval = 500;
            this.ReCheckTimer.Tick += new System.EventHandler(this.ReCheckTimer_Tick);
            // 
            // TaskPaneControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.elementHost1);
            this.DoubleBuffered = true;
            this.Name = "TaskPaneControl";
            this.Size = new System.Drawing.Size(236, 469);
            this.Load += new System.EventHandler(this.TaskPaneControl_Load);
            this.ResumeLayout(false);
        }
    }
}
