using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;

namespace OutlookContactsParser
{
    public delegate void ContactCallback(ContactDataAMOCRM[] contact);
    public delegate void JArrayCallback(JArray contancts);
    public delegate void VoidCallback();
    public delegate void AddEventHandler(object sender, AddEventArgs args);
    public delegate void DetailedContactCallback(ContactDataAMOCRMEx contact);
    public delegate void TextCallback(string text);
    public delegate void DoubleTextAndDictionaryCallback(JArray leads, Dictionary<int, string> users, Dictionary<int, string> statuses);
    /// <summary>
    /// States of the contact side panel; implicit values follow declaration order.
    /// </summary>
    public enum AccordeonState { Empty, List, Loading, CantConnect, Saving, Spam, LicenseKeyError}
}
