/*
 * Fills an Outlook task pane with CRM contacts for the mail shown in an inspector or selected in
 * an explorer. Loading starts in TaskPaneControl_Load for an inspector, or in SelectionChanged,
 * which enables a timer that loads the selected item once it is fully downloaded. LoadFromMail
 * parses the mail into suggestions and asks the add-in's client cache about the sender and
 * recipient addresses. HandleClientsFromCache then merges the cached CRM contacts with the
 * unmatched suggestions and replaces the accordion's list. Clear raises a request key so that
 * cache answers for earlier loads are dropped, and found contacts start an Outlook AdvancedSearch
 * tagged with "cid=" plus the contact id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using CoreSystem;
using CoreSystem.Collections;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;
using OutlookContactsParser.Properties;
using Application = Microsoft.Office.Interop.Outlook.Application;
using TextBox = System.Windows.Controls.TextBox;

namespace OutlookContactsParser
{
    public partial class TaskPaneControl : UserControl
    {
        ThisAddIn mainAddin;
        Inspector myInspector;
		Explorer myExplorer;
		MailParser mailParser;
		private AccordeonModel _accordeonModel;
		/// <summary>
		/// Raised by Clear and sent with each cache request; HandleClientsFromCache drops answers
		/// whose key differs, so a reply sent with key 3 that arrives after Clear raised the key to
		/// 4 is discarded.
		/// </summary>
		private int cache_requests_key = 0;
        /// <summary>
        /// Binds the WPF accordion to a fresh model and subscribes to its Add event; the explorer
        /// stays null until SelectionChanged sets one.
        /// </summary>
        public TaskPaneControl(Inspector ins, ThisAddIn main)
        {
            this.mainAddin = main;

            myInspector = ins;
			myExplorer = null;
			mailParser = new MailParser();

			InitializeComponent();
			_accordeonModel = new AccordeonModel(main);
			accordion1.DataContext = _accordeonModel;
			accordion1.Add += accordion1_Add;
		}

		// загузка данных из письма
		private void LoadFromMail(MailItem mailItem, bool forceCacheUpdate = false)
		{
			// A null body is parsed as an empty string.
			string bodyToParse = mailItem.Body ?? "";
			mailParser.ParseMail(bodyToParse, mailItem.SenderEmailAddress, mailItem.SenderName, mailItem.Subject);

			if (mailItem.SenderEmailAddress != null)
			{
				mailParser.AddFromToEntry(mailItem.SenderEmailAddress, mailItem.SenderName);
			}

			foreach (Recipient recipient in mailItem.Recipients)
			{
				if (recipient.Address != null)
				{
					mailParser.AddFromToEntry(recipient.Address, recipient.Name);
				}
			}

			// Builds the cache lookup list: the sender if non-empty, plus recipients whose address
			// contains '@', all lower-cased so they compare with the cached contact emails.
			var emails = new List<string>();
			if (mailItem.SenderEmailAddress != null && mailItem.SenderEmailAddress != "")
				emails.Add(mailItem.SenderEmailAddress.ToLower());

			foreach (Recipient recipient in mailItem.Recipients)
				if(recipient.Address != null && recipient.Address.Contains('@'))
					emails.Add(recipient.Address.ToLower());

			// The answer comes back through HandleClientsFromCache with the key current at this
			// call; forceCacheUpdate is passed on to the cache.
			mainAddin.clients_cache.MakePrimaryRequest(emails, HandleClientsFromCache, cache_requests_key, forceCacheUpdate);
		}

		/// <summary>
		/// Runs every 500 ms while enabled and acts only when exactly one selected item is a
		/// MailItem; Outlook's Selection is indexed from 1.
		/// </summary>
		private void ReCheckTimer_Tick(object sender, EventArgs e)
		{
			if (myExplorer == null)
				return;
			if (myExplorer.Selection.Count != 1)
				return;
			MailItem selectedItem = myExplorer.Selection[1] as MailItem;
			if (selectedItem == null)
				return;

			// Loads only a fully downloaded item; Clear turns the timer off, so each
			// SelectionChanged leads to at most one load.
			if (selectedItem.DownloadState == OlDownloadState.olFullItem)
			{
				Clear();
				LoadFromMail(selectedItem);
			}
		}

		/// <summary>
		/// Called when the explorer's selection changes: the pane follows that explorer, and the
		/// timer loads the selected mail once it is downloaded.
		/// </summary>
		public void SelectionChanged(Explorer explorer)
		{
			myExplorer = explorer;
			// Makes this pane the add-in's current one.
			mainAddin.taskPaneControl = this;
			ReCheckTimer.Enabled = true;
		}

        private void accordion1_Add(object sender, System.Windows.RoutedEventArgs e)
        {
            // Removes the added contact's addresses from the ignore list, saving settings only
            // when that list exists, then creates the user in the CRM.
            var data = ((AddEventArgs) e).Data;

			if (Settings.Default.EmailsToIgnore != null)
	        {
		        foreach (var ignore_email in data.emails)
		        {
			        if (Settings.Default.EmailsToIgnore.Contains(ignore_email))
			        {
				        Settings.Default.EmailsToIgnore.Remove(ignore_email);
			        }
		        }
		        Settings.Default.Save();
	        }

            ThisAddIn.Instance.amocrm_client.AddUser(data.Name, data.Email, 
                                                        data.Job, data.Organization, data.Phone, 
                                                        new VoidCallback(() =>
                                                        {
                                                            // The CRM callback may run off the UI thread, so the
                                                            // reload is marshalled with Invoke and forces a
                                                            // cache update to pick up the new contact.
                                                            this.Invoke(new System.Action(() =>
                                                            {
                                                                Clear();

																// Prefers the explorer's selected item and falls
																// back to the inspector's current item.
																MailItem mailItem = myExplorer != null ? myExplorer.Selection[1] as MailItem : (myInspector != null ? myInspector.CurrentItem as MailItem : null);
																if(mailItem == null)
																	return;
																// Загружаем данные из письма
																LoadFromMail(mailItem, true);
															}));
                                                        }
                                                        ));
        }

        /// <summary>
        /// Empties the items and text, then recomputes the dropdown height for the empty list.
        /// </summary>
        private void ClearCombobox(ComboBox x)
        {
            x.Items.Clear();
            x.Text = "";
            UpdateDropDownHeight(x);
        }

        /// <summary>
        /// Stops the timer, discards parsed data with a new parser, empties the contact list and
        /// raises the request key so pending cache answers are ignored.
        /// </summary>
        public void Clear()
        {
			ReCheckTimer.Enabled = false;

			mailParser = new MailParser();

			_accordeonModel.Contacts.Clear();
			cache_requests_key += 1;

            Refresh();
        }


		/// <summary>
		/// Looks up contacts for the query s; the callback lists mail suggestions whose addresses
		/// match no found contact, then for each found contact loads details, deals and tasks, and
		/// starts a mail search.
		/// </summary>
		public void SetClientDescription(string s)
		{
			//сперва делаем запрос на количество клиентов по данному запросу
			XMLContactParser.GetContactsCount(s);
			this.Invoke(new MethodInvoker(
				delegate
				{
					_accordeonModel.Contacts.Clear();
					XMLContactParser.GetContactsDescription(
						s,
						mainAddin.amocrm_client.phones_types,
						y => {
							_accordeonModel.Contacts.Clear();
							// находим общие элементы
							var knownEmails = y.SelectMany(contact => contact.emails);

							// подставляем в conections новые варианты из письма для тех контактов, которые не найдены
							_accordeonModel.Contacts.AddRange(
								from email in mailParser.emails
								where !knownEmails.Contains(email.Key)
								select new {email, contact = mailParser.GetDataByEmail(email.Key)}
								into x
								orderby x.contact.IsIgnored
								select x.contact
							);
							foreach (var data in y)
							{
								mainAddin.amocrm_client.GetDetailedClientByID(data.id,
									detailedData =>
									{
										// Mail and attachment collections are created once per id
										// on the add-in and reused, so search results for that id
										// reach the same lists.
										if (!mainAddin.searchResults.ContainsKey(detailedData.id))
											mainAddin.searchResults[detailedData.id] =
												new DispatchedObservableCollection<MailReference>();
										detailedData.Mails = mainAddin.searchResults[detailedData.id];

										if (!mainAddin.attachResults.ContainsKey(detailedData.id))
											mainAddin.attachResults[detailedData.id] =
												new DispatchedObservableCollection<AttachmentReference>();
										detailedData.Attachments = mainAddin.attachResults[detailedData.id];

										mainAddin.amocrm_client.GetDealsStringByLeadsId(data.linked_leads_id,
											(leads, users, statuses) =>
											{
												detailedData.ParseDeals(leads, users, statuses);

												mainAddin.amocrm_client.GetTasksAssociatedToDeals(detailedData);
												
												this.Invoke(new MethodInvoker(
													delegate
													{
														// находим последний не игнорируемый элемент
														int i = _accordeonModel.Contacts.Count - 1;
														for (; i >= 0; i--)
														{
															var contact = _accordeonModel.Contacts[i] as ContactDataAMOCRMNew;
															if (contact == null || !contact.IsIgnored)
																break;
														}
														// вставляем клиента за ним
														_accordeonModel.Contacts.Insert(i + 1, detailedData);
													}));
											});

										// Any failure while building or starting the search is
										// swallowed here.
										try
										{
											string search = "";
											foreach (string address in detailedData.emails)
											{
												string escaped = address.Replace("'", "''");
												if (search != "")
													search += " OR ";
												// Each address adds three LIKE clauses, on sender,
												// display-to and display-cc, all joined by OR; two
												// addresses give six clauses. Single quotes are
												// doubled for the quoted literal.
												search += "\"urn:schemas:httpmail:fromemail\" LIKE '%" + escaped + "%' OR ";
												search += "\"urn:schemas:httpmail:displayto\" LIKE '%" + escaped + "%' OR ";
												search += "\"urn:schemas:httpmail:displaycc\" LIKE '%" + escaped + "%'";
											}

											string folders = "";

											// Searches the store of the pane's explorer, else of
											// the active explorer's folder, else the session's
											// default store.
											Store store;
											if (myExplorer != null)
												store = myExplorer.CurrentFolder.Store;
											else if (mainAddin.Application.ActiveExplorer() != null && mainAddin.Application.ActiveExplorer().CurrentFolder != null)
												store = mainAddin.Application.ActiveExplorer().CurrentFolder.Store;
											else
												store = mainAddin.Application.Session.DefaultStore;

											foreach (Folder folder in store.GetRootFolder().Folders)
											{
                                                // Only top-level mail folders are searched; Deleted
                                                // Items and Junk are skipped by comparing folder
                                                // names with the default folders' names.
                                                if (folder.DefaultItemType == OlItemType.olMailItem &&
													folder.Name != mainAddin.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems).Name &&
													folder.Name != mainAddin.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderJunk).Name)
												{
													if (folders != "")
														folders += ", ";

													folders += "'" + folder.FolderPath.Replace("'", "''") + "'";
												}
											}

										    // The tag "cid=" plus the contact id names the search
										    // with the contact it belongs to.
										    mainAddin.Application.AdvancedSearch(folders, search, true, "cid=" + detailedData.id);
										}
										catch (System.Exception) { }
									});
							}
						}, mainAddin.amocrm_client);
				}));
		}

		/// <summary>
		/// Only a pane hosted by an inspector loads here, without forcing a cache update.
		/// </summary>
		private void TaskPaneControl_Load(object sender, EventArgs e)
		{
			//check if the form is hosted by an inspector
			MailItem mailItem = null;
			if (myInspector == null)
				return;
			mailItem = myInspector.CurrentItem as MailItem;

			if (mailItem == null)
				return;

            //Загружаем данные из письма
		    LoadFromMail(mailItem, false);
		}
        /// <summary>
        /// Item height is the text height when wrapped to DropDownWidth minus 4, plus 2 pixels, so
        /// long entries take several lines.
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
            if (comboBox == null) return;

            string newValue = comboBox.Items[e.Index].ToString();
            SizeF sMeasureStr = e.Graphics.MeasureString(newValue, comboBox.Font, comboBox.DropDownWidth - 4);

            e.ItemHeight = (int)sMeasureStr.Height + 2;
            e.ItemWidth = comboBox.DropDownWidth;
        }

        /// <summary>
        /// Owner-draws each item in highlight colours when selected and window colours otherwise;
        /// drawing errors are swallowed.
        /// </summary>
        private void ComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            ComboBox comboBox = null;
            try
            {
                comboBox = (ComboBox)sender;
            }
            catch { return; }

            if (comboBox == null) return;

            try
            {
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                    e.Graphics.DrawString(comboBox.Items[e.Index].ToString(), e.Font, SystemBrushes.HighlightText,
                                          e.Bounds);
                }
                else
                {
                    e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
                    e.Graphics.DrawString(comboBox.Items[e.Index].ToString(), e.Font, SystemBrushes.WindowText,
                                          e.Bounds);
                }
                e.DrawFocusRectangle();
            }
            catch { }
        }
        /// <summary>
        /// Keeps the dropdown as wide as the control; WinForms rejects a DropDownWidth below 1,
        /// hence 1 at zero width.
        /// </summary>
        private void ComboBox_Resize(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox == null) return;

            if (comboBox.Width > 0)
            {
                comboBox.DropDownWidth = comboBox.Width;
                // The non-public RefreshItems is called through reflection so items are measured
                // again at the new width; if it is not found, that step is skipped.
                MethodInfo refreshItems = comboBox.GetType().GetMethod("RefreshItems", BindingFlags.Instance | BindingFlags.NonPublic);
                if (refreshItems != null)
                    refreshItems.Invoke(comboBox, null);

                UpdateDropDownHeight(comboBox);
            }
            else
                comboBox.DropDownWidth = 1;
        }


        /// <summary>
        /// Sums each item's height and adds one border height per item plus two; three 15-pixel
        /// items with a 1-pixel border give 45 + 5 = 50.
        /// </summary>
        private void UpdateDropDownHeight(ComboBox x)
        {
            int height = 0;
            for (int i = 0; i < x.Items.Count; ++i)
            {
                height += x.GetItemHeight(i);
            }
            height +=
                (SystemInformation.BorderSize.Height *
                 (x.Items.Count + 2));
            if (height == 106) height += 1;
            x.DropDownHeight = height;
        }

		/// <summary>
		/// Rebuilds the pane on the UI thread from the current mail, forcing a cache update.
		/// </summary>
		private void ReloadCurrentMail()
		{
			this.Invoke(new System.Action(() =>
			{
				Clear();

				MailItem mailItem = myExplorer != null ? myExplorer.Selection[1] as MailItem : (myInspector != null ? myInspector.CurrentItem as MailItem : null);
				if (mailItem == null)
					return;
				// Загружаем данные из письма
				LoadFromMail(mailItem, true);
			}));
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskPaneControl));
			this.ImagesList = new System.Windows.Forms.ImageList(this.components);
			this.ReCheckTimer = new System.Windows.Forms.Timer(this.components);
			this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
			this.accordion1 = new OutlookContactsParser.accordion();
			this.SuspendLayout();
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
			// elementHost1
			// 
			this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.elementHost1.Location = new System.Drawing.Point(0, 0);
			this.elementHost1.Name = "elementHost1";
			this.elementHost1.Size = new System.Drawing.Size(260, 469);
			this.elementHost1.TabIndex = 0;
			this.elementHost1.Text = "elementHost1";
			this.elementHost1.Child = this.accordion1;
			// 
			// TaskPaneControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.elementHost1);
			this.DoubleBuffered = true;
			this.Name = "TaskPaneControl";
			this.Size = new System.Drawing.Size(260, 469);
			this.Load += new System.EventHandler(this.TaskPaneControl_Load);
			this.ResumeLayout(false);

        }

        #endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList ImagesList;
		private System.Windows.Forms.Integration.ElementHost elementHost1;
		private accordion accordion1;
		private System.Windows.Forms.Timer ReCheckTimer;

		/// <summary>
		/// Runs on the UI thread; an answer whose key no longer matches cache_requests_key is
		/// dropped, so only the latest load fills the list.
		/// </summary>
		public void HandleClientsFromCache(ContactDataAMOCRMEx[] contacts, List<string> searchEmails, int request_key)
		{
			// выполняем в основном потоке, чтобы не заморачиваться над проблемами LayoutTransform в комбобоксах
			this.Invoke(new MethodInvoker(
				delegate
				{
					// сбрасываем обработку, так как зарос кэширования успел устареть
					if (request_key != cache_requests_key)
						return;

					// находим общие элементы
					var knownEmails = contacts.SelectMany(contact => contact.emails);

					// подставляем в conections новые варианты из письма для тех контактов, которые не найдены
					var preprocessed = new DispatchedObservableCollection<ContactDataAMOCRMBase>();
					// Suggestions for searched addresses that no cached contact has, taken from
					// the current parser, non-ignored first.
					preprocessed.AddRange(searchEmails
						.Where(email => !knownEmails.Contains(email))
						.Select(email => new {email, contact = mailParser.GetDataByEmail(email)})
						.OrderBy(a => a.contact.IsIgnored)
						.Select(a => a.contact)
						);

					// пытаемся вставить контакты на места с конца, не совпадающие с помеченными на удаление
					foreach (var contact in contacts)
					{
						// Each cached contact is inserted after the last non-ignored entry; with
						// [a, b ignored] and contacts X, Y this gives [a, X, b] and then [a, X, Y,
						// b], since X is not a suggestion and stops the scan.
						int i = preprocessed.Count - 1;
						for (; i >= 0; i--)
						{
							var suggestion = preprocessed[i] as ContactDataAMOCRMNew;
							if (suggestion == null || !suggestion.IsIgnored)
								break;
						}
						preprocessed.Insert(i + 1, contact);
					}

					PreProcessAMOCRMContacts(preprocessed);

					// The model's list is replaced only after the new one is complete.
					_accordeonModel.Contacts.Clear();
					_accordeonModel.Contacts.AddRange(preprocessed);
				}));
		}

		/// <summary>
		/// Counts non-ignored suggestions and CRM contacts, attaching shared mail and attachment
		/// collections to each CRM contact. With exactly one counted, that one is expanded by
		/// default; with more, every entry is collapsed; with none, nothing changes.
		/// </summary>
		private void PreProcessAMOCRMContacts(DispatchedObservableCollection<ContactDataAMOCRMBase> preprocessed)
		{
			// cчетчики для выставления автокликов
			uint new_contacts = 0, amo_contacts = 0;
			ContactDataAMOCRMNew new_cont = null;
			ContactDataAMOCRMEx amo_cont = null;
			foreach (var contact in preprocessed)
			{
				if (contact is ContactDataAMOCRMNew)
				{
					var cont = (contact as ContactDataAMOCRMNew);
					if (!cont.IsIgnored)
					{
						new_contacts += 1;
						new_cont = cont;
					}
				}
				else if (contact is ContactDataAMOCRMEx)
				{
					amo_contacts += 1;
					amo_cont = contact as ContactDataAMOCRMEx;
					// The search and attachment collections are created once per CRM id and
					// shared; a contact seen again gets the existing collections, so
					// AdvancedSearch results keyed by "cid=" + id reach the same lists.
					if (!mainAddin.searchResults.ContainsKey(amo_cont.id))
					{
						mainAddin.searchResults.Add(amo_cont.id, new DispatchedObservableCollection<MailReference>());
						mainAddin.attachResults.Add(amo_cont.id, new DispatchedObservableCollection<AttachmentReference>());
					}
					amo_cont.Attachments = mainAddin.attachResults[amo_cont.id];
					amo_cont.Mails = mainAddin.searchResults[amo_cont.id];
				}
			}

			// Ignored suggestions are not counted, so [a ignored, X] expands X alone.
			if (new_contacts + amo_contacts == 1)
			{
				// одного нового или одного имеющегося текущего выбираем как шаблонный
				if (new_cont != null)
					new_cont.ExpandedByDefault = true;
				else
					amo_cont.ExpandedByDefault = true;
			}
			else if (new_contacts + amo_contacts > 1)
			{
				// иначе снимаем эту настройку
				foreach (var contact in preprocessed)
				{
					if (contact is ContactDataAMOCRMNew)
					{
						var cont = (contact as ContactDataAMOCRMNew);
						cont.ExpandedByDefault = false;
					}
					else if (contact is ContactDataAMOCRMEx)
					{
						amo_contacts += 1;
						amo_cont = contact as ContactDataAMOCRMEx;
						amo_cont.ExpandedByDefault = false;
					}
				}
			}
		}

		/// <summary>
		/// Starts a mail search for the contact only if none is recorded for its id or the last one
		/// is older than the add-in's advancedSearchTimeout.
		/// </summary>
		public void HandleClientsFromCache(ContactDataAMOCRMEx contact)
		{
			// выполняем в основном потоке, чтобы не заморачиваться над проблемами LayoutTransform в комбобоксах
			this.Invoke(new MethodInvoker(
				delegate
				{
					if (!mainAddin.searchTimes.ContainsKey(contact.id) || mainAddin.searchTimes[contact.id] + mainAddin.advancedSearchTimeout < DateTime.UtcNow)
					{
						// The time is recorded before the call; a search that throws inside
						// SearchEmailsByAddresses removes it again, so the next call retries.
						mainAddin.searchTimes[contact.id] = DateTime.UtcNow;
						SearchEmailsByAddresses(contact.emails, contact.id);
					}
				}));
		}

		/// <summary>
		/// Builds the same filter and folder list as SetClientDescription and starts an
		/// AdvancedSearch tagged "cid=" plus id.
		/// </summary>
		public void SearchEmailsByAddresses(List<string> addresses, int id)
		{
			try
			{
				string search = "";
				foreach (string address in addresses)
				{
					string escaped = address.Replace("'", "''");
					if (search != "")
						search += " OR ";
					search += "\"urn:schemas:httpmail:fromemail\" LIKE '%" + escaped + "%' OR ";
					search += "\"urn:schemas:httpmail:displayto\" LIKE '%" + escaped + "%' OR ";
					search += "\"urn:schemas:httpmail:displaycc\" LIKE '%" + escaped + "%'";
				}

				string folders = "";

				Store store;
                if (myExplorer != null)
                    store = myExplorer.CurrentFolder.Store;
                else if ( mainAddin.Application.ActiveExplorer() != null && mainAddin.Application.ActiveExplorer().CurrentFolder != null )
                    store = mainAddin.Application.ActiveExplorer().CurrentFolder.Store;
                else
                    store = mainAddin.Application.Session.DefaultStore;

				foreach (Folder folder in store.GetRootFolder().Folders)
				{
					if (folder.DefaultItemType == OlItemType.olMailItem &&
						folder.Name != mainAddin.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems).Name &&
                        folder.Name != mainAddin.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderJunk).Name)
					{
						// Folder paths are quoted with doubled single quotes and separated by
						// commas to form the scope string.
						if (folders != "")
							folders += ", ";

						folders += "'" + folder.FolderPath.Replace("'", "''") + "'";
					}
				}

				mainAddin.Application.AdvancedSearch(folders, search, true, "cid=" + id);
			}
			catch (System.Exception) { mainAddin.searchTimes.Remove(id); }
		}

	}
}
