/*
 * Caches CRM contacts by email and by id, and keeps them fresh through one background worker.
 * MakePrimaryRequest answers from cached ids that are under five minutes old, and otherwise asks
 * the CRM. It merges the replies, answers with the cached objects, and queues any id whose detail
 * is over an hour old. MakeSecondaryRequest queues one id urgently. The worker handles the urgent
 * queue first and loads detail, deals and tasks for one contact at a time. IdToDate's lock guards
 * both queues, EmailToId's lock also covers EmailToDate, and IdToClients has its own lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

using System.Security.Cryptography.X509Certificates;

using System.Threading;
using Newtonsoft.Json.Linq;

namespace OutlookContactsParser
{
    public partial class ClientsCache
    {
        /// <summary>
        /// _thread runs SendRequestsToAmoCRM until need_stop is set. wait_event wakes it when a CRM
        /// round trip finishes or when Finish is called.
        /// </summary>
        ThisAddIn main;
        Thread _thread;
        bool need_stop;
        AutoResetEvent wait_event;

        Dictionary<string, List<int>> EmailToId;
        /// <summary>
        /// Entries are updated in place rather than replaced. Objects already handed to callers
        /// therefore pick up later detail and deals.
        /// </summary>
        Dictionary<int, ContactDataAMOCRMEx> IdToClients;
        /// <summary>
        /// Records when each id last received detailed data. Both queues use it to decide whether a
        /// contact is stale.
        /// </summary>
        Dictionary<int, DateTime> IdToDate;
        Dictionary<string, DateTime> EmailToDate;

        /// <summary>
        /// Detail is stale after 1 hour for background refresh, after 30 s for explicit requests,
        /// and email lookups after 5 minutes. The worker waits at most 15 s per contact.
        /// </summary>
        readonly TimeSpan SlowRequestExpired = new TimeSpan(1, 0, 0);
        readonly TimeSpan FastRequestExpired = new TimeSpan(0, 0, 30);
        readonly TimeSpan MailRequestExpired = new TimeSpan(0, 5, 0);
        readonly TimeSpan MaxCRMTimeout = new TimeSpan(0, 0, 15);

        /// <summary>
        /// The fast queue is always drained first. Each enqueue checks Contains, so an id waits at
        /// most once per queue.
        /// </summary>
        Queue<int> FastRequestsWaiting;
        Queue<int> SlowRequestWaiting;

        public ClientsCache(ThisAddIn parent)
        {
            EmailToId = new Dictionary<string, List<int>>(StringComparer.OrdinalIgnoreCase);
            IdToClients = new Dictionary<int, ContactDataAMOCRMEx>();
            IdToDate = new Dictionary<int, DateTime>();
            EmailToDate = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);

            FastRequestsWaiting = new Queue<int>();
            SlowRequestWaiting = new Queue<int>();

            // main is assigned before the thread starts because the worker reads
            // main.amocrm_client.
            main = parent;

            _thread = new Thread(SendRequestsToAmoCRM);
            need_stop = false;
            wait_event = new AutoResetEvent(false);
            _thread.Start();

        }

        void SendRequestsToAmoCRM()
        {
            int id;
            while (!need_stop)
            {
                // int.MinValue marks that nothing was dequeued on this pass.
                id = int.MinValue;
                lock (IdToDate)
                {
                    if (FastRequestsWaiting.Count > 0)
                    {
                        id = FastRequestsWaiting.Dequeue();
                    }
                    else if (SlowRequestWaiting.Count > 0)
                    {
                        id = SlowRequestWaiting.Dequeue();
                    }
                }

                if (id == int.MinValue)
                {
                    // When both queues are empty, the worker checks them again every half second.
                    Thread.Sleep(500);
                }
                else
                {
                    // A deals signal that came after an earlier timeout must not end this wait.
                    wait_event.Reset();
                    main.amocrm_client.GetDetailedClientByID(id, (ContactDataAMOCRMEx detailedData)=>
                    {
                        DateTime time;
                        lock (IdToDate)
                        {
                            time = DateTime.UtcNow;
                            // This timestamp stops the id from being requeued for 30 s by
                            // MakeSecondaryRequest and for an hour by MakePrimaryRequest.
                            IdToDate[detailedData.id] = time;
                        }
                        ContactDataAMOCRMEx target = null;
                        lock (IdToClients)
                        {
                            if (!IdToClients.ContainsKey(detailedData.id))
                            {
                                IdToClients.Add(detailedData.id, detailedData);
                            }
                            else
                            {
                                target = IdToClients[detailedData.id];
                            }
                        }
                        if (target != null)
                        {
                            // Deals are not copied here, because the deals call below rebuilds
                            // them.
                            target.CopyExWithoutDeals(detailedData);
                        }

                        main.amocrm_client.GetDealsStringByLeadsId(detailedData.linked_leads_id, (JArray leads, Dictionary<int, string> users, Dictionary<int, string> statuses) =>
                        {
                            lock (IdToClients)
                            {
                                if (!IdToClients.ContainsKey(detailedData.id))
                                {
                                    IdToClients.Add(detailedData.id, detailedData);
                                }
                                // target is whichever object is cached now: the existing entry, or
                                // detailedData itself if it was added first.
                                target = IdToClients[detailedData.id];
                            }

                            // Clearing first makes a refresh replace the deal list instead of
                            // appending duplicates. Tasks are fetched only when at least one deal
                            // exists.
                            target.Deals.Clear();
                            target.ParseDeals(leads, users, statuses);
                            if (target.Deals.Count > 0)
                            {
                                main.amocrm_client.GetTasksAssociatedToDeals(target);
                            }

                            // Only the deals callback sets the event. If either CRM call never
                            // calls back, the worker resumes after MaxCRMTimeout.
                            wait_event.Set();
                        });
                    });

                    wait_event.WaitOne(MaxCRMTimeout);
                }
            }
        }

        /// <summary>
        /// need_stop ends the loop, Set releases a pending WaitOne, and Join gives the thread 600
        /// ms to exit, which is longer than one idle sleep.
        /// </summary>
        public void Finish()
        {
            need_stop = true;
            wait_event.Set();
            _thread.Join(600);
        }

        /// <summary>
        /// Always answers through callback with the original emails and cache_request_key, either
        /// at once from the cache or after the CRM replies. forceCacheUpdate sends every email to
        /// the CRM.
        /// </summary>
        public void MakePrimaryRequest(List<string> emails, DetailedContactsCallbackWithKey callback, int cache_request_key, bool forceCacheUpdate)
        {
            DateTime time = DateTime.UtcNow;

            List<string> EmailsToGet = new List<string>();
            HashSet<int> IdToReturn = new HashSet<int>();

            lock (EmailToId)
            {
                foreach (string email in emails)
                {
                    // Example: an email looked up 4 minutes ago is answered from EmailToId, and
                    // one looked up 5 minutes ago or more is fetched again.
                    if (forceCacheUpdate || !EmailToDate.ContainsKey(email) || !EmailToId.ContainsKey(email) || (EmailToDate[email] + MailRequestExpired) <= time)
                    {
                        EmailsToGet.Add(email);
                    }
                    else
                    {
                        IdToReturn.UnionWith(EmailToId[email]);
                    }
                }
            }

            // A single continuation serves both paths. text is the CRM reply, or null when every
            // email was answered from the cache.
            TextCallback onContactsReply = new TextCallback((string text) =>
            {
                if (text != null)
                {
                    XMLContactParser.GetContactsDescription(text,
                        main.amocrm_client.phones_types,
                        (ContactDataAMOCRM[] contacts) =>
                        {
                            foreach (ContactDataAMOCRM contact in contacts)
                            {
                                IdToReturn.Add(contact.id);
                                ContactDataAMOCRMEx cached = null;
                                lock (IdToClients)
                                {
                                    if (!IdToClients.ContainsKey(contact.id))
                                    {
                                        // A new contact is cached with its basic fields only, and
                                        // the worker fills in detail and deals later.
                                        IdToClients.Add(contact.id, new ContactDataAMOCRMEx(contact));
                                    }
                                    else
                                    {
                                        cached = IdToClients[contact.id];
                                    }
                                }
                                if (cached != null)
                                {
                                    cached.CopyBase(contact);
                                }
                            }

                            lock (EmailToId)
                            {
                                time = DateTime.UtcNow;
                                // Every requested email starts again from an empty list, so ids
                                // the CRM no longer returns for it are dropped, and is
                                // timestamped, even one that matched no contact. The empty list
                                // then spares a CRM call for five minutes.
                                foreach (string email in EmailsToGet)
                                {
                                    if (!EmailToId.ContainsKey(email))
                                    {
                                        EmailToId.Add(email, new List<int>());
                                    }
                                    else
                                    {
                                        EmailToId[email].Clear();
                                    }
                                    EmailToDate[email] = time;
                                }

                                // Every address a contact carries is indexed, not only the
                                // requested ones, so lookups of its other addresses also hit the
                                // cache.
                                foreach (ContactDataAMOCRM contact in contacts)
                                {
                                    foreach (string email in contact.emails)
                                    {
                                        if (!EmailToId.ContainsKey(email))
                                        {
                                            EmailToId.Add(email, new List<int>());
                                        }
                                        if (!EmailToId[email].Contains(contact.id))
                                        {
                                            EmailToId[email].Add(contact.id);
                                        }
                                        EmailToDate[email] = time;
                                    }
                                }
                            }
                        },
                        main.amocrm_client);
                }

                DateTime now = DateTime.UtcNow;
                lock (IdToDate)
                {
                    // Ids with missing detail, or detail over an hour old, go to the slow queue.
                    // The answer below does not wait for them.
                    foreach (int id in IdToReturn)
                    {
                        if (!IdToDate.ContainsKey(id) || (IdToDate[id] + SlowRequestExpired) <= now)
                        {
                            if (!SlowRequestWaiting.Contains(id))
                            {
                                SlowRequestWaiting.Enqueue(id);
                            }
                        }
                    }
                }
                ContactDataAMOCRMEx[] result = new ContactDataAMOCRMEx[IdToReturn.Count];
                lock (IdToClients)
                {
                    int k = 0;
                    foreach (int id in IdToReturn)
                    {
                        // Ids reach EmailToId only after their contact has been cached, so every
                        // lookup here finds an entry.
                        result[k++] = IdToClients[id];
                    }
                }
                // Results come in HashSet enumeration order, not in the order of emails.
                callback(result, emails, cache_request_key);
            });

            if (EmailsToGet.Count > 0)
            {
                main.amocrm_client.GetClientStringByEmails(EmailsToGet, onContactsReply);
            }
            else
            {
                // When every email is fresh, the continuation runs at once on the caller's thread
                // with a null reply.
                onContactsReply(null);
            }
        }

        /// <summary>
        /// Example: detail fetched 20 s ago is left alone, while detail fetched 31 s ago, or never
        /// fetched, puts the id on the fast queue.
        /// </summary>
        public void MakeSecondaryRequest(int id)
        {
            DateTime time = DateTime.UtcNow;
            lock (IdToDate)
            {
                if (!IdToDate.ContainsKey(id) || time > (IdToDate[id] + FastRequestExpired))
                {
                    if (!FastRequestsWaiting.Contains(id))
                    {
                        FastRequestsWaiting.Enqueue(id);
                    }
                }
            }
        }
    }
}
