/*
 * Helpers that turn CRM server responses into filtered lists or contact objects. XML responses are
 * handled with LINQ to XML and XPath, and JSON responses with Json.NET. The email filters keep
 * contacts whose address matches without regard to case. The union overloads merge two results
 * keyed by contact id, so separate searches combine without repeats. The JSON description methods
 * build ContactDataAMOCRM objects, fetch the first linked company through the passed client, and
 * hand the objects to a callback. ContactDataAMOCRMBase keeps a list of addresses and exposes the
 * first as Email.
 */
using System;
using System.Windows;
using System.Xml.XPath;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;
using OutlookContactsParser.Properties;
using Application = Microsoft.Office.Interop.Outlook.Application;
using ContactItem = Microsoft.Office.Interop.Outlook.ContactItem;

namespace OutlookContactsParser
{
    internal static class XMLContactParser
    {
        public static string GetContacts(string serverResponse)
        {
            var doc = XElement.Parse(serverResponse);
            // If the root has no contacts child, Element returns null and the ToString call below
            // throws.
            var contacts = doc.Element("contacts");

            return contacts.ToString();
        }


        public static string GetContactsWithEmail(string serverResponse, string email)
        {
            var doc = XElement.Parse(serverResponse);
            var contacts = doc.Element("contacts");

            XElement result = new XElement("contacts");

            foreach (var contact in contacts.Elements("contact"))
            {
                // Compares every email value of the contact. A contact that lists the matching
                // address twice is added twice.
                var emails = contact.XPathSelectElements("emails/email/value");
                foreach (var m in emails)
                {
                    if (m.Value.ToLower() == email.ToLower())
                    {
                        // Adding an element that already has a parent puts a copy into result, so
                        // the parsed document is left intact.
                        result.Add(contact);
                    }
                }
            }

            return result.ToString();
        }


        /// <summary>
        /// The first list wins for each id. For example, s1 holding ids 1,2 and s2 holding ids 2,3
        /// gives 1,2,3, with id 2 taken from s1. Null or empty strings are skipped, and so are
        /// contacts with an empty id.
        /// </summary>
        public static string UnionContactsList(string s1, string s2)
        {
            XElement result = new XElement("contacts");

            HashSet<string> idset = new HashSet<string>();

            if (s1 != null && s1 != "")
            {
                var xdoc1 = XElement.Parse(s1);
                foreach (var contact in xdoc1.Elements("contact"))
                {
                    // A contact without an id element makes Element return null, and reading Value
                    // then throws.
                    var id = contact.Element("id").Value;
                    if (id != "" && !idset.Contains(id))
                    {
                        idset.Add(id);
                        result.Add(contact);
                    }
                }
            }

            if (s2 != null && s2 != "")
            {
                var xdoc2 = XElement.Parse(s2);
                foreach (var contact in xdoc2.Elements("contact"))
                {
                    var id = contact.Element("id").Value;
                    if (id != "" && !idset.Contains(id))
                    {
                        idset.Add(id);
                        result.Add(contact);
                    }
                }
            }

            return result.ToString();
        }


        public static JArray GetContactsWithEmailtoJArray(string serverResponse, string email)
        {
            var result = new JArray();

            JObject json;

            try
            {
                // Any parse failure, including an empty string, returns the empty array instead of
                // throwing.
                json = JObject.Parse(serverResponse);
            }
            catch
            { 
                return result;
            }


            // Assumes the _embedded.contacts path exists once the JSON parses.
            var contacts = (JArray)json["_embedded"]["contacts"];

            foreach (var contact in contacts)
            {
                if (contact["custom_fields_values"] != null)
                {
                    var customfields = contact["custom_fields_values"].Children();
                    foreach (var cf in customfields)
                        if (cf["field_code"] != null && cf["field_code"].ToString() == "EMAIL")
                        {
                            var found = false;
                            // found stops both the value loop and the field loop, so a contact is
                            // added at most once even when several EMAIL fields match.
                            foreach (var mail in (JArray)cf["values"])
                                if (mail["value"] != null && mail["value"].ToString().ToLower() == email.ToLower())
                                {
                                    result.Add(contact);
                                    found = true;
                                    break;
                                }
                            if (found)
                                break;
                        }
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the same first-wins rule as the XML overload, comparing ids as strings. Contacts
        /// with no id property are dropped.
        /// </summary>
        public static JArray UnionContactsList(JArray s1, JArray s2)
        {
            var result = new JArray();
            HashSet<string> idset = new HashSet<string>();

            if (s1 != null)
            {
                foreach (var contact in s1)
                {
                    if (contact["id"] != null)
                    {
                        var id = contact["id"].ToString();
                        if (id != "" && !idset.Contains(id))
                        {
                            idset.Add(id);
                            result.Add(contact);
                        }
                    }
                }
            }

            if (s2 != null)
            {
                foreach (var contact in s2)
                {
                    if (contact["id"] != null)
                    {
                        var id = contact["id"].ToString();
                        if (id != "" && !idset.Contains(id))
                        {
                            idset.Add(id);
                            result.Add(contact);
                        }
                    }
                }
            }

            return result;
        }


        public static string GetContactFromRoot(string serverResponse)
        {
            var doc = XElement.Parse(serverResponse);
            // Returns the first contact child of the root.
            var contacts = doc.Element("contact");

            return contacts.ToString();
        }


        public static ContactDataAMOCRM GetContactFromRootJson(string serverResponse, Dictionary<int, string> phones_enums, AmoCRM AmoCRM)
        {
            var json = JObject.Parse(serverResponse);
            ContactDataAMOCRM contact = new ContactDataAMOCRM();
            
            // The base address is built from the saved account name, so Settings.Default must
            // already hold it.
            var URI = new Uri("https://" + Settings.Default.CRMAccount + ".amocrm.ru");

            JObject firstCompanyInfo = new JObject { };
            
            // First is null for an empty companies array, so only the first linked company is
            // fetched, and Parse receives an empty object when there is none.
            if (json["_embedded"]["companies"].First != null)
            {
                firstCompanyInfo = AmoCRM.GetCompanyInfo(json["_embedded"]["companies"][0]["id"].ToString(), URI);
            }            

            contact.Parse(json, phones_enums, firstCompanyInfo);

            return contact;
        }


        public static int GetContactsCount(string contacts)
        {
            var doc = XElement.Parse(contacts);

            int count = 0;
            // Counts only the direct contact children of the root.
            foreach (XElement contact in doc.Elements("contact"))
                count++;
            return count;
        }


        public static void GetContactsDescription(string contacts, Dictionary<int, string> phone_enums, ContactCallback callback, AmoCRM AmoCRM)
        {
            var json = JArray.Parse(contacts);
                // ToArray runs every Parse and company request before the callback, which is
                // called once with the whole array.
                callback(json.Select(contact =>
                {
                    var contactData = new ContactDataAMOCRM();

                    var URI = new Uri("https://" + Settings.Default.CRMAccount + ".amocrm.ru");

                    JObject firstCompanyInfo = new JObject { };

                    if (contact["_embedded"]["companies"].First != null)
                    {
                        var company = (JObject)contact["_embedded"]["companies"][0];

                        // One company request is made per contact that has companies, one after
                        // another inside the Select.
                        firstCompanyInfo = AmoCRM.GetCompanyInfo(company["id"].ToString(), URI);
                    }

                    contactData.Parse((JObject)contact, phone_enums, firstCompanyInfo);

                    return contactData;

                }).ToArray());
        }


        public static void GetDetailedDescription(string contactXml, DetailedContactCallback callback)
        {

            // Unlike the other contact builders, this one reads XML and fills the extended contact
            // type.
            var contact = new ContactDataAMOCRMEx();
            var doc = XElement.Parse(contactXml);
            contact.Parse(doc);

            callback(contact);
        }


        internal static string GetDealsWithEmail(string serverResponse, string email, string id)
        {
            var doc = XElement.Parse(serverResponse);
            var deals = doc.Element("deals");

            XElement result = new XElement("deals");

            // Despite the method name, deals are matched by contact id without regard to case. A
            // deal is added once for each matching contact entry.
            foreach (var deal in deals.Elements("deal"))
            {
                var relatedContacts = deal.XPathSelectElements("contacts/contact");
                foreach (var c in relatedContacts)
                {
                    if (c.Value.ToLower() == id.ToLower())
                    {
                        result.Add(deal);
                    }
                }
            }

            return result.ToString();
        }

        internal static string GetUsers(string serverResponse)
        {
            var doc = XElement.Parse(serverResponse);
            var users = doc.Element("users");

            return users.ToString();
        }
    }

    public class ContactDataAMOCRMBase : DependencyObject
    {
        /// <summary>
        /// The getter returns an empty string when the list is empty. For example, setting "a" on
        /// an empty list appends it, and setting "b" afterwards replaces it, so the list stays
        /// ["b"].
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


        /// <summary>
        /// A public field, so callers can add more addresses beyond the first one that Email
        /// exposes.
        /// </summary>
        public List<string> emails = new List<string>();

    }
}
