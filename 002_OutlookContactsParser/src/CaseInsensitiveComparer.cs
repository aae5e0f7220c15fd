/*
 * Orders strings alphabetically, ignoring case, by the current culture's rules, for any API that
 * takes an IComparer<string>.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OutlookContactsParser
{
    public class CaseInsensitiveComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            return string.Compare(x, y, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
