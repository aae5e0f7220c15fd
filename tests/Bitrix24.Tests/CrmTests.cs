using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using OutlookContactsParser;
using Xunit;

namespace Bitrix24.Tests
{
    [Collection("add-in")]
    public class CrmTests
    {
        const string Ivan = "ivan.petrov@romashka.example";
        readonly ThisAddIn addIn;

        public CrmTests(AddInFixture fixture)
        {
            addIn = fixture.AddIn;
        }

        /// <summary>
        /// Holds the three things a callback reports, for the assertions that follow.
        /// </summary>
        class Reply
        {
            public ContactDataAMOCRMEx[] Contacts;
            public List<string> SearchMails;
            /// <summary>
            /// Recorded inside the callback, so it names the thread the answer arrived on.
            /// </summary>
            public int Thread;
        }

        Reply Request(bool forceCacheUpdate, params string[] emails)
        {
            Reply reply = null;
            var done = new ManualResetEventSlim();
            // forceCacheUpdate is passed through unchanged, and the callback's key argument is
            // ignored.
            addIn.clients_cache.MakePrimaryRequest(emails.ToList(), (contacts, searchMails, key) =>
            {
                reply = new Reply() { Contacts = contacts, SearchMails = searchMails, Thread = Thread.CurrentThread.ManagedThreadId };
                done.Set();
            }, 0, forceCacheUpdate);
            // Fails the test instead of hanging when the callback never comes.
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            return reply;
        }

        void AddUser(string name, string email, string job, string company, string phone)
        {
            var done = new ManualResetEventSlim();
            addIn.bitrix24_client.AddUser(name, email, job, company, phone, () => done.Set());
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
        }

        [Fact]
        public void PrimaryRequestFindsTheKnownContactOnly()
        {
            // Only one address is known, so Contacts holds a single match while SearchMails
            // repeats both addresses in the order they were asked.
            Reply reply = Request(true, Ivan, "nobody@vektor.example");

            ContactDataAMOCRMEx contact = Assert.Single(reply.Contacts);
            Assert.Equal(1, contact.id);
            Assert.Equal("Иван Петров", contact.Name);
            Assert.Equal("Директор", contact.Job);
            Assert.Equal("ООО \"Ромашка\"", contact.Company);
            Assert.Equal(new[] { Ivan, "nobody@vektor.example" }, reply.SearchMails);
        }

        [Fact]
        public void RequestWithinFiveMinutesIsAnsweredFromTheCacheUnlessForced()
        {
            // The test thread's id, compared with the thread each answer arrived on.
            int test = Thread.CurrentThread.ManagedThreadId;

            // The forced requests answer on another thread, while the unforced one in between
            // answers on the test thread with the very same contact object, not a re-read copy.
            Reply asked = Request(true, Ivan);
            Reply cached = Request(false, Ivan);
            Reply forced = Request(true, Ivan);

            Assert.NotEqual(test, asked.Thread);
            Assert.Equal(test, cached.Thread);
            Assert.Same(asked.Contacts.Single(), cached.Contacts.Single());
            Assert.NotEqual(test, forced.Thread);
        }

        /// <summary>
        /// The pane asks with lower-cased addresses; the CRM gives the address as it was entered.
        /// </summary>
        [Fact]
        public void AddressEnteredInCapitalsIsAnsweredFromTheCacheToo()
        {
            string email = "Mixed." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@Vektor.example";
            AddUser("Ольга Орлова", email, "", "", "");

            // Both requests use the lower-cased address, and the second, unforced one must still
            // hit the cache filled by the first.
            Reply asked = Request(true, email.ToLower());
            Reply cached = Request(false, email.ToLower());

            Assert.Equal("Ольга Орлова", asked.Contacts.Single().Name);
            Assert.Same(asked.Contacts.Single(), cached.Contacts.Single());
        }

        [Fact]
        public void WorkerFillsTheContactsDealsAndTasks()
        {
            ContactDataAMOCRMEx contact = Request(true, Ivan).Contacts.Single();

            // Deals and tasks are filled by a worker after the reply, so they are polled with
            // WaitFor, which waits 20 seconds by default.
            Assert.True(AddInFixture.WaitFor(() => contact.Deals.Count > 0 && contact.Tasks.Count > 0));
            // The contact's deal and its company's deal of this user; another user's deal, a
            // completed activity and a letter are left out.
            Assert.Equal(new[] { 10, 11 }, contact.Deals.Select(d => d.Id).OrderBy(id => id).ToArray());
            Assert.All(contact.Deals, d => Assert.Equal("Анна Иванова", d.ResponsibleName));
            Assert.Equal("руб.", contact.Deals.First().Currency);
            TaskDataAMOCRM task = Assert.Single(contact.Tasks);
            Assert.Equal(20, task.Id);
            Assert.Equal("CALL", task.Type);
        }

        [Fact]
        public void AddedContactGetsItsCompanyAndTheNextContactReusesIt()
        {
            // A unique company name, so the first AddUser cannot find an existing company with it.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            string company = "ООО \"Вектор " + tag + "\"";
            string first = "s.smirnov." + tag + "@vektor.example", second = "o.orlova." + tag + "@vektor.example";

            AddUser("Сергей Смирнов", first, "Менеджер по продажам", company, "+7 (383) 228-99-73");
            AddUser("Ольга Орлова", second, "", company, "");

            // Sorted by name so that found[0] is the contact without job or phone and found[1] the
            // full one, as the next assertion confirms.
            ContactDataAMOCRMEx[] found = Request(true, first, second).Contacts.OrderBy(c => c.Name).ToArray();
            Assert.Equal(new[] { "Ольга Орлова", "Сергей Смирнов" }, found.Select(c => c.Name).ToArray());
            Assert.Equal(company, found[1].Company);
            Assert.Equal("Менеджер по продажам", found[1].Job);
            Assert.Equal("+7 (383) 228-99-73", found[1].Phones.Single().Phone);
            // A non-zero company id that both contacts share shows that the second AddUser reused
            // the company the first one created.
            Assert.NotEqual(0, found[1].CompanyId);
            Assert.Equal(found[1].CompanyId, found[0].CompanyId);
        }

        [Fact]
        public void UnlicensedLookupNeverCallsBack()
        {
            // Running the check here leaves the shared add-in in Failure, which the first
            // assertion confirms.
            new LicenseChecker(addIn, "license.vendor.example").CheckLicense();
            try
            {
                Assert.Equal(ThisAddIn.LicenseState.Failure, addIn.GetLicense());
                var called = new ManualResetEventSlim();
                addIn.bitrix24_client.GetClientStringByEmails(new[] { Ivan }, contacts => called.Set());
                // The 3-second wait is expected to time out, because the callback must not fire at
                // all.
                Assert.False(called.Wait(TimeSpan.FromSeconds(3)));
            }
            finally
            {
                // The licence is set back to Active for the other tests on the shared add-in.
                addIn.SetLicense(ThisAddIn.LicenseState.Active);
            }
        }

        [Fact]
        public void UpdateCheckerFindsTheNewerBuildOnceInItsInterval()
        {
            // Preset to Updated, so that a change to NotUpdated can only come from the checker.
            addIn.UpdateState = UpdateChecker.UpdateState.Updated;
            var checker = new UpdateChecker(addIn);
            checker.StartSurveillance();
            try
            {
                checker.CheckUpdate();

                Assert.True(AddInFixture.WaitFor(() => addIn.UpdateState == UpdateChecker.UpdateState.NotUpdated));
                Assert.Equal("1.10.0.0", checker.VersionAvailable);
                Assert.Equal("https://updates.example/download/OutlookContactsParser-1.10.0.0.zip", checker.UpdateLink);
                // Right after a check, TimeToUpdate reports that no new check is due yet.
                Assert.False(checker.TimeToUpdate());
            }
            finally
            {
                checker.StopSurveillance();
            }
        }
    }
}
