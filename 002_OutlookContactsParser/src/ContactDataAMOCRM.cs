/*
 * Contact model filled from a CRM JSON contact object. Parse copies the name, emails, phones,
 * post, company and IDs into the model, skipping any field that Bitrix24.IsNullOrEmpty rejects.
 * The JObject constructor creates the phone list and then calls Parse, while the copy constructor
 * duplicates an existing model. PropertyChanged is exposed through an explicit accessor pair over
 * a private event field, and OnChange raises it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;
using MSOUtil = Microsoft.Office.Core;

namespace OutlookContactsParser
{		
	public partial class ContactDataAMOCRM : ContactDataAMOCRMBase, INotifyPropertyChanged
	{
		/// <summary>
		/// Stays -1 when the JSON has no ID.
		/// </summary>
		public int id = -1;
		public string linked_leads_id;

        event PropertyChangedEventHandler PropertyChangedEvent;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { PropertyChangedEvent += value; }
            remove { PropertyChangedEvent -= value; }
        }

        protected void OnChange(string property_name)
        {
            if (PropertyChangedEvent != null)
                PropertyChangedEvent(this,
                    new PropertyChangedEventArgs(property_name));
        }

        public string Name
		{
            get; protected set;
		}

        public string Job { get; protected set; }

        public string Company { get; protected set; }

        public int CompanyId
        {
            get; protected set;
        }

        public List<PhoneInfo> Phones { get; protected set; }


        /// <summary>
        /// Phones and emails get new lists, so adding to or removing from the copy's lists leaves
        /// the original's lists untouched.
        /// </summary>
        public ContactDataAMOCRM (ContactDataAMOCRM other)
        {
            id = other.id;
            Name = other.Name;
            Company = other.Company;
            CompanyId = other.CompanyId;
            Phones = new List<PhoneInfo>(other.Phones);
            emails = new List<string>(other.emails);
            linked_leads_id = other.linked_leads_id;
            Job = other.Job;

        }

		public ContactDataAMOCRM()
		{
            Phones = new List<PhoneInfo>();
        }

		/// <summary>
		/// Phones must exist before Parse adds to it.
		/// </summary>
		public ContactDataAMOCRM(JObject contact)
		{
            Phones = new List<PhoneInfo>();
            Job = Company = null;
            Parse(contact);
        }

		/// <summary>
		/// A missing or empty field leaves the current value as it is, so calling Parse again with
		/// a second object adds its emails and phones to those already held.
		/// </summary>
		public void Parse(JObject contact)
		{
			if (!Bitrix24.IsNullOrEmpty(contact["NAME"]))
			{
				this.Name = (string)contact["NAME"];

			}
			if (!Bitrix24.IsNullOrEmpty(contact["LAST_NAME"]))
			{
                // LAST_NAME is appended after a space, so NAME "A" and LAST_NAME "B" give "A B";
                // without NAME the name is "B" alone.
                this.Name = (this.Name + " " + (string)contact["LAST_NAME"]).Trim();

            }

            if (!Bitrix24.IsNullOrEmpty(contact["EMAIL"]))
			{
				// EMAIL is an array of objects that carry VALUE; an address already in the list by
				// exact string match is skipped.
				foreach (JObject emailInfo in (JArray)contact["EMAIL"])
				{
					if (!Bitrix24.IsNullOrEmpty(emailInfo["VALUE"]))
					{
						String email = (string)emailInfo["VALUE"];
						if (!this.emails.Contains(email))
							this.emails.Add(email);
					}
				}
			}
			if (!Bitrix24.IsNullOrEmpty(contact["PHONE"]))
			{
				foreach (JObject phoneInfo in (JArray)contact["PHONE"])
				{
					if (!Bitrix24.IsNullOrEmpty(phoneInfo["VALUE"]))
					{
						PhoneInfo p = new PhoneInfo();
						p.Phone = (string)phoneInfo["VALUE"];
						// A missing or unrecognised VALUE_TYPE maps to PhoneType.Other.
						switch ((string)phoneInfo["VALUE_TYPE"])
						{
							case "WORK": p.Type = PhoneType.Work; break;
							case "HOME": p.Type = PhoneType.Home; break;
							case "MOBILE": p.Type = PhoneType.Mobile; break;
							case "FAX": p.Type = PhoneType.Fax; break;
							case "PAGER": p.Type = PhoneType.Pager; break;
							default: p.Type = PhoneType.Other; break;
						}
						// This duplicate check relies on PhoneInfo equality.
						if (!this.Phones.Contains(p))
							this.Phones.Add(p);
					}
				}
			}
			if (!Bitrix24.IsNullOrEmpty(contact["POST"]))
			{
				this.Job = (string)contact["POST"];
			}
			if (!Bitrix24.IsNullOrEmpty(contact["COMPANY"]))
			{
				this.Company = (string)contact["COMPANY"];
			}
			if (!Bitrix24.IsNullOrEmpty(contact["COMPANY_ID"]))
			{
				// Non-numeric text makes Convert.ToInt32 throw FormatException, which ends Parse
				// before ID is read.
				this.CompanyId = Convert.ToInt32((string)contact["COMPANY_ID"]);
			}
			if (!Bitrix24.IsNullOrEmpty(contact["ID"]))
			{
				this.id = Convert.ToInt32((string)contact["ID"]);
			}
		}
	}
}
