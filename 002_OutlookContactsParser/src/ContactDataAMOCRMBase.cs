/*
 * Holds the email list shared by the CRM contact models, with Email acting as a view of its first
 * entry.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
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
	public class ContactDataAMOCRMBase : DependencyObject
	{
		// accessible in derived types
		public List<string> emails = new List<string>();

		/// <summary>
		/// Reading gives the first address or an empty string; writing replaces the first address
		/// or, when the list is empty, adds it.
		/// </summary>
		public string Email
		{
			get
			{
				if (emails.Count > 0)
					return emails[0];
				else
					return "";
			}
			set
			{
				if (emails.Count > 0)
					emails[0] = value;
				else
					emails.Add(value);
			}
		}
	}
}
