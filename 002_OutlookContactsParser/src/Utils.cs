/*
 * Static helpers: labels for dates relative to now, a portal host-name completer, plural unit
 * choice for counts, a Monday-based same-week test and an append-only exception log under local
 * application data. Each method stands alone and keeps no state.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace OutlookContactsParser
{
    public static class Utils
    {
        public static class TimeGroupNames
        {
            public static readonly string Today     = "\u0421\u0435\u0433\u043e\u0434\u043d\u044f";
            public static readonly string Yesterday = "\u0412\u0447\u0435\u0440\u0430";
            public static readonly string Tomorrow  = "\u0417\u0430\u0432\u0442\u0440\u0430";
            public static readonly string Earlier   = "\u0420\u0430\u043d\u0435\u0435";
            public static readonly string Onwards   = "\u0414\u0430\u043b\u0435\u0435";
        }

        /// <summary>
        /// Picks a label by calendar day, against UTC now for a UTC datetime and local now
        /// otherwise. Only dates in the same month and year as now get Today, Tomorrow or
        /// Yesterday: with now on 31 January, 1 February gives Onwards, not Tomorrow.
        /// </summary>
        public static string PrettyDate(DateTime datetime)
        {
            DateTime now = datetime.Kind == DateTimeKind.Utc ?
                            DateTime.UtcNow : DateTime.Now;

            // Any moment from now on takes this branch. A time earlier today takes the branch
            // below and still gives Today, since its day difference is 0.
            if (now <= datetime)
            {
                int mDiff = datetime.Month - now.Month;
                if (mDiff == 0 && datetime.Year == now.Year)
                {
                    int dDiff = datetime.Day - now.Day;
                    switch (dDiff)
                    {
                        case 0:
                            return TimeGroupNames.Today;
                        case 1:
                            return TimeGroupNames.Tomorrow;
                    }
                    
                }
                return TimeGroupNames.Onwards;
            }

            int mDiffn = now.Month - datetime.Month;
            if (mDiffn == 0 && now.Year == datetime.Year)
            {
                int dDiff = now.Day - datetime.Day;
                switch (dDiff)
                {
                    case 0:
                        return TimeGroupNames.Today;
                    case 1:
                        return TimeGroupNames.Yesterday;
                }
            }

            return TimeGroupNames.Earlier;
        }

        /// <summary>
        /// Appends the domain and zone unless the name already contains the domain part: "acme"
        /// becomes "acme.bitrix24.ru", while "acme.bitrix24.com" is returned as is. A null name
        /// throws at Contains.
        /// </summary>
        public static string refinedPortalName(string name)
        {
            string domain = ".bitrix24.";
            string zone = "ru";
            StringBuilder sb = new StringBuilder("");
            sb.Append(name);
            if (!name.Contains(domain))
                sb.Append(domain + zone);
            return sb.ToString();
        }
        
        /// <summary>
        /// units holds three plural forms: index 0 for numbers ending in 1, index 1 for endings 2
        /// to 4, and index 2 otherwise. Numbers ending in 11 to 20 always take index 2. For example,
        /// 21 takes units[0], 23 takes units[1] and 112 takes units[2]. Negative numbers fall
        /// through to index 1.
        /// </summary>
        public static string OrdinalFormat(int number, params string[] units)
        {
            // units needs at least three entries, or the indexing throws.
            if (10 < number % 100 && number % 100 < 21)
                return number + " " + units[2];
            if (number % 10 == 0)
                return number + " " + units[2];
            if (number % 10 == 1)
                return number + " " + units[0];
            if (number % 10 < 5)
                return number + " " + units[1];
            return number + " " + units[2];
        }

        /// <summary>
        /// Counts days back from date1 to date2 in local time, and weekday_number makes Monday 0
        /// and Sunday 6. For date1 on a Wednesday, a date2 on that Monday gives a span of 2 and
        /// true, and the Sunday before gives 3 and false. Any later date2 gives a negative span and
        /// false.
        /// </summary>
        public static bool IsSameWeek(DateTime date1, DateTime date2)
        {
            int weekday_number;
            DateTime localDate1 = date1.ToLocalTime();
            weekday_number =
                localDate1.DayOfWeek == DayOfWeek.Sunday ?
                6 : (int)localDate1.DayOfWeek - 1;
            int span_days = (localDate1.Date - date2.ToLocalTime().Date).Days;
            // True when date2 is on or before date1's day, but no earlier than that week's Monday.
            return 0 <= span_days && span_days <= weekday_number;
        }

        /// <summary>
        /// Appends one line with a UTC timestamp to exceptions.log, creating the folder first if
        /// needed. Any failure is swallowed and reported as false.
        /// </summary>
        public static bool LogException(String s)
        {
            try
            {
                string filePath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    @"Sellavik\MailSputnik\" + "exceptions.log");

                Directory.CreateDirectory(Directory.GetParent(filePath).FullName);

                StreamWriter w = new StreamWriter(filePath, true);
                var now = DateTime.UtcNow;
                w.WriteLine("{0}: {1}", now.ToString(), s);
                w.Close();
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
