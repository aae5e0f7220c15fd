/*
 * Plain data holder for a CRM task; Group derives a display heading from the due date so tasks can
 * be grouped in lists.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;
using System.Web;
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
	public class TaskDataAMOCRM
	{
		public int Id
		{
			get;
			set;
		}

		public DateTime Finish
		{
			get;
			set;
		}

		public int Owner
		{
			get;
			set;
		}

		public int Responsible
		{
			get;
			set;
		}

		public string Type
		{
			get;
			set;
		}

		public string Text
		{
			get;
			set;
		}

		public bool Closed
		{
			get;
			set;
		}

		// not queried from server
		public string Group
		{
			// Any Finish earlier than the current local time, even earlier the same day, gets the
			// fixed overdue label; other tasks are grouped by Utils.PrettyDate of Finish.
			get
			{
				if (Finish < DateTime.Now)
					return "Просроченные";
				else
					return string.Format(CultureInfo.GetCultureInfo("ru-RU"), "{0}", Utils.PrettyDate(Finish));
			}
			// Assigned values are discarded; Group is always computed from Finish.
			set
			{

			}
		}
	}
}
