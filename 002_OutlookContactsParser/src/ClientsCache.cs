/*
 * Keeps an in-memory cache of CRM contacts, looked up both by e-mail address and by contact id,
 * and fills it through the CRM client of the add-in passed to the constructor. MakePrimaryRequest
 * answers a list of e-mails from cached lookups younger than five minutes and asks the CRM for the
 * rest. It then hands the matching contacts to the caller's callback and queues any contact whose
 * details are missing or an hour old. MakeSecondaryRequest queues one id for a quicker refresh. A
 * worker thread, started by the constructor and stopped by Finish, takes the queued ids one at a
 * time and fetches first details, then deals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OutlookContactsParser
{
    public partial class ClientsCache
    {
        /// <summary>
        /// Age at which MakePrimaryRequest queues a contact's details again: one hour.
        /// </summary>
        private readonly TimeSpan SlowRequestExpired = new TimeSpan(1, 0, 0);
        /// <summary>
        /// Age beyond which MakeSecondaryRequest queues a contact's details again: thirty seconds.
        /// </summary>
        private readonly TimeSpan FastRequestExpired = new TimeSpan(0, 0, 30);
        /// <summary>
        /// How long an e-mail lookup is served from the cache: five minutes.
        /// </summary>
        private readonly TimeSpan MailRequestExpired = new TimeSpan(0, 5, 0);
        /// <summary>
        /// Longest the worker waits for one contact's details and deals before it takes the next
        /// id.
        /// </summary>
        private readonly TimeSpan MaxCRMTimeout = new TimeSpan(0, 0, 15);

        private ThisAddIn main;
        private Thread _thread;
        /// <summary>
        /// Set by Finish; the worker reads it once per pass.
        /// </summary>
        private bool need_stop = false;
        /// <summary>
        /// Set when a contact's deals have been parsed, or by Finish, to release the worker's wait.
        /// </summary>
        private AutoResetEvent wait_event = new AutoResetEvent(false); 
        
        /// <summary>
        /// One address can belong to several contacts, so each address maps to a list of ids, and
        /// keys ignore case. The lock on this map also guards EmailToDate.
        /// </summary>
        private Dictionary<string, List<int>> EmailToId = new Dictionary<string, List<int>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Holds one object per contact id, updated in place when new data arrives, so objects
        /// already handed to callers show the newer data.
        /// </summary>
        private Dictionary<int, ContactDataAMOCRMEx> IdToClients = new Dictionary<int, ContactDataAMOCRMEx>();
        /// <summary>
        /// When each contact's details were last received. The lock on this map also guards both
        /// waiting queues.
        /// </summary>
        private Dictionary<int, DateTime> IdToDate = new Dictionary<int, DateTime>();
        private Dictionary<string, DateTime> EmailToDate = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Ids from MakeSecondaryRequest; the worker empties this queue before it takes any id from
        /// SlowRequestWaiting.
        /// </summary>
        Queue<int> FastRequestsWaiting = new Queue<int>();
        Queue<int> SlowRequestWaiting = new Queue<int>();
        


        /// <summary>
        /// The worker starts at once and sends requests through the add-in's CRM client, so that
        /// client must exist before the cache is built.
        /// </summary>
        public ClientsCache(ThisAddIn parent)
        {
            main = parent;
            _thread = new Thread(SendRequestsToBitrix24);

            
            need_stop = false;
            //запускает поток
            _thread.Start();
        }

        private void SendRequestsToBitrix24()
        {
            // Each pass handles at most one id: a fast one first, then a slow one, or it pauses
            // for half a second when both queues are empty.
            while(!need_stop)
            {
                int IdToRequestDetails = int.MinValue;
                lock (IdToDate)
                {
                    if (FastRequestsWaiting.Count > 0)
                        IdToRequestDetails = FastRequestsWaiting.Dequeue();
                    else if (SlowRequestWaiting.Count > 0)
                        IdToRequestDetails = SlowRequestWaiting.Dequeue();
                }
                
                if (IdToRequestDetails == int.MinValue)
                {
                    Thread.Sleep(500);
                }
                else
                {
                    // A deals signal that came after an earlier timeout must not end this wait.
                    this.wait_event.Reset();
                    // The details callback stamps the receive time, adds the contact or copies the
                    // data into its existing object, and only then asks for its deals.
                    this.main.bitrix24_client.GetDetailedClientById(IdToRequestDetails, (detailedData) => 
                    {
                        lock (IdToDate)
                        {
                            DateTime now = DateTime.UtcNow;
                            IdToDate[detailedData.id] = now;
                        }            
                        ContactDataAMOCRMEx target = null;
                        lock(IdToClients)
                        {
                            if(!IdToClients.ContainsKey(detailedData.id))
                                IdToClients.Add(detailedData.id, detailedData);
                            else
                                target = IdToClients[detailedData.id];
                        }
                        if(target != null)
                            target.CopyExWithoutDeals(detailedData);
                        //Сделки - отдельно
                        this.main.bitrix24_client.GetDealsStringById(detailedData.id, detailedData.CompanyId, (jDeals) => {
                            // The entry is looked up again and added if absent, so the deals land
                            // on the object the map holds. Clearing first makes a refresh replace
                            // the list rather than append to it.
                            lock (IdToClients)
                            {
                                if (!IdToClients.ContainsKey(detailedData.id)) 
                                    IdToClients.Add(detailedData.id, detailedData);
                                target = IdToClients[detailedData.id];
                            }
                            target.Deals.Clear();
                            target.ParseDeals(jDeals);
                            this.wait_event.Set(); 
                        });
                    });
                    // Returns when the deals callback sets the event, when Finish does, or after
                    // fifteen seconds, whichever comes first, so an unanswered request holds the
                    // worker up for at most that long.
                    this.wait_event.WaitOne(this.MaxCRMTimeout);   
                }
            }
        }

        /// <summary>
        /// The flag ends the loop, the signal cuts short a pending wait, and Join gives the thread
        /// up to 600 ms, which is more than one 500 ms idle pause.
        /// </summary>
        public void Finish()
        {   
            need_stop = true; 
            wait_event.Set(); 
            _thread.Join(600);
        }
        /// <summary>
        /// forceCacheUpdate sends every address to the CRM. The callback receives the contacts for
        /// all the addresses, plus the original e-mail list and cache_request_key unchanged, so the
        /// caller can tell which request is being answered.
        /// </summary>
        public void MakePrimaryRequest(List<string> emails,DetailedContactsCallbackWithKey callback, int cache_request_key, bool forceCacheUpdate)
        {
            DateTime now = DateTime.UtcNow;
            List<string> EmailsToGet = new List<string>();
            var IdToReturn = new HashSet<int>();
            lock(EmailToId)
            {
                foreach (var email in emails)
                {
                    // An address is a hit only if it has both a timestamp and an id list younger
                    // than five minutes: fetched at t, it is served at t+4:59 but fetched again at
                    // t+5:00.
                    if (!forceCacheUpdate && EmailToDate.ContainsKey(email) && EmailToId.ContainsKey(email) && EmailToDate[email] + this.MailRequestExpired > now)
                    {
                        IdToReturn.UnionWith(EmailToId[email]);
                    }
                    else
                    {
                        EmailsToGet.Add(email);
                    }
                }
            }

            // Runs with the CRM's answer, or at once with null when every address was a cache hit.
            JArrayCallback callbackForGetClientStringByEmails = (jArrayContacts) => 
            {
                if (jArrayContacts != null)
                {
                    JsonContactParser.GetContactsDescription(jArrayContacts, (ContactDataAMOCRM[] contacts) =>
                    {
                        foreach (var contactBaseData in contacts)
                        {
                            IdToReturn.Add(contactBaseData.id);
                            ContactDataAMOCRMEx target = null;
                            lock(IdToClients)
                            {
                                // A new contact is stored as an extended object built from the
                                // base data; a known contact keeps its object and takes the base
                                // data through CopyBase.
                                if(!IdToClients.ContainsKey(contactBaseData.id))
                                    IdToClients.Add(contactBaseData.id, new ContactDataAMOCRMEx(contactBaseData));
                                else 
                                    target = IdToClients[contactBaseData.id];
                            }
                            if(target != null)
                                target.CopyBase(contactBaseData);
                        }
                        lock(EmailToId)
                        {
                            var fetchTime = DateTime.UtcNow;
                            // Every fetched e-mail starts again from an empty list, so ids the CRM
                            // no longer returns for it are dropped, and one that matched no
                            // contact gets a timestamp, so a miss is cached for five minutes too.
                            foreach (var email in EmailsToGet)
                            {
                                if (!EmailToId.ContainsKey(email))
                                    EmailToId.Add(email, new List<int>());
                                else
                                    EmailToId[email].Clear();

                                EmailToDate[email] = fetchTime;
                            }
                            // Every address listed on a returned contact is mapped and stamped,
                            // even one that was not asked for, so later requests for it are cache
                            // hits.
                            foreach(var contactBaseData in contacts) 
                            {
                                foreach(var email in contactBaseData.emails)
                                {
                                    if (!EmailToId.ContainsKey(email))
                                        EmailToId.Add(email, new List<int>());
                                    if(!EmailToId[email].Contains(contactBaseData.id))
                                        EmailToId[email].Add(contactBaseData.id);
                                    EmailToDate[email] = fetchTime;
                                }
                            }
                        }
                    });
                }
                
                // A contact joins the slow queue if it has no details yet or its details are an
                // hour old or more; an id already waiting is not added twice.
                DateTime queueCheckTime = DateTime.UtcNow;
                lock (IdToDate)
                {
                    foreach (var id in IdToReturn)
                    {
                        if (!IdToDate.ContainsKey(id) || IdToDate[id] + this.SlowRequestExpired <= queueCheckTime)
                        {
                            if (!SlowRequestWaiting.Contains(id))  
                                SlowRequestWaiting.Enqueue(id);
                        }
                    }
                }

                // The result is read from the cache map, so each entry is the shared object that
                // the worker later fills with details and deals.
                ContactDataAMOCRMEx[] resultContactsData = new ContactDataAMOCRMEx[IdToReturn.Count];
                lock(IdToClients)
                {
                    int i = 0;
                    foreach (var id in IdToReturn)
                    {
                        resultContactsData[i++] = IdToClients[id];
                    }
                }
                callback(resultContactsData, emails, cache_request_key);
            };

            if (EmailsToGet.Count > 0) 
                this.main.bitrix24_client.GetClientStringByEmails(EmailsToGet, callbackForGetClientStringByEmails);
            else 
                callbackForGetClientStringByEmails(null);            
        }

        /// <summary>
        /// Queues an id when its details are missing or over thirty seconds old. Detailed 20 s ago,
        /// it is skipped; detailed 31 s ago, it is queued, unless it is already waiting.
        /// </summary>
        public void MakeSecondaryRequest(int id)
        {
            DateTime now = DateTime.UtcNow;
            lock (IdToDate)
            {
                if (!IdToDate.ContainsKey(id) || now > IdToDate[id] + FastRequestExpired)
                { 
                    if(!FastRequestsWaiting.Contains(id))   
                        FastRequestsWaiting.Enqueue(id);
                }
            }
        }
    }
}
