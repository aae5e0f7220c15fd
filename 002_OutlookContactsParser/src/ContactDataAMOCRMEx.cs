/*
 * Extends a CRM contact with observable collections of tasks and deals built from JSON arrays,
 * plus mail and attachment references that callers supply. The JSON constructor runs the base
 * contact parse and then ParseTasks. ParseDeals is called separately and appends to Deals. Both
 * parsers read string fields, skip absent or empty ones through IsNullOrEmpty, and convert dates
 * through one fixed-format parser. CopyBase and CopyExWithoutDeals overwrite this instance from
 * another contact and raise change notifications for the copied properties.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using CoreSystem;
using CoreSystem.Collections;
using System.Globalization;

namespace OutlookContactsParser
{
	public partial class ContactDataAMOCRMEx : ContactDataAMOCRM
	{
		private bool _expandedByDefault;

		public DispatchedObservableCollection<TaskDataAMOCRM> Tasks { get; private set; }
		public DispatchedObservableCollection<DealDataAMOCRM> Deals { get; private set; }
		/// <summary>
		/// Neither constructor assigns Mails or Attachments, so they stay null until a caller sets
		/// them.
		/// </summary>
		public DispatchedObservableCollection<MailReference> Mails { get; set; }
		public DispatchedObservableCollection<AttachmentReference> Attachments { get; set; }
		public bool ExpandedByDefault
		{
			get
			{
				return _expandedByDefault;
			}
			// The setter raises a change notification even when the value is unchanged.
			set
			{
				_expandedByDefault = value;
				OnChange("ExpandedByDefault");
			}
		}

		/// <summary>
		/// Builds the extended contact from an existing base contact and starts with empty task and
		/// deal lists.
		/// </summary>
		public ContactDataAMOCRMEx(ContactDataAMOCRM parent)
			: base(parent)
		{
			Tasks = new DispatchedObservableCollection<TaskDataAMOCRM>();
			Deals = new DispatchedObservableCollection<DealDataAMOCRM>();
		}

		public ContactDataAMOCRMEx(JObject jContact, JArray jTasks)
			: base(jContact)
		{
			Tasks = new DispatchedObservableCollection<TaskDataAMOCRM>();
			Deals = new DispatchedObservableCollection<DealDataAMOCRM>();
			// This runs after the collections are created, because ParseTasks adds into Tasks.
			ParseTasks(jTasks);
		}

/// <summary>
/// Adds one deal per array element and does not clear Deals first, so a second call adds
/// duplicates. A single Deals notification is raised at the end. Each element must be a JSON
/// object, and id fields go through Convert.ToInt32, which throws on non-numeric text.
/// </summary>
public void ParseDeals(JArray deals)
    {

      foreach (JObject deal in deals)
      {
        DealDataAMOCRM newDeal = new DealDataAMOCRM();

        if (!Bitrix24.IsNullOrEmpty(deal["ID"]))
        {
          newDeal.Id = Convert.ToInt32((string)deal["ID"]);
        }
        if (!Bitrix24.IsNullOrEmpty(deal["ASSIGNED_BY_ID"]))
        {
          newDeal.Responsible = Convert.ToInt32((string)deal["ASSIGNED_BY_ID"]);
        }
        if (!Bitrix24.IsNullOrEmpty(deal["ASSIGNED_BY_NAME"]))
        {
          newDeal.ResponsibleName = (string)deal["ASSIGNED_BY_NAME"];
        }
        if (!Bitrix24.IsNullOrEmpty(deal["CREATED_BY_ID"]))
        {
          newDeal.Owner = Convert.ToInt32((string)deal["CREATED_BY_ID"]);
        }
        if (!Bitrix24.IsNullOrEmpty(deal["DATE_CREATE"]))
        {
          newDeal.Created = parseBitrixDateTime((string)deal["DATE_CREATE"]);
        }
        if (!Bitrix24.IsNullOrEmpty(deal["DATE_MODIFY"]))
        {
          newDeal.Changed = parseBitrixDateTime((string)deal["DATE_MODIFY"]);
        }
        if (!Bitrix24.IsNullOrEmpty(deal["OPPORTUNITY"]))
        {
          // Invariant culture keeps the dot as the decimal separator, so "1500.50" gives 1500.50
          // under any machine locale.
          newDeal.Price = decimal.Parse((string)deal["OPPORTUNITY"],
            System.Globalization.CultureInfo.InvariantCulture);
        }
        else
        {
          // A missing or empty amount is stored as 0 rather than left at the default.
          newDeal.Price = 0;
        }
        if (!Bitrix24.IsNullOrEmpty(deal["STATUS_NAME"]))
        {
          newDeal.Status = (string)deal["STATUS_NAME"];
        }
        if (!Bitrix24.IsNullOrEmpty(deal["SORT_ID"]))
        {
          // The same SORT_ID value fills both SortID and StatusID.
          newDeal.SortID = Convert.ToInt32((string)deal["SORT_ID"]);
          newDeal.StatusID = Convert.ToInt32((string)deal["SORT_ID"]);
        }
        if (!Bitrix24.IsNullOrEmpty(deal["TITLE"]))
        {
          newDeal.Text = (string)deal["TITLE"];
        }
        if (!Bitrix24.IsNullOrEmpty(deal["CURRENCY_NAME"]))
        {
          newDeal.Currency = (string)deal["CURRENCY_NAME"];
        }

        Deals.Add(newDeal);
      }

      OnChange("Deals");
    }

		public void CopyBase(ContactDataAMOCRM contact)
		{
			// New lists are made, so later edits to the source contact's lists do not reach this
			// one.
			emails = new List<string>(contact.emails);
			Phones = new List<PhoneInfo>(contact.Phones);
			id = contact.id;
			Company = contact.Company;
			CompanyId = contact.CompanyId;
			Job = contact.Job;
			Name = contact.Name;

			OnChange("Name");
			OnChange("Job");
			OnChange("Company");
			OnChange("Phones");
			OnChange("Email");
			OnChange("emails");
		}

		/// <summary>
		/// Replaces the contact fields and the task list from another extended contact and leaves
		/// this instance's Deals as they are.
		/// </summary>
		public void CopyExWithoutDeals(ContactDataAMOCRMEx contact)
		{
			CopyBase(contact);

			Tasks.Clear();
			Tasks.AddRange(contact.Tasks);

			OnChange("Tasks");
		}

	/// <summary>
	/// Only the exact month-first layout with a 24-hour clock and seconds is accepted. Any other
	/// text throws FormatException, and neither parser here catches it.
	/// </summary>
	private DateTime parseBitrixDateTime(string datetime)
    {
      return DateTime.ParseExact(datetime,
        "MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
    }

		/// <summary>
		/// Keeps only open, non-letter tasks that have a real deadline. Entries are added to Tasks
		/// without clearing it first.
		/// </summary>
		public void ParseTasks(JArray jTasks)
    {
      foreach (JObject jTask in jTasks)
      {
        if (!Bitrix24.IsNullOrEmpty(jTask["TYPE_NAME"]))
        {
          string type = (string)jTask["TYPE_NAME"];
          if (type == "LETTER") continue;
        }
        if (!Bitrix24.IsNullOrEmpty(jTask["DEADLINE"]))
        {
          DateTime deadline = parseBitrixDateTime((string)jTask["DEADLINE"]);
          // The maximum representable date stands for a task with no deadline, and such tasks are
          // dropped.
          if (deadline == new DateTime(9999, 12, 31, 23, 59, 59))
          {
          ////нет даты//
            continue;
          }
        }

        TaskDataAMOCRM newTask = new TaskDataAMOCRM();

        if (!Bitrix24.IsNullOrEmpty(jTask["COMPLETED"]))
        {
          // Only the exact value "Y" counts as completed. Completed tasks are skipped, so every
          // added task has Closed false.
          newTask.Closed = ((string)jTask["COMPLETED"] == "Y");
          if (newTask.Closed)
          {
            continue;
          }
        }

        if (!Bitrix24.IsNullOrEmpty(jTask["ID"]))
        {
          newTask.Id = Convert.ToInt32((string)jTask["ID"]);
        }
        if (!Bitrix24.IsNullOrEmpty(jTask["SUBJECT"]))
        {
          newTask.Text = (string)jTask["SUBJECT"];
        }
        if (!Bitrix24.IsNullOrEmpty(jTask["RESPONSIBLE_ID"]))
        {
          newTask.Responsible = Convert.ToInt32((string)jTask["RESPONSIBLE_ID"]);
        }
        if (!Bitrix24.IsNullOrEmpty(jTask["AUTHOR_ID"]))
        {
          newTask.Owner = Convert.ToInt32((string)jTask["AUTHOR_ID"]);
        }
        // DEADLINE is parsed a second time here to store it as the task's finish time.
        if (!Bitrix24.IsNullOrEmpty(jTask["DEADLINE"]))
        {
          newTask.Finish = parseBitrixDateTime((string)jTask["DEADLINE"]);
        }
        if (!Bitrix24.IsNullOrEmpty(jTask["TYPE_NAME"]))
        {
          newTask.Type = (string)jTask["TYPE_NAME"];
        }

        Tasks.Add(newTask);
      }
    }
	}
}
