using System;
using System.Diagnostics;
using System.Net;
using System.Threading;
using Newtonsoft.Json.Linq;
using OutlookContactsParser;
using OutlookStandIn;
using Xunit;

namespace AmoCRM.Tests
{
    /// <summary>
    /// The one add-in of the test process (Globals.ThisAddIn is set once), started on an empty
    /// mailbox against the CRM stand-in, past its licence check and signed in to the account demo.
    /// </summary>
    public sealed class AddInFixture : IDisposable
    {
        const string Mailbox = @"{ ""store"": ""Mailbox"", ""folders"": [ { ""name"": ""Inbox"", ""default"": ""olFolderInbox"", ""items"": [] } ] }";

        public ThisAddIn AddIn { get; private set; }

        public AddInFixture()
        {
            AddIn = (ThisAddIn)AddInHost.Start(typeof(ThisAddIn), OutlookApplication.FromJson(Mailbox));
            Stopwatch waited = Stopwatch.StartNew();
            while (AddIn.GetLicense() == ThisAddIn.LicenseState.None && waited.Elapsed < TimeSpan.FromSeconds(20))
                Thread.Sleep(100);
            if (AddIn.GetLicense() == ThisAddIn.LicenseState.None)
                throw new InvalidOperationException("The licence check at start did not finish");
            AddIn.SetLicense(ThisAddIn.LicenseState.Active);

            if (AddIn.amocrm_client.OAuth("demo", NewCode()).State != OutlookContactsParser.AmoCRM.AuthenticationResult.ResultState.Valid)
                throw new InvalidOperationException("The add-in could not sign in to the CRM stand-in");
        }

        /// <summary>
        /// A fresh single-use OAuth code, as the user's consent in the browser gives it.
        /// </summary>
        public static string NewCode()
        {
            using (WebClient client = new WebClient())
                return (string)JObject.Parse(client.DownloadString("https://demo.amocrm.ru/oauth?client_id=YOUR_CLIENT_ID"))["code"];
        }

        public void Dispose()
        {
            AddInHost.Stop(AddIn);
        }
    }

    [CollectionDefinition("AddIn")]
    public class AddInCollection : ICollectionFixture<AddInFixture>
    {
    }
}
