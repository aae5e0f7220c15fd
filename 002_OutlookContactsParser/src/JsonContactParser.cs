/*
 * Turns a JSON array of CRM contact objects into ContactDataAMOCRM models and passes them to the
 * caller through a callback instead of returning them.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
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
	internal static class JsonContactParser
	{
		public static void GetContactsDescription(JArray contacts, ContactCallback callback)
		{
			List<ContactDataAMOCRM> rv = new List<ContactDataAMOCRM>();

			// Each element must be a JObject; any other token kind makes the cast throw.
			foreach (JObject contact in contacts)
			{
				rv.Add(new ContactDataAMOCRM(contact));
			}

			// The callback runs once, synchronously, even when the array is empty.
			callback(rv.ToArray());
		}
	}
}
