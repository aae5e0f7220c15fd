using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using OutlookContactsParser;
using Xunit;
using AddInSettings = OutlookContactsParser.Properties.Settings;
using ResultState = OutlookContactsParser.AmoCRM.AuthenticationResult.ResultState;

namespace AmoCRM.Tests
{
    [Collection("AddIn")]
    public class AmoCRMTests
    {
        /// <summary>
        /// Upper bound on each wait for a CRM answer; a timed-out WaitOne returns false, so the
        /// Assert.True around it fails the test instead of hanging it.
        /// </summary>
        static readonly TimeSpan CrmTimeout = TimeSpan.FromSeconds(20);

        readonly ThisAddIn addIn;
        readonly OutlookContactsParser.AmoCRM client;

        /// <summary>
        /// This test gets the add-in the fixture started, licensed and signed in, and that add-in's
        /// own client.
        /// </summary>
        public AmoCRMTests(AddInFixture fixture)
        {
            addIn = fixture.AddIn;
            client = addIn.amocrm_client;
        }

        [Fact]
        public void OAuthCodeSignsInAndLoadsTheAccountWhileAWrongCodeKeepsTheSignIn()
        {
            // Clearing the phone types and the saved account first means the assertions below can
            // only pass if this sign-in loads them again.
            client.phones_types.Clear();
            AddInSettings.Default.CRMAccount = "";

            OutlookContactsParser.AmoCRM.AuthenticationResult result = client.OAuth("demo", AddInFixture.NewCode());

            Assert.Equal(ResultState.Valid, result.State);
            Assert.Equal("demo", AddInSettings.Default.CRMAccount);
            Assert.Equal("MOB", client.phones_types[303]);
            // The sign-in stores the access token in the UserName setting.
            Assert.Equal(client.AccessToken, AddInSettings.Default.UserName);
            string token = client.AccessToken;

            // A rejected code must not undo the earlier sign-in: the result is InValid with its
            // error text, and the token kept above is still the client's.
            OutlookContactsParser.AmoCRM.AuthenticationResult wrong = client.OAuth("demo", "wrong-code");

            Assert.Equal(ResultState.InValid, wrong.State);
            Assert.Equal("Неправильно задан аккаунт", wrong.Error);
            Assert.Equal(token, client.AccessToken);
        }

        [Fact]
        public void PrimaryRequestFindsTheKnownAddressOnlyAndTheWorkerLoadsItsDealsAndTasks()
        {
            List<string> emails = new List<string> { "ivan.petrov@romashka.example", "nobody." + Guid.NewGuid().ToString("N") + "@romashka.example" };
            ContactDataAMOCRMEx[] found = null;
            List<string> searched = null;
            int key = 0;
            ManualResetEvent answered = new ManualResetEvent(false);

            addIn.clients_cache.MakePrimaryRequest(emails, (contacts, searchMails, cacheKey) =>
            {
                found = contacts;
                searched = searchMails;
                key = cacheKey;
                answered.Set();
            }, 7, false);

            Assert.True(answered.WaitOne(CrmTimeout));
            // Only the known address yields a contact; the Guid address adds nothing to the array.
            ContactDataAMOCRMEx ivan = Assert.Single(found);
            Assert.Equal(1000, ivan.id);
            Assert.Equal("ООО \"Ромашка\"", ivan.Company);
            // Assert.Same: the callback is handed the very list that was passed in, not a copy,
            // together with the key 7 passed in.
            Assert.Same(emails, searched);
            Assert.Equal(7, key);

            ManualResetEvent loaded = new ManualResetEvent(false);
            // Deals and tasks arrive later and are announced through PropertyChanged; the handler
            // is hooked before the count is checked, so a load that finishes between the two is
            // not missed, and the check after it catches a load already done.
            ivan.PropertyChanged += (sender, e) => { if (ivan.Tasks.Count == 2) loaded.Set(); };
            if (ivan.Tasks.Count == 2)
                loaded.Set();
            Assert.True(loaded.WaitOne(CrmTimeout));
            Assert.Equal(new[] { 2000, 2001 }, ivan.Deals.Select(d => d.Id).ToArray());
            Assert.Equal(new[] { 4000, 4001 }, ivan.Tasks.Select(t => t.Id).ToArray());

            // Addresses looked up a moment ago are answered at once from the cache, with the same objects.
            ContactDataAMOCRMEx[] cached = null;
            // There is no wait here: the assertion reads cached on the next line, so the callback
            // must already have run before MakePrimaryRequest returns.
            addIn.clients_cache.MakePrimaryRequest(emails, (contacts, searchMails, cacheKey) => cached = contacts, 8, false);
            Assert.Same(ivan, Assert.Single(cached));
        }

        [Fact]
        public void DetailedContactComesWithItsTasksAndItsLeadsGiveDealsWithStatusNames()
        {
            ContactDataAMOCRMEx contact = null;
            ManualResetEvent detailed = new ManualResetEvent(false);

            // The callback's parameter type picks the overload: this one delivers a parsed
            // contact, while the string overload used in later tests delivers the raw reply.
            client.GetDetailedClientByID(1000, (ContactDataAMOCRMEx c) => { contact = c; detailed.Set(); });

            Assert.True(detailed.WaitOne(CrmTimeout));
            Assert.Equal("Иван Петров", contact.Name);
            Assert.Equal("Директор", contact.Job);
            Assert.Equal(500, contact.CompanyId);
            Assert.Equal("ООО \"Ромашка\"", contact.Company);
            Assert.Equal(PhoneType.Work, contact.Phones.Single().Type);
            Assert.Equal(new[] { "Позвонить по КП" }, contact.Tasks.Select(t => t.Text).ToArray());

            ManualResetEvent dealt = new ManualResetEvent(false);
            // The contact's linked_leads_id text drives the lead lookup; the callback passes
            // leads, users and statuses on to ParseDeals, which turns status ids into names.
            client.GetDealsStringByLeadsId(contact.linked_leads_id, (leads, users, statuses) =>
            {
                contact.ParseDeals(leads, users, statuses);
                dealt.Set();
            });

            Assert.True(dealt.WaitOne(CrmTimeout));
            Assert.Equal(new[] { "Поставка оборудования", "Сервисное обслуживание" }, contact.Deals.Select(d => d.Text).ToArray());
            Assert.Equal(new[] { "Переговоры", "Первичный контакт" }, contact.Deals.Select(d => d.Status).ToArray());
            // Price is a decimal, so the literal needs the m suffix to compare equal.
            Assert.Equal(150000m, contact.Deals[0].Price);
        }

        [Fact]
        public void ContactWithoutDealsGetsNoDealTasks()
        {
            // A fresh contact has no linked leads, so there are no deals to fetch tasks for.
            ContactDataAMOCRMEx contact = new ContactDataAMOCRMEx();
            ManualResetEvent after = new ManualResetEvent(false);

            // This call takes no callback, so the test cannot wait on it directly.
            client.GetTasksAssociatedToDeals(contact);
            // The queue runs in order: once a later call is answered, the tasks call has run.
            client.GetDealsStringByEmail("ivan.petrov@romashka.example", "1000", (l, u, s) => after.Set());

            Assert.True(after.WaitOne(CrmTimeout));
            Assert.Empty(contact.Tasks);
        }

        /// <summary>
        /// A client that holds no valid access token, as after it expired, gets a new one with the
        /// saved refresh token and repeats the call.
        /// </summary>
        [Fact]
        public void CallRefusedForItsTokenRefreshesItAndIsRepeated()
        {
            OutlookContactsParser.AmoCRM fresh = new OutlookContactsParser.AmoCRM(addIn);
            // Finish runs in finally, so this second client is finished even when an assertion
            // fails.
            try
            {
                string text = null;
                ManualResetEvent answered = new ManualResetEvent(false);

                fresh.GetDetailedClientByID(1000, (string t) => { text = t; answered.Set(); });

                Assert.True(answered.WaitOne(CrmTimeout));
                Assert.Contains("Иван Петров", text);
                // The refresh saves the new refresh token in the Password setting.
                Assert.Equal(fresh.RefreshToken, AddInSettings.Default.Password);
            }
            finally
            {
                fresh.Finish();
            }
        }

        [Fact]
        public void AddedContactIsFoundWithItsNewCompanyWhichTheNextContactReuses()
        {
            string tag = Guid.NewGuid().ToString("N");
            string company = "ООО \"Тест " + tag + "\"";

            // Both contacts name a company made unique by a Guid, so the first AddUser must create
            // it and the second must find it; equal CompanyIds below show the reuse.
            ContactDataAMOCRMEx first = AddAndFind("Пётр Сидоров", "p." + tag + "@test.example", "Инженер", company, "+7 (495) 000-00-01");
            ContactDataAMOCRMEx second = AddAndFind("Анна Сидорова", "a." + tag + "@test.example", "", company, "");

            Assert.Equal("Пётр Сидоров", first.Name);
            Assert.Equal("Инженер", first.Job);
            Assert.Equal("+7 (495) 000-00-01", first.Phones.Single().Phone);
            Assert.Equal(company, first.Company);
            Assert.NotEqual(0, first.CompanyId);
            Assert.Equal("Анна Сидорова", second.Name);
            Assert.Equal(first.CompanyId, second.CompanyId);
        }

        [Fact]
        public void DealsByEmailAreTheLeadsOfThatAddressAndNoneForAnUnknownOne()
        {
            JArray leads = null;
            Dictionary<int, string> users = null, statuses = null;
            // An AutoResetEvent resets itself on each successful WaitOne, so the same event can
            // serve the second request below.
            AutoResetEvent answered = new AutoResetEvent(false);

            client.GetDealsStringByEmail("ivan.petrov@romashka.example", "1000", (l, u, s) => { leads = l; users = u; statuses = s; answered.Set(); });

            Assert.True(answered.WaitOne(CrmTimeout));
            ContactDataAMOCRMEx contact = new ContactDataAMOCRMEx();
            contact.ParseDeals(leads, users, statuses);
            Assert.Equal(new[] { 2000, 2001 }, contact.Deals.Select(d => d.Id).ToArray());
            Assert.Equal("Переговоры", contact.Deals[0].Status);
            // Created is the lead's Unix time in seconds converted to local time.
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1710511500).LocalDateTime, contact.Deals[0].Created);

            // An unknown address, with contact id 0, still gets an answer: an empty leads array
            // rather than no callback.
            client.GetDealsStringByEmail("nobody." + Guid.NewGuid().ToString("N") + "@romashka.example", "0", (l, u, s) => { leads = l; answered.Set(); });

            Assert.True(answered.WaitOne(CrmTimeout));
            Assert.Empty(leads);
        }

        [Fact]
        public void PrivateApiDetailIsTheContactElementOfTheReply()
        {
            string text = null;
            ManualResetEvent answered = new ManualResetEvent(false);

            // The string overload returns the private API's raw reply, which
            // GetDetailedDescription then parses.
            client.GetDetailedClientByID(1000, (string t) => { text = t; answered.Set(); });

            Assert.True(answered.WaitOne(CrmTimeout));
            ContactDataAMOCRMEx contact = null;
            XMLContactParser.GetDetailedDescription(text, c => contact = c);
            Assert.Equal(1000, contact.id);
            Assert.Equal("Иван Петров", contact.Name);
            Assert.Equal("Директор", contact.Job);
            Assert.Equal(500, contact.CompanyId);
            Assert.Equal("ivan.petrov@romashka.example", contact.Email);
            // Lead ids are kept as the text [2000,2001], the form GetDealsStringByLeadsId takes.
            Assert.Equal("[2000,2001]", contact.linked_leads_id);
        }

        [Fact]
        public void LookupQueuedWithoutALicenceIsDroppedUnanswered()
        {
            ManualResetEvent dropped = new ManualResetEvent(false);
            ManualResetEvent answered = new ManualResetEvent(false);

            // The licence is restored in finally, so a failed assertion cannot leave later tests
            // of the shared add-in unlicensed.
            addIn.SetLicense(ThisAddIn.LicenseState.Failure);
            try
            {
                client.GetDetailedClientByID(1000, (string text) => dropped.Set());
                // Three seconds without an answer counts as the drop, so WaitOne returning false
                // is the expected outcome.
                Assert.False(dropped.WaitOne(TimeSpan.FromSeconds(3)));
            }
            finally
            {
                addIn.SetLicense(ThisAddIn.LicenseState.Active);
            }

            // The queue runs in order: once a later lookup is answered, the first one was not kept back.
            client.GetDetailedClientByID(1000, (string text) => answered.Set());
            Assert.True(answered.WaitOne(CrmTimeout));
            // WaitOne(0) only polls: the first callback must still not have run after the later
            // one was answered, so it was discarded rather than answered once the licence came
            // back.
            Assert.False(dropped.WaitOne(0));
        }

        /// <summary>
        /// Adds a contact, waits for AddUser's callback, then looks the address up through the
        /// cache and returns the one contact found; it fails the test if either step times out or
        /// the lookup finds not exactly one.
        /// </summary>
        ContactDataAMOCRMEx AddAndFind(string name, string email, string position, string company, string phone)
        {
            ManualResetEvent added = new ManualResetEvent(false);
            client.AddUser(name, email, position, company, phone, () => added.Set());
            Assert.True(added.WaitOne(CrmTimeout));

            ContactDataAMOCRMEx[] found = null;
            ManualResetEvent answered = new ManualResetEvent(false);
            addIn.clients_cache.MakePrimaryRequest(new List<string> { email }, (contacts, searchMails, key) => { found = contacts; answered.Set(); }, 0, true);
            Assert.True(answered.WaitOne(CrmTimeout));
            return Assert.Single(found);
        }
    }
}
