/*
 * Declares the delegate signatures used to pass contact arrays, single detailed contacts, JSON
 * arrays, plain text and lead data between components, plus an enum of display states.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;

namespace OutlookContactsParser
{
    public delegate void ContactCallback(ContactDataAMOCRM[] contacts);
    public delegate void JArrayCallback(JArray contacts);
    public delegate void VoidCallback();
    public delegate void AddEventHandler(object sender, AddEventArgs args);
    public delegate void DetailedContactCallback(ContactDataAMOCRMEx contact);
    public delegate void TextCallback(string text);
    /// <summary>
    /// Besides the contacts, this hands back the searched addresses and an int key, so a handler
    /// can relate the results to its request.
    /// </summary>
    public delegate void DetailedContactsCallbackWithKey(ContactDataAMOCRMEx[] contacts, List<string> searchMails, int cache_request_key);
    public delegate void DoubleTextAndDictionaryCallback(JArray leads, Dictionary<int, string> users, Dictionary<int, string> statuses);
    public enum AccordeonState { Empty, List, Loading, CantConnect, Saving, Spam, LicenseKeyError}
}
