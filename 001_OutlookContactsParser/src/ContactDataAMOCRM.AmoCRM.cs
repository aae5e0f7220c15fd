/*
 * amoCRM's formats for the shared contact models: an API v4 contact with its company, the private
 * API's contact element, and v4 (or private API) leads and tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OutlookContactsParser
{
	public partial class ContactDataAMOCRM
	{
		/// <summary>
		/// Phone types come as amoCRM's enum codes, such as WORK or MOB; the names of the account's
		/// phone enums are looked up by enum_id first.
		/// </summary>
		protected static PhoneType ParsePhoneType(string type)
		{
			switch (type)
			{
				case "WORK":
				case "WORKDD": return PhoneType.Work;
				case "MOB": return PhoneType.Mobile;
				case "HOME": return PhoneType.Home;
				case "FAX": return PhoneType.Fax;
				default: return PhoneType.Other;
			}
		}

		protected void AddPhone(string phone, PhoneType type)
		{
			PhoneInfo p = new PhoneInfo() { Phone = phone, Type = type };
			if (!Phones.Contains(p))
				Phones.Add(p);
		}

		/// <summary>
		/// Reads an API v4 contact: its name, the EMAIL, PHONE and POSITION fields, the ids of its
		/// leads as a JSON array such as [12,34], and the company given beside it (an empty object
		/// when it has none).
		/// </summary>
		public void Parse(JObject contact, Dictionary<int, string> phone_types, JObject company)
		{
			id = (int)contact["id"];
			Name = (string)contact["name"];

			if (contact["custom_fields_values"] != null && contact["custom_fields_values"].Type == JTokenType.Array)
			{
				foreach (JObject field in (JArray)contact["custom_fields_values"])
				{
					foreach (JObject value in (JArray)field["values"])
					{
						string text = (string)value["value"];
						switch ((string)field["field_code"])
						{
							case "EMAIL":
								if (!emails.Contains(text))
									emails.Add(text);
								break;
							case "PHONE":
								string type = (string)value["enum_code"];
								if (value["enum_id"] != null && phone_types.ContainsKey((int)value["enum_id"]))
									type = phone_types[(int)value["enum_id"]];
								AddPhone(text, ParsePhoneType(type));
								break;
							case "POSITION":
								Job = text;
								break;
						}
					}
				}
			}

			var leads = contact["_embedded"] != null ? contact["_embedded"]["leads"] as JArray : null;
			linked_leads_id = new JArray(leads == null ? new JToken[0] : leads.Select(lead => lead["id"]).ToArray()).ToString(Formatting.None);

			if (company != null && company["id"] != null)
			{
				CompanyId = (int)company["id"];
				Company = (string)company["name"];
			}
		}
	}

	public partial class ContactDataAMOCRMEx
	{
		public ContactDataAMOCRMEx()
		{
			Tasks = new CoreSystem.Collections.DispatchedObservableCollection<TaskDataAMOCRM>();
			Deals = new CoreSystem.Collections.DispatchedObservableCollection<DealDataAMOCRM>();
		}

		/// <summary>
		/// Reads the private API's contact element: id, name, position, company, e-mails, phones
		/// with their types and the ids of its leads.
		/// </summary>
		public void Parse(XElement contact)
		{
			id = (int)contact.Element("id");
			Name = (string)contact.Element("name");
			Job = (string)contact.Element("position");
			Company = (string)contact.Element("company_name");
			if (contact.Element("company_id") != null && contact.Element("company_id").Value.Length > 0)
				CompanyId = (int)contact.Element("company_id");

			foreach (XElement email in contact.Elements("emails").Elements("email"))
			{
				string value = (string)email.Element("value");
				if (!emails.Contains(value))
					emails.Add(value);
			}
			foreach (XElement phone in contact.Elements("phones").Elements("phone"))
				AddPhone((string)phone.Element("value"), ParsePhoneType((string)phone.Element("type")));

			linked_leads_id = new JArray(contact.Elements("leads").Elements("lead").Select(lead => (int)lead)).ToString(Formatting.None);
		}

		/// <summary>
		/// Adds the open tasks of a v4 task list; an empty reply, which amoCRM gives for no tasks,
		/// adds none. Due times are unix seconds, shown in local time.
		/// </summary>
		public void ParseTasks(string json)
		{
			if (json.Length == 0)
				return;
			foreach (JObject jTask in (JArray)JObject.Parse(json)["_embedded"]["tasks"])
			{
				if ((bool?)jTask["is_completed"] == true)
					continue;

				TaskDataAMOCRM newTask = new TaskDataAMOCRM();
				newTask.Id = (int)jTask["id"];
				newTask.Text = (string)jTask["text"];
				newTask.Finish = DateTimeOffset.FromUnixTimeSeconds((long)jTask["complete_till"]).LocalDateTime;
				newTask.Responsible = (int?)jTask["responsible_user_id"] ?? 0;
				newTask.Owner = (int?)jTask["created_by"] ?? 0;
				switch ((int?)jTask["task_type_id"])
				{
					case 1: newTask.Type = "CALL"; break;
					case 2: newTask.Type = "MEETING"; break;
					default: newTask.Type = "TASK"; break;
				}
				Tasks.Add(newTask);
			}
			OnChange("Tasks");
		}

		/// <summary>
		/// Adds the leads as deals, with the names of their responsible users and statuses. API v4
		/// leads carry created_at and updated_at, the private API's date_create and last_modified.
		/// </summary>
		public void ParseDeals(JArray leads, Dictionary<int, string> users, Dictionary<int, string> statuses)
		{
			foreach (JObject lead in leads)
			{
				DealDataAMOCRM newDeal = new DealDataAMOCRM();
				newDeal.Id = (int)lead["id"];
				newDeal.Text = (string)lead["name"] ?? "";
				newDeal.Price = (decimal?)lead["price"] ?? 0;
				newDeal.Responsible = (int?)lead["responsible_user_id"] ?? 0;
				if (users.ContainsKey(newDeal.Responsible))
					newDeal.ResponsibleName = users[newDeal.Responsible];
				newDeal.Owner = (int?)lead["created_by"] ?? 0;
				newDeal.StatusID = newDeal.SortID = (int?)lead["status_id"] ?? 0;
				if (statuses.ContainsKey(newDeal.StatusID))
					newDeal.Status = statuses[newDeal.StatusID];
				newDeal.Created = DateTimeOffset.FromUnixTimeSeconds((long?)(lead["created_at"] ?? lead["date_create"]) ?? 0).LocalDateTime;
				newDeal.Changed = DateTimeOffset.FromUnixTimeSeconds((long?)(lead["updated_at"] ?? lead["last_modified"]) ?? 0).LocalDateTime;
				Deals.Add(newDeal);
			}
			OnChange("Deals");
		}
	}
}
