using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Newtonsoft.Json.Linq;
using OutlookContactsParser;
using OutlookStandIn;
using Xunit;

namespace Bitrix24.Tests
{
    /// <summary>
    /// One add-in for the tests that need it, started by the example host's stand-in of Outlook
    /// over the sample mailbox and signed in to the CRM stand-in. Its licence check is refused;
    /// only then do the tests set the licence active.
    /// </summary>
    public class AddInFixture : IDisposable
    {
        public OutlookApplication Outlook { get; private set; }
        public ThisAddIn AddIn { get; private set; }

        public AddInFixture()
        {
            Outlook = OutlookApplication.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mailbox.json"));
            AddIn = (ThisAddIn)AddInHost.Start(typeof(ThisAddIn), Outlook);
            Assert.True(WaitFor(() => AddIn.GetLicense() != ThisAddIn.LicenseState.None));
            AddIn.SetLicense(ThisAddIn.LicenseState.Active);
            AddIn.bitrix24_client.Authenticator.requestAccessToken("demo", NewCode());
        }

        /// <summary>
        /// A fresh code from the stand-in's authorization page, as the user's browser would get.
        /// </summary>
        public static string NewCode()
        {
            using (var client = new WebClient())
                return (string)JObject.Parse(client.DownloadString("https://demo.bitrix24.ru/oauth/authorize/?response_type=code&client_id=YOUR_CLIENT_ID"))["code"];
        }

        public static bool WaitFor(Func<bool> condition, int seconds = 20)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(seconds))
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        public void Dispose()
        {
            AddInHost.Stop(AddIn);
        }
    }

    [CollectionDefinition("add-in")]
    public class AddInCollection : ICollectionFixture<AddInFixture>
    {
    }
}
