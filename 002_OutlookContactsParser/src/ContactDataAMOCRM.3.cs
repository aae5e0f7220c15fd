using System.Collections.Generic;

namespace OutlookContactsParser
{
    /// <summary>
    /// Phone number kinds; members carry implicit values 0 to 5, so reordering changes any stored
    /// or serialized numeric value.
    /// </summary>
    public enum PhoneType
    { 
        Work,
        Mobile,
        Home,
        Fax,
        Pager,
        Other
    }
    /// <summary>
    /// The key is passed back so a receiver can match results to the cache request that produced
    /// them.
    /// </summary>
    public delegate void DetailedContactsCallbackWithKey(ContactDataAMOCRMEx[] contacts, List<string> searchMails, int cache_request_key);
}
