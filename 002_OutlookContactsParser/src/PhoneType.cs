/*
 * Defines six phone number categories, with Other after the five named kinds.
 */
namespace OutlookContactsParser
{
    public enum PhoneType
    { 
        Work,
        Mobile,
        Home,
        Fax,
        Pager,
        Other
    }
}
