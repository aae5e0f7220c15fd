/*
 * Queues CRM REST requests from the add-in onto one dedicated worker thread and turns the JSON
 * replies into arrays that are handed back through callbacks. The public methods only enqueue a
 * delegate, and threadFunc runs those delegates in order, so every HTTP call, cache update and
 * callback in the shown code happens on that worker thread. The company id/title caches and the
 * current user's id and name are filled lazily by the private helpers and shared by all later
 * tasks. List endpoints are paged by sending each reply's "next" value back as "start" until a
 * reply has no "next". Calling Finish ends the worker loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Net;
using System.Text;
using System.Windows.Forms;

using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Management;

namespace OutlookContactsParser
{
    public sealed partial class Bitrix24
    {
        private Bitrix24Authenticator m_authenticator;

        /// <summary>
        /// Treats a missing property, JSON null, an empty array, an empty object or "" as empty.
        /// The JObject indexer returns null for an absent key, so jo["next"] on the last page
        /// counts as empty. A numeric "next" such as 50 is an Integer token with no child values,
        /// falls through every test and counts as non-empty.
        /// </summary>
        public static bool IsNullOrEmpty(JToken token)
        {
            return (token == null) ||
                   ((token.Type == JTokenType.Array) && !token.HasValues) ||
                   ((token.Type == JTokenType.Object) && !token.HasValues) ||
                   ((token.Type == JTokenType.String) && (token.ToString() == String.Empty)) ||
                   (token.Type == JTokenType.Null);
        }

        public const string SERVER_URL = "http://contacts-addin.example";
        
        
        /// <summary>
        /// The worker thread starts here and waits on the empty queue. It is a foreground thread,
        /// so the process keeps running until Finish ends its loop. The lazy-load flags start
        /// false, so the first task that needs the company list or the user info fetches it.
        /// </summary>
        public Bitrix24(ThisAddIn addIn)
        {
            m_addIn = addIn;
            this.m_authenticator = new Bitrix24Authenticator();
            this.m_bitrixTaskQueue = new BlockingCollection<VoidCallback>();
            this.m_companyNames = new Dictionary<int, string>();
            this.m_companyIds = new Dictionary<string, int>();
            this.m_companiesLoaded = false;

            this.m_bitrixThread = new Thread(this.threadFunc);
            this.m_bitrixThread.Start();
            m_userInfoLoaded = false;
            m_userId = 0;
            m_userName = "";
        }

        public Bitrix24Authenticator Authenticator
        {
            get { return m_authenticator; }
        }

        /// <summary>
        /// The license is read again before each task, so a change in license state takes effect
        /// from the next queued task.
        /// </summary>
        private bool LicenseIsActive()
        {
            if (m_addIn.GetLicense() == ThisAddIn.LicenseState.Active)
                return true;
            return false;
        }
        /// <summary>
        /// Takes tasks in FIFO order, one at a time. While the license is inactive a task is
        /// dropped without running, so its callback never fires. An expired refresh token is
        /// reported to the add-in, and any other exception is logged. In both cases the loop moves
        /// on to the next task. m_stopThread is checked only after a task finishes, so a task in
        /// progress always runs to completion.
        /// </summary>
        private void threadFunc()
        {
            foreach (var task in m_bitrixTaskQueue.GetConsumingEnumerable())
            {
                try
                {
                    if (LicenseIsActive())
                        task.Invoke();
                }
                catch (Bitrix24Authenticator.RefreshTokenExpiredException)
                {
                    m_addIn.NotifyAuthenticationExpired();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                    Utils.LogException(e.ToString());
                }
                if (m_stopThread)
                    break;
            }
            
        }

        /// <summary>
        /// Called at most once per success because m_userInfoLoaded is set only at the end; if the
        /// request or parsing throws, the next caller tries again. Unlike the other requests, this
        /// one is a GET with the token in the query string.
        /// </summary>
        private void getUserInfo()
        {
            string webAddress =String.Format("https://{0}/rest/user.current.json?auth={1}", this.m_authenticator.getBitrixPortal(), this.m_authenticator.getAccessToken());
                
                
            using (WebClient wc = new WebClient())
            {
                string json = wc.DownloadString(webAddress);
                JObject jo = JObject.Parse(json);

                m_userId = Convert.ToInt32((string)jo["result"]["ID"]);
                // The name is built as "NAME LAST_NAME". With only LAST_NAME present, the result
                // gets a leading space: m_userName "" and LAST_NAME "Smith" give " Smith".
                if (!IsNullOrEmpty(jo["result"]["NAME"]))
                m_userName = (string)jo["result"]["NAME"];
                if (!IsNullOrEmpty(jo["result"]["LAST_NAME"]))
                    m_userName = String.Format("{0} {1}", m_userName, (string)jo["result"]["LAST_NAME"]);

                m_userInfoLoaded = true;
            }
        }
        private int getUserId()
        {
            if (!m_userInfoLoaded)
                getUserInfo();
            return m_userId;
        }
        private string getUserName()
        {
            if (!m_userInfoLoaded)
                getUserInfo();
            return m_userName;
        }

        /// <summary>
        /// Keeps m_companyNames and m_companyIds one-to-one by title. A title that is already
        /// cached is logged and skipped, so the id of a second company with the same title never
        /// gets cached. getCompanyName then ends up throwing for that id.
        /// </summary>
        private void parseCompanyList(JObject jobject)
        {
            var companies = (JArray)jobject["result"];
            foreach (JObject company in companies)
            {
                int id = Convert.ToInt32((string)company["ID"]);
                string title = (string)company["TITLE"];
                if (!m_companyIds.ContainsKey(title))
                {
                    m_companyNames.Add(id, title);
                    m_companyIds.Add(title, id);
                }
                else
                    Utils.LogException(String.Format("Company {0} already exists. Skip duplicate...", title));
            }
        }
        
        /// <summary>
        /// Fetches every company page with no filter and merges all pages into the caches. The
        /// access token is read once, and the same collection is reused for every page, with only
        /// "start" replaced.
        /// </summary>
        private void loadCompanyList()
        {            
            string webAddress = String.Format("https://{0}/rest/crm.company.list.json", this.m_authenticator.getBitrixPortal());
            
            var dict = new NameValueCollection();
            dict.Add("auth", this.m_authenticator.getAccessToken());
            dict.Add("select[0]", "ID");
            dict.Add("select[1]", "TITLE");

            for (;;)
            {
                var content = getBitrixContent(webAddress, dict);
                string response = Encoding.UTF8.GetString(content);

                JObject jo = JObject.Parse(response);
                parseCompanyList(jo);

                if (IsNullOrEmpty(jo["next"]))
                    break;
                dict.Remove("start");
                dict.Add("start", (string)jo["next"]);
            }
            m_companiesLoaded = true;
        }
        
        /// <summary>
        /// Fetches only the companies whose TITLE matches the name and merges them into the caches.
        /// A match that is already cached is logged as a duplicate and not added again.
        /// </summary>
        private void updateCompanyList(string name)
        {
            string webAddress = String.Format("https://{0}/rest/crm.company.list.json", this.m_authenticator.getBitrixPortal());

            var dict = new NameValueCollection();
            dict.Add("auth", this.m_authenticator.getAccessToken());
            dict.Add("select[0]", "ID");
            dict.Add("select[1]", "TITLE");
            dict.Add("filter[TITLE]", name);

            var content = getBitrixContent(webAddress, dict);
            JObject jo = JObject.Parse(Encoding.UTF8.GetString(content));
            parseCompanyList(jo);
        }

        /// <summary>
        /// Single-request lookup by ID, used once the full list is loaded, so a cache miss costs
        /// one filtered call instead of a full reload.
        /// </summary>
        private void updateCompanyList(int id)
        {
            string webAddress = String.Format("https://{0}/rest/crm.company.list.json", this.m_authenticator.getBitrixPortal());

            var dict = new NameValueCollection();
            dict.Add("auth", this.m_authenticator.getAccessToken());
            dict.Add("select[0]", "ID");
            dict.Add("select[1]", "TITLE");
            dict.Add("filter[ID]", id.ToString());

            var content = getBitrixContent(webAddress, dict);
            JObject jo = JObject.Parse(Encoding.UTF8.GetString(content));
            parseCompanyList(jo);
        }

        /// <summary>
        /// On a miss, it loads the full list the first time and after that queries by id. If the id
        /// is still unknown, it throws NotImplementedException as a not-found signal, which
        /// addContactsCompanyName catches and logs.
        /// </summary>
        private string getCompanyName(int id)
        {
            if (!this.m_companyNames.ContainsKey(id))
            {
                if (!this.m_companiesLoaded)
                    this.loadCompanyList();
                else
                    this.updateCompanyList(id);           
            }
            if (this.m_companyNames.ContainsKey(id))
                return this.m_companyNames[id];
            throw new NotImplementedException();
        }

        /// <summary>
        /// On a miss, it loads the full list if needed and then always runs a title-filtered
        /// lookup. Only if the title is still unknown does it create a new company, so a call with
        /// an unknown name can add a company on the server.
        /// </summary>
        private int getCompanyId(string name)
        {
            if (!this.m_companyIds.ContainsKey(name))
            {
                if (!this.m_companiesLoaded)
                    this.loadCompanyList();

                this.updateCompanyList(name);
            }
            if (this.m_companyIds.ContainsKey(name))
                return m_companyIds[name];
            return createCompany(name);
        }

        /// <summary>
        /// The reply's "result" holds the new company id. Caching both directions at once makes the
        /// next getCompanyId call for the same name a cache hit with no request.
        /// </summary>
        private int createCompany(string name)
        {
            string webAddress = String.Format("https://{0}/rest/crm.company.add.json", this.m_authenticator.getBitrixPortal());
            
            var dict = new NameValueCollection();
            dict.Add("auth", this.m_authenticator.getAccessToken());
            dict.Add("fields[TITLE]", name);
            dict.Add("fields[ASSIGNED_BY_ID]", getUserId().ToString());


            var content = getBitrixContent(webAddress, dict);
            JObject jo = JObject.Parse(Encoding.UTF8.GetString(content));
            int id = Convert.ToInt32((string)jo["result"]);
            this.m_companyNames.Add(id, name);
            this.m_companyIds.Add(name, id);

            return id;
        }

        /// <summary>
        /// Changes each contact in place by adding a COMPANY field. A COMPANY_ID that is missing or
        /// "0" means no company and is skipped. An id that cannot be resolved is logged together
        /// with the contact's name, and the loop goes on.
        /// </summary>
        private void addContactsCompanyName(JArray contacts)
        {
            foreach (JObject contact in contacts)
            {
                if (!IsNullOrEmpty(contact["COMPANY_ID"]) && ((string)contact["COMPANY_ID"]) != "0")
                {
                    int id = Convert.ToInt32((string)contact["COMPANY_ID"]);
                    try
                    {
                        contact["COMPANY"] = getCompanyName(id);
                    }
                    catch (NotImplementedException e)
                    {
                        Utils.LogException(e.ToString());
                        Utils.LogException(String.Format("Bad COMPANY_ID {0} for the contact {1} {2}", (string)contact["COMPANY_ID"], (string)contact["NAME"], (string)contact["LAST_NAME"]));
                    }
                }
            }
        }

        /// <summary>
        /// Maps four currency codes to short Russian labels; any other code, for example "GBP",
        /// yields "".
        /// </summary>
        private string dealsTranslateCurrency(string currencyId)
        {
            switch (currencyId)
            {
                case "RUB":
                    return "руб.";
                case "USD":
                    return "дол.";
                case "EUR":
                    return "евр.";
                case "UAH":
                    return "грн.";
            }
            return "";
        }

        /// <summary>
        /// Every deal gets the current user's name as ASSIGNED_BY_NAME. The deal queries filter
        /// ASSIGNED_BY_ID to that user, so the name matches each returned deal.
        /// </summary>
        private void addDealsAdditionalInfo(JArray deals)
        {
            foreach (JObject deal in deals)
            {
                deal["ASSIGNED_BY_NAME"] = getUserName();
                // STATUS_NAME and SORT_ID are added only when STAGE_ID is present. For example,
                // "WON" gives sort 4, and an unknown stage keeps "NONE" with -1.
                if (!IsNullOrEmpty(deal["STAGE_ID"]))
                {
                    string stageId = (string)deal["STAGE_ID"];
                    string stateName = "NONE";
                    int sortId = -1;
                    switch (stageId)
                    {
                        case "NEW":
                            stateName = "В обработке";
                            sortId = 0;
                            break;
                        case "DETAILS":
                            stateName = "Уточнение информации";
                            sortId = 1;
                            break;
                        case "PROPOSAL":
                            stateName = "Коммерческое предложение";
                            sortId = 2;
                            break;
                        case "NEGOTIATION":
                            stateName = "Переговоры в процессе";
                            sortId = 3;
                            break;
                        case "WON":
                            stateName = "Сделка заключена";
                            sortId = 4;
                            break;
                        case "ON_HOLD":
                            stateName = "Обработка приостановлена";
                            sortId = 5;
                            break;
                        case "LOSE":
                            stateName = "Сделка не заключена";
                            sortId = 6;
                            break;
                    }
                    deal["STATUS_NAME"] = stateName;
                    deal["SORT_ID"] = sortId;
                }

                if (!IsNullOrEmpty(deal["CURRENCY_ID"]))
                    deal["CURRENCY_NAME"] = dealsTranslateCurrency((string)deal["CURRENCY_ID"]);
            }
        }

        /// <summary>
        /// TYPE_ID arrives as a string and is parsed as an int, so a non-numeric value throws. The
        /// worker then logs the exception, and the task's callback is not invoked. Ids 1 to 4 are
        /// named, and any other number becomes "NONE".
        /// </summary>
        private void addTasksTypeName(JArray tasks)
        {
            foreach (JObject task in tasks)
            {
                if (!IsNullOrEmpty(task["TYPE_ID"]))
                {
                    int typeId = Convert.ToInt32((string)task["TYPE_ID"]);

                    string typeName = "NONE";
                    switch (typeId)
                    {
                        case 1:
                            typeName = "MEETING";
                            break;
                        case 2:
                            typeName = "CALL";
                            break;
                        case 3:
                            typeName = "TASK";
                            break;
                        case 4:
                            typeName = "LETTER";
                            break;
                    }
                    task["TYPE_NAME"] = typeName;
                }
            }
        }
        /// <summary>
        /// The contact is created on the worker thread, and on_finish runs there only after the add
        /// request returns. The reply is parsed but its content is not used.
        /// </summary>
        public void AddUser(string name, string email, string position, string company_name, string phone, VoidCallback on_finish)
        {
            this.m_bitrixTaskQueue.Add(delegate()
            {

                // An empty char array makes Split break on whitespace. For "Ann Marie Lee" this
                // sends NAME "Ann" and LAST_NAME "Marie" and ignores later words. A name with no
                // non-space characters makes names[0] throw, and the worker logs the exception.
                string[] names = name.Split(new char[0], StringSplitOptions.RemoveEmptyEntries);


                string webAddress = String.Format("https://{0}/rest/crm.contact.add.json", this.m_authenticator.getBitrixPortal());

                var dict = new NameValueCollection();
                dict.Add("auth", this.m_authenticator.getAccessToken());
                dict.Add("fields[NAME]", names[0]);
                if (names.Length > 1)
                    dict.Add("fields[LAST_NAME]", names[1]);
                if (position.Length != 0)
                    dict.Add("fields[POST]", position);
                if (phone.Length != 0)
                {
                    dict.Add("fields[PHONE][0][VALUE]", phone);
                    dict.Add("fields[PHONE][0][VALUE_TYPE]", "WORK");
                }
                dict.Add("fields[EMAIL][0][VALUE]", email);
                dict.Add("fields[EMAIL][0][VALUE_TYPE]", "WORK");

                // Resolving the company can create it on the server when no company with that
                // title exists yet.
                if (company_name.Length != 0)
                    dict.Add("fields[COMPANY_ID]", getCompanyId(company_name).ToString());

                // The contact is assigned to the current user, and the contact queries filter on
                // that user, so later lookups find it.
                dict.Add("fields[ASSIGNED_BY_ID]", getUserId().ToString());

                var content = getBitrixContent(webAddress, dict);
                string response = Encoding.UTF8.GetString(content);

                JObject jo = JObject.Parse(response);

                on_finish.Invoke();
            });
        }

        /// <summary>
        /// The emails sequence is enumerated later on the worker thread, so it must not change
        /// before the task runs. Results from all addresses are concatenated without removing
        /// duplicates, so a contact that matches two addresses appears twice. If there are no
        /// matches, the callback gets an empty array.
        /// </summary>
        public void GetClientStringByEmails(IEnumerable<string> emails, JArrayCallback callback)
        {
            
            this.m_bitrixTaskQueue.Add(delegate()
            {
                string webAddress = String.Format("https://{0}/rest/crm.contact.list.json", this.m_authenticator.getBitrixPortal());

                
                var dict = new NameValueCollection();
                dict.Add("auth", this.m_authenticator.getAccessToken());
                dict.Add("select[0]", "NAME");
                dict.Add("select[1]", "LAST_NAME");
                dict.Add("select[2]", "COMPANY_ID");
                dict.Add("select[3]", "POST");
                dict.Add("select[4]", "PHONE");
                dict.Add("select[5]", "EMAIL");
                dict.Add("select[6]", "ID");
                dict.Add("filter[ASSIGNED_BY_ID]", getUserId().ToString());

                JArray contacts = new JArray();
                foreach (string email in emails)
                {
                    if ((email != null) && (email.Length != 0))
                    {
                        // "start" is reset, so each address's first request begins at the first
                        // page.
                        dict.Remove("start");
                        // The email filter is replaced rather than added, because a
                        // NameValueCollection would otherwise collect several values under one
                        // key.
                        dict.Remove("filter[EMAIL]");
                        dict.Add("filter[EMAIL]", email);                       

                        for (;;)
                        {
                            var content = getBitrixContent(webAddress, dict);
                            string response = Encoding.UTF8.GetString(content);

                            JObject jo = JObject.Parse(response);
                        
                            
                            JArray arr = (JArray)jo["result"];
                            foreach (JObject element in arr)
                                contacts.Add(element);

                            if (IsNullOrEmpty(jo["next"]))
                                break;
                            dict.Remove("start");
                            dict.Add("start", (string)jo["next"]);
                        }
                    }
                }
                addContactsCompanyName(contacts);
                callback.Invoke(contacts);
            });
        }

        /// <summary>
        /// UploadValues sends the collection as a form-encoded POST body and returns the raw reply
        /// bytes, which every caller decodes as UTF-8 before parsing.
        /// </summary>
        private byte[] getBitrixContent(string webAddress, NameValueCollection query)
        {
            using (WebClient wc = new WebClient())
            {
                return wc.UploadValues(webAddress, query);
            }
        }

        /// <summary>
        /// Looks up the contact by id among the current user's contacts. If none is found, the
        /// callback gets null and no activity request is made. Otherwise the first match, with its
        /// company name resolved, is paired with all of its activities for the current user.
        /// </summary>
        public void GetDetailedClientById(int id, DetailedContactCallback callback)
        {
            this.m_bitrixTaskQueue.Add(delegate()
            {
                string webAddress = String.Format("https://{0}/rest/crm.contact.list.json", this.m_authenticator.getBitrixPortal());


                var dict = new NameValueCollection();
                dict.Add("auth", this.m_authenticator.getAccessToken());
                dict.Add("select[0]", "NAME");
                dict.Add("select[1]", "LAST_NAME");
                dict.Add("select[2]", "COMPANY_ID");
                dict.Add("select[3]", "POST");
                dict.Add("select[4]", "PHONE");
                dict.Add("select[5]", "EMAIL");
                dict.Add("select[6]", "ID");
                dict.Add("filter[ID]", Convert.ToString(id));
                dict.Add("filter[ASSIGNED_BY_ID]", getUserId().ToString());

                var content = getBitrixContent(webAddress, dict);
                string response = Encoding.UTF8.GetString(content);


                JObject jo = JObject.Parse(response);

                int count = Convert.ToInt32((string)jo["total"]);
                if (count == 0)
                {
                    callback.Invoke(null);
                    return;
                }
                // The company name is added to the whole result array before element 0 is taken,
                // so the chosen contact carries COMPANY.
                addContactsCompanyName((JArray)jo["result"]);


                JObject contact = (JObject)((JArray)jo["result"])[0];

                webAddress = String.Format("https://{0}/rest/crm.activity.list.json", this.m_authenticator.getBitrixPortal());

                // A new collection is needed here because the activity query uses different select
                // and filter keys than the contact query.
                dict = new NameValueCollection();
                dict.Add("auth", this.m_authenticator.getAccessToken());
                dict.Add("select[0]", "ID");
                dict.Add("select[1]", "SUBJECT");
                dict.Add("select[2]", "TYPE_ID");
                dict.Add("select[3]", "COMPLETED");
                dict.Add("select[4]", "RESPONSIBLE_ID");
                dict.Add("select[5]", "DESCRIPTION");
                dict.Add("select[6]", "AUTHOR_ID");
                dict.Add("select[7]", "DEADLINE");
                dict.Add("filter[OWNER_ID]", Convert.ToString(id));
                dict.Add("filter[RESPONSIBLE_ID]", getUserId().ToString());

                JArray tasks = new JArray();

                for (;;)
                {
                    content = getBitrixContent(webAddress, dict);
                    response = Encoding.UTF8.GetString(content);
                    jo = JObject.Parse(response);
                    var arr = (JArray)jo["result"];
                    foreach (JObject element in arr)
                        tasks.Add(element);
                    if (IsNullOrEmpty(jo["next"]))
                        break;
                    dict.Remove("start");
                    dict.Add("start", (string)jo["next"]);
                }
                
                
                addTasksTypeName(tasks);
                callback.Invoke(new ContactDataAMOCRMEx(contact, tasks));
            });
        }

        /// <summary>
        /// Gathers deals linked to the contact and, when companyId is not 0, also deals linked to
        /// the company. Both sets are merged by deal ID so a deal in both appears once, with the
        /// copy from the company query winning.
        /// </summary>
        public void GetDealsStringById(int contactId, int companyId, JArrayCallback callback)
        {
            this.m_bitrixTaskQueue.Add(delegate()
            {
                string webAddress = String.Format("https://{0}/rest/crm.deal.list.json", this.m_authenticator.getBitrixPortal());
                
                var dict = new NameValueCollection();

                dict.Add("auth", this.m_authenticator.getAccessToken());
                dict.Add("select[0]", "ID");
                dict.Add("select[1]", "TITLE");
                dict.Add("select[2]", "TYPE_ID");
                dict.Add("select[3]", "STAGE_ID");
                dict.Add("select[4]", "CLOSED");
                dict.Add("select[5]", "ASSIGNED_BY_ID");
                dict.Add("select[6]", "COMMENTS");
                dict.Add("select[7]", "CREATED_BY_ID");
                dict.Add("select[8]", "CURRENCY_ID");
                dict.Add("select[9]", "OPPORTUNITY");
                dict.Add("select[10]", "DATE_CREATE");
                dict.Add("select[11]", "DATE_MODIFY");
                dict.Add("filter[CONTACT_ID]", Convert.ToString(contactId));
                dict.Add("filter[ASSIGNED_BY_ID]", getUserId().ToString());

                Dictionary<int, JObject> union = new Dictionary<int, JObject>();

                for (;;)
                {
                    var content = getBitrixContent(webAddress, dict);
                    string response = Encoding.UTF8.GetString(content);

                    JObject jo = JObject.Parse(response);
                    var arr = (JArray)jo["result"];
                    foreach (JObject element in arr)
                    {
                        if (!IsNullOrEmpty(element["ID"]))
                            union[Convert.ToInt32(element["ID"])] = element;
                    }
                    if (IsNullOrEmpty(jo["next"]))
                        break;
                    dict.Remove("start");
                    dict.Add("start", (string)jo["next"]);
                }

                if (companyId != 0)
                {                  
                    // The company query starts from a new collection, so the "start" value left
                    // over from the contact pages does not carry over.
                    dict = new NameValueCollection();
                    dict.Add("auth", this.m_authenticator.getAccessToken());
                    dict.Add("select[0]", "ID");
                    dict.Add("select[1]", "TITLE");
                    dict.Add("select[2]", "TYPE_ID");
                    dict.Add("select[3]", "STAGE_ID");
                    dict.Add("select[4]", "CLOSED");
                    dict.Add("select[5]", "ASSIGNED_BY_ID");
                    dict.Add("select[6]", "COMMENTS");
                    dict.Add("select[7]", "CREATED_BY_ID");
                    dict.Add("select[8]", "CURRENCY_ID");
                    dict.Add("select[9]", "OPPORTUNITY");
                    dict.Add("select[10]", "DATE_CREATE");
                    dict.Add("select[11]", "DATE_MODIFY");
                    dict.Add("filter[COMPANY_ID]", Convert.ToString(companyId));
                    dict.Add("filter[ASSIGNED_BY_ID]", getUserId().ToString());

                    for (;;)
                    {
                        var content = getBitrixContent(webAddress, dict);
                        string response = Encoding.UTF8.GetString(content);

                        JObject jo = JObject.Parse(response);
                        var arr = (JArray)jo["result"];
                        foreach (JObject element in arr)
                        {
                            if (!IsNullOrEmpty(element["ID"]))
                                union[Convert.ToInt32(element["ID"])] = element;
                        }
                        if (IsNullOrEmpty(jo["next"]))
                            break;
                        dict.Remove("start");
                        dict.Add("start", (string)jo["next"]);
                    }                                  
                }

                JArray deals = new JArray(union.Values);
                addDealsAdditionalInfo(deals);
                callback.Invoke(deals);
            });
        }


        /// <summary>
        /// The flag is set before the queue is closed so that a task already running ends the loop
        /// when it finishes. CompleteAdding also ends an idle wait. Any later Add on the queue
        /// throws InvalidOperationException.
        /// </summary>
        public void Finish()
        {
            this.m_stopThread = true;
            m_bitrixTaskQueue.CompleteAdding();
        }

        private ThisAddIn m_addIn;
        private Thread m_bitrixThread;
        /// <summary>
        /// Written by the calling thread and read by the worker thread, so it is volatile.
        /// </summary>
        private volatile bool m_stopThread = false;
        private BlockingCollection<VoidCallback> m_bitrixTaskQueue;

        /// <summary>
        /// Company caches in both directions, read and written only from queued tasks and therefore
        /// only by the worker thread.
        /// </summary>
        private Dictionary<int, string> m_companyNames;
        private Dictionary<string, int> m_companyIds;
        /// <summary>
        /// Becomes true only after every page of the full list has been merged, so a failed load is
        /// retried in full.
        /// </summary>
        private bool m_companiesLoaded;

        /// <summary>
        /// Cached current-user id and display name, filled by getUserInfo on first use.
        /// </summary>
        private bool m_userInfoLoaded;
        private int m_userId;
        private string m_userName;
     }
}
