// The example host: it does Outlook's part for one edition of the add-in. It loads the edition's
// assembly, builds the in-memory Outlook from a mailbox file, constructs ThisAddIn and raises its
// Startup with no window open, waits for the licence and update checks, prints what the add-in
// reports, and shuts it down.
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace OutlookHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: OutlookHost.exe <edition>/OutlookContactsParser.dll <mailbox.json>");
                return 2;
            }
            Assembly edition = Assembly.LoadFrom(args[0]);
            Type addInType = edition.GetType("OutlookContactsParser.ThisAddIn", true);
            Type host = edition.GetType("OutlookStandIn.AddInHost", true);
            object outlook = edition.GetType("OutlookStandIn.OutlookApplication", true).GetMethod("Load").Invoke(null, new object[] { args[1] });

            object addIn = host.GetMethod("Start").Invoke(null, new object[] { addInType, outlook });
            Console.WriteLine("Started " + addInType.FullName + " from " + args[0]);

            // The licence is checked on a thread of its own and the update on the checker's: both
            // report back into the add-in's states.
            Stopwatch waited = Stopwatch.StartNew();
            while (waited.Elapsed < TimeSpan.FromSeconds(20)
                && (Call(addIn, "GetLicense").ToString() == "None" || Get(addIn, "UpdateState").ToString() != "NotUpdated"))
            {
                Thread.Sleep(100);
            }
            object updateChecker = addIn.GetType().GetField("update_checker").GetValue(addIn);
            Console.WriteLine("Licence: " + Call(addIn, "GetLicense"));
            Console.WriteLine("Connection: " + Get(addIn, "ConnectionState"));
            Console.WriteLine("Update: " + Get(addIn, "UpdateState") + ", version " + Get(updateChecker, "VersionAvailable") + " at " + Get(updateChecker, "UpdateLink"));

            host.GetMethod("Stop").Invoke(null, new object[] { addIn });
            Console.WriteLine("Shut down");
            return 0;
        }

        static object Call(object target, string method)
        {
            return target.GetType().GetMethod(method).Invoke(target, null);
        }

        static object Get(object target, string property)
        {
            return target.GetType().GetProperty(property).GetValue(target);
        }
    }
}
