/*
 * Wraps the CRM's web API: OAuth sign-in and token refresh, lookups of contacts, deals and tasks,
 * and creation of contacts linked to a company. Public lookup and create methods only add a
 * closure to _taskQueue. A single worker thread started by the constructor runs these closures one
 * at a time, skips them while the licence isn't active, and logs failures instead of propagating
 * them, so results reach callers only through callbacks. Every request shares one web client wb,
 * whose Authorization header MakeOAuthRequest sets, along with the field ids and status names
 * loaded by GetAccountInfo. A static timer runs the refresh path, and the request helpers refresh
 * the token and retry on HTTP protocol errors.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Xml.Linq;
using System.CodeDom;
using System.Timers;


namespace OutlookContactsParser
{
	public partial class AmoCRM
	{
		/// <summary>
		/// Outcome of a sign-in or token call; Error is filled only when State is InValid and the
		/// two-argument constructor supplied an HTTP status.
		/// </summary>
		public sealed class AuthenticationResult
		{
			public enum ResultState
			{
				Valid,
				InValid,
				NoData,
				Undefined
			}

			/// <summary>
			/// Maps statusCode to a message only for InValid; any other state leaves Error null.
			/// Example: InValid with Unauthorized picks the credentials message, while NotFound
			/// falls to the default connection message.
			/// </summary>
			public AuthenticationResult(ResultState state, System.Net.HttpStatusCode statusCode)
			{
				State = state;
				if (State == ResultState.InValid)
				{
					setErrorFromStatusCode(statusCode);
				}
			}

			/// <summary>
			/// Used where no HTTP status is known, so Error stays null even for InValid.
			/// </summary>
			public AuthenticationResult(ResultState state)
			{
				State = state;
			}

			public ResultState State { get; private set; }
			public string Error { get; private set; }

			private void setErrorFromStatusCode(System.Net.HttpStatusCode statusCode)
			{
				switch (statusCode)
				{
					case System.Net.HttpStatusCode.BadRequest:
						Error = "Неправильно задан аккаунт";
						break;
					case System.Net.HttpStatusCode.Unauthorized:
						Error = "Неправильно задано имя пользователя или пароль";
						break;
					default:
						Error = "Ошибка HTTP подключения к CRM";
						break;
				}
			}
		}

		public const string SERVER_URL = "http://addin-vendor.example";

		private const string CLIENT_ID = "YOUR_CLIENT_ID";
		private const string CLIENT_SECRET = "YOUR_CLIENT_SECRET";
		private const string CLIENT_REDIRECT_URL = "http://addin-vendor.example/amocrm-oauth";

		/// <summary>
		/// Shared by every request helper; MakeOAuthRequest puts the bearer header on it, so API
		/// calls carry a token only after a sign-in or refresh has returned one.
		/// </summary>
		private ThisAddIn _parent;
		private CookieAwareWebClient wb;
		private System.Threading.Thread _thread;
		/// <summary>
		/// Closures run in order by HandleTasks on _thread; Finish closes the queue to further
		/// adds.
		/// </summary>
		private BlockingCollection<VoidCallback> _taskQueue;
		/// <summary>
		/// Held by each queued task and by the refresh timer's handler, so the two never use wb
		/// and the account dictionaries at once.
		/// </summary>
		private readonly object requestLock = new object();
		/// <summary>
		/// Checked after each task, so HandleTasks leaves without draining what is still queued.
		/// </summary>
		private volatile bool need_stop;
		/// <summary>
		/// Status id to name for the first pipeline, filled by GetAccountInfo and passed to deal
		/// callbacks as this live dictionary.
		/// </summary>
		private Dictionary<int, string> deals_statuses;
		public Dictionary<int, string> phones_types;
		private Dictionary<int, string> amocrm_users;
		/// <summary>
		/// These ids are kept as strings and turned into numbers with int.Parse when AddUser builds
		/// fields; each stays null until GetAccountInfo finds the matching field.
		/// </summary>
		private String phone_field_id;
		private String phone_default_enum_id;
		private String email_field_id;
		private String email_default_enum_id;
		private int current_user_id;
		private String position_field_id;
		public string AccessToken { get; private set; }
		public string RefreshToken { get; private set; }
		public int ExpiresSeconds { get; private set; }
		/// <summary>
		/// The two most recent request lines, kept so HandleTasks can log them when a request
		/// fails.
		/// </summary>
		private String lastRequest, prevLastRequest;

		/// <summary>
		/// Static, so every instance shares one timer and StartRefreshTimer replaces whichever
		/// timer was running.
		/// </summary>
		private static System.Timers.Timer refreshTimer;

		public AmoCRM(ThisAddIn parent)
		{
			deals_statuses = new Dictionary<int, string>();
			phones_types = new Dictionary<int, string>();
			amocrm_users = new Dictionary<int, string>();
			_parent = parent;
			wb = new CookieAwareWebClient();
			// A null proxy makes wb connect directly instead of through the system proxy.
			wb.Proxy = null;

			_taskQueue = new BlockingCollection<VoidCallback>();
			// The worker starts at once and blocks on the empty queue; it is a foreground thread,
			// so Finish must be called before the process can exit.
			_thread = new Thread(HandleTasks);
			_thread.Start();
			AccessToken = "";
			RefreshToken = "";
			ExpiresSeconds = -1;
		}

		/// <summary>
		/// CompleteAdding ends the consuming loop once the queue is empty, and need_stop makes it
		/// leave right after the task in progress; any later Add on the queue throws
		/// InvalidOperationException.
		/// </summary>
		public void Finish()
		{
			need_stop = true;
			_taskQueue.CompleteAdding();
		}

		private void HandleTasks()
		{
			foreach (VoidCallback task in _taskQueue.GetConsumingEnumerable())
			{
				try
				{
					// Unlicensed tasks are dropped, not requeued, so their callbacks never fire.
					if (NotLicensed())
					{
						continue;
					}
					// The refresh timer takes the same lock, so it waits for this task.
					lock (requestLock)
					{
						task();
					}
				}
				catch (System.Net.WebException e)
				{
					// Logs the last two requests together with the exception, then writes the
					// status and body of the server's reply to the console when there is one.
					using (WebResponse response = e.Response)
					{
                        System.Console.WriteLine("Last request is: " + lastRequest);
                        System.Console.WriteLine("2 requests ago was: " + prevLastRequest);
                        String message = String.Format("last requests:{0}\n{1}\n webException:{2}, response is {3}", prevLastRequest, lastRequest, e, response);
                        Utils.LogException(message);

						if (response != null)
						{
							var httpResponse = (HttpWebResponse)response;
							Console.WriteLine("Error code: {0}", httpResponse.StatusCode);
							using (Stream data = response.GetResponseStream())
							using (var reader = new StreamReader(data))
							{
								string text = reader.ReadToEnd();
								Console.WriteLine(text);
							}
						}
					}
				}
				catch (Exception e)
				{
					// Any other failure, including JSON parsing errors, is logged and the loop
					// moves on; the failing task's callback is not invoked.
					Console.WriteLine(e.ToString());
					Utils.LogException(e.ToString());
				}

				if (need_stop)
					break;
			}
		}

		private bool NotLicensed()
		{
			// Asked again for every task, so a licence change takes effect from the next queued
			// task.
			if (_parent.GetLicense() == ThisAddIn.LicenseState.Active)
				return false;
			return true;
		}

		/// <summary>
		/// Posts the login and hash as a form with cookies cleared, so the session cookie comes
		/// from this call alone, and reads the reply as XML. State is Valid only when root/auth
		/// holds the text true. GetAccountInfo is then queued rather than called, so it runs after
		/// the current queue task. No status code is passed, so Error stays null.
		/// </summary>
		private AuthenticationResult AuthenticateInternal(String crmAccount, String username, String hash)
		{
			var server = new Uri("https://" + crmAccount + ".amocrm.ru");
			var authURL = new Uri(server, "/private/api/auth.php");

			var values = new NameValueCollection();
			values["USER_LOGIN"] = username;
			values["USER_HASH"] = hash;

			wb.ClearCookies();
			var response = wb.UploadValues(authURL, values);
			var xml = Encoding.UTF8.GetString(response);

			var xdoc = XDocument.Parse(xml);
			var authResult = (from root in xdoc.Elements("root")
							from auth in root.Elements("auth")
							select auth.Value).FirstOrDefault();
			AuthenticationResult.ResultState state = AuthenticationResult.ResultState.InValid;
			if (authResult == "true")
			{
				state = AuthenticationResult.ResultState.Valid;
				_taskQueue.Add(GetAccountInfo);
			}
			return new AuthenticationResult(state);
		}

		/// <summary>
		/// Posts a JSON body to a token endpoint with its own WebClient, so a failing call leaves
		/// wb's headers alone. On success it stores the tokens and expiry, puts the bearer header
		/// on wb, saves the access and refresh tokens in the UserName and Password settings, and
		/// rearms the refresh timer. An empty access token returns InValid before anything else is
		/// stored.
		/// </summary>
		private AuthenticationResult MakeOAuthRequest(Uri url, String postData) 
		{
			var wc = new WebClient();

			wc.Headers.Add("Accept", "application/json");
			wc.Headers.Add("Content-Type", "application/json");

			var response = wc.UploadData(url, "POST", Encoding.Default.GetBytes(postData));
			var json = Encoding.UTF8.GetString(response);
			JObject jObject = JObject.Parse(json);
			AccessToken = jObject["access_token"].ToString();
			if (string.IsNullOrEmpty(AccessToken)) {
				return new AuthenticationResult(AuthenticationResult.ResultState.InValid);
			}
			RefreshToken = jObject["refresh_token"].ToString();
			int expiresSeconds = 0;
			// ExpiresSeconds keeps its earlier value when expires_in isn't an integer.
			if (int.TryParse(jObject["expires_in"].ToString(), out expiresSeconds))
			{
				ExpiresSeconds = expiresSeconds;
			}
			wb.Headers["Authorization"] = "Bearer " + AccessToken;

			Properties.Settings.Default.UserName = AccessToken;
			Properties.Settings.Default.Password = RefreshToken;
			Properties.Settings.Default.Save();
			Properties.Settings.Default.Reload();
			StartRefreshTimer();

			return new AuthenticationResult(AuthenticationResult.ResultState.Valid);
		}

		/// <summary>
		/// Exchanges an authorization code for tokens. On success it records the account name in
		/// settings and loads account data synchronously on the caller's thread, which the queued
		/// lookups depend on.
		/// </summary>
		private AuthenticationResult OAuthInternal(String crmAccount, String code)
		{
			var authURL = new Uri("https://" + crmAccount + ".amocrm.ru/oauth2/access_token");

			StringBuilder postData_sb = new StringBuilder();
			postData_sb.Append("{\"client_id\": \"" + CLIENT_ID + "\",");
			postData_sb.Append("\"client_secret\": \"" + CLIENT_SECRET + "\",");
			postData_sb.Append("\"grant_type\": \"authorization_code\",");
			postData_sb.Append("\"code\": \"" + code + "\",");
			postData_sb.Append("\"redirect_uri\": \"" + CLIENT_REDIRECT_URL + "\"}");
			var ret = MakeOAuthRequest(authURL, postData_sb.ToString());
			if (ret.State.Equals(AuthenticationResult.ResultState.Valid))
			{
				Properties.Settings.Default.CRMAccount = crmAccount;
				GetAccountInfo();
			}
			return ret;
		}

		/// <summary>
		/// Same exchange with grant_type refresh_token. StartRefreshTimer is called here even when
		/// MakeOAuthRequest returned InValid without arming it, so a refresh that failed without
		/// throwing is tried again at the next interval.
		/// </summary>
		private AuthenticationResult OAuthRefreshTokenInternal(String crmAccount, String refreshToken)
		{
			var authURL = new Uri("https://" + crmAccount + ".amocrm.ru/oauth2/access_token");

			StringBuilder postData_sb = new StringBuilder();
			postData_sb.Append("{\"client_id\": \"" + CLIENT_ID + "\",");
			postData_sb.Append("\"client_secret\": \"" + CLIENT_SECRET + "\",");
			postData_sb.Append("\"grant_type\": \"refresh_token\",");
			postData_sb.Append("\"refresh_token\": \"" + refreshToken + "\",");
			postData_sb.Append("\"redirect_uri\": \"" + CLIENT_REDIRECT_URL + "\"}");
			var ret = MakeOAuthRequest(authURL, postData_sb.ToString());
			if (ret.State.Equals(AuthenticationResult.ResultState.Valid))
			{
				Properties.Settings.Default.CRMAccount = crmAccount;
				GetAccountInfo();
			}
			StartRefreshTimer();
			return ret;
		}

		/// <summary>
		/// Arms a refresh ExpiresSeconds minus 86340 seconds ahead and writes any raised value back
		/// into ExpiresSeconds. Example: expires_in 86400 gives 60000 ms, while expires_in 3600 is
		/// below 86340, is raised to 86341, and gives 1000 ms.
		/// </summary>
		private void StartRefreshTimer()
		{
			int delta = 86340;
			if (refreshTimer != null)
			{
				refreshTimer.Stop();
			}
			if (ExpiresSeconds < delta)
			{
				ExpiresSeconds = delta + 1;
			}
			refreshTimer = new System.Timers.Timer((ExpiresSeconds - delta) * 1000);
			refreshTimer.Elapsed += refreshTimer_Elapsed;
			refreshTimer.Start();
		}

		private void refreshTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// The handler runs on a thread-pool thread, not the task queue, and stops the timer
			// first so it fires once per arming. It holds requestLock, so it never runs
			// beside a queued request on the shared web client and dictionaries. A refresh that
			// throws arms the timer again, so it is tried at the next interval.
			refreshTimer.Stop();
			lock (requestLock)
			{
				try
				{
					OAuthRefreshTokenInternal(Properties.Settings.Default.CRMAccount, RefreshToken);
				}
				catch (System.Exception)
				{
					StartRefreshTimer();
				}
			}
		}

		/// <summary>
		/// Never throws. Protocol errors carry the server's HTTP status into the result, other
		/// network failures are reported as NotFound, and any other exception as BadRequest, which
		/// selects the message AuthenticationResult shows.
		/// </summary>
		public AuthenticationResult OAuth(String crmAccount, String code)
		{
			try
			{
                return OAuthInternal(crmAccount, code);
			}
			catch (System.Net.WebException e)
			{
				if (e.Status == WebExceptionStatus.ProtocolError)
					return new AuthenticationResult(AuthenticationResult.ResultState.InValid, ((System.Net.HttpWebResponse)e.Response).StatusCode);
				else
					return new AuthenticationResult(AuthenticationResult.ResultState.InValid, System.Net.HttpStatusCode.NotFound);
			}
			catch (System.Exception)
			{
				return new AuthenticationResult(AuthenticationResult.ResultState.InValid, System.Net.HttpStatusCode.BadRequest);
			}
		}

		/// <summary>
		/// Same error mapping as OAuth, wrapped around the refresh exchange.
		/// </summary>
		public AuthenticationResult OAuthRefreshToken(String crmAccount, String refreshToken)
		{
			try
			{
				return OAuthRefreshTokenInternal(crmAccount, refreshToken);
			}
			catch (System.Net.WebException e)
			{
				if (e.Status == WebExceptionStatus.ProtocolError)
					return new AuthenticationResult(AuthenticationResult.ResultState.InValid, ((System.Net.HttpWebResponse)e.Response).StatusCode);
				else
					return new AuthenticationResult(AuthenticationResult.ResultState.InValid, System.Net.HttpStatusCode.NotFound);
			}
			catch (System.Exception)
			{
				return new AuthenticationResult(AuthenticationResult.ResultState.InValid, System.Net.HttpStatusCode.BadRequest);
			}
		}

		/// <summary>
		/// The three request helpers record the request line for error logs, then go through
		/// DownloadUniversal for the retry handling.
		/// </summary>
		private byte[] UploadValues(Uri address, NameValueCollection data)
		{
			prevLastRequest = lastRequest;
			lastRequest = "POST " + address;
			return DownloadUniversal(address, () => wb.UploadValues(address, data));
		}

		private byte[] UploadData(Uri address, byte[] data, int retryCount = 0)
		{
			prevLastRequest = lastRequest;
			lastRequest = "POST " + address;
			return DownloadUniversal(address, () => wb.UploadData(address, data));
		}

		private byte[] DownloadUri(Uri address)
		{
            prevLastRequest = lastRequest;
			lastRequest = "GET " + address;
			return DownloadUniversal(address, () => wb.DownloadData(address));
		}

		/// <summary>
		/// Runs func and returns its bytes, calling wb.CloseConnection for the address when the
		/// body is empty. After a protocol error it refreshes the token with the stored account and
		/// the refresh token kept in the Password setting. Retries happen at retryCount 0, 1 and
		/// 2, and a failure at 3 is rethrown, so there are at most four attempts. Other web errors
		/// are rethrown at once.
		/// </summary>
		private byte[] DownloadUniversal(Uri address, Func<byte[]> func, int retryCount = 0)
		{
			try
			{
				var response = func.Invoke();
				if (response.Length == 0)
				{
					wb.CloseConnection(address);
				}
				return response;
			}
			catch (System.Net.WebException e)
			{
				// Ошибка WEB запроса. Вероятно у нас сбросилась авторизация. Авторизуемся еще раз.
				if (e.Status == WebExceptionStatus.ProtocolError)
				{
					var settings = Properties.Settings.Default;
					OAuthRefreshToken(settings.CRMAccount, settings.Password);

					// Пробуем отправить запрос еще раз
					if (retryCount < 3)
					{
						return DownloadUniversal(address, func, retryCount + 1);
					}
					else
						throw;
				}
				else
					throw;
			}
		}

		/// <summary>
		/// Runs a free-text query on the e-mail against the older JSON list endpoint. It calls wb
		/// directly, so this request is neither retried nor recorded in lastRequest. An empty body
		/// gives the callback an empty array.
		/// </summary>
		public void GetDealsStringByEmail(string email, string id, DoubleTextAndDictionaryCallback callback)
		{
			_taskQueue.Add(delegate ()
			{
				var server = new Uri("https://" + Properties.Settings.Default.CRMAccount + ".amocrm.ru");
				var url = new Uri(server, "/private/api/v2/json/leads/list?" + "query=" + UrlEncode(email));
				var response = wb.DownloadData(url);

				var json = Encoding.UTF8.GetString(response);
				if (json.Length == 0)
				{
					callback.Invoke(new JArray(), amocrm_users, deals_statuses);
					return;
				}
				JObject jObject = JObject.Parse(json);
				JArray jArray = (JArray)jObject["response"]["leads"];
				callback.Invoke(jArray, amocrm_users, deals_statuses);
			});
		}

		/// <summary>
		/// ids is JSON array text. Null or the exact text [] calls back at once on the caller's
		/// thread with an empty array, skipping the queue and the licence check. Example: [12,34]
		/// becomes filter[id][]=12&amp;filter[id][]=34.
		/// </summary>
		public void GetDealsStringByLeadsId(string ids, DoubleTextAndDictionaryCallback callback) 
		{
			if (ids == null || ids == "[]") 
			{
				JArray jArray = new JArray();
				callback.Invoke(jArray, amocrm_users, deals_statuses);
				return;
			}
			_taskQueue.Add(delegate ()
			{
				var server = new Uri("https://" + Properties.Settings.Default.CRMAccount + ".amocrm.ru");
				JArray jArray_ids = JArray.Parse(ids);
				string filter_string = string.Join("&", jArray_ids.Select(a => "filter[id][]=" + UrlEncode(a.ToString())));
				var url = new Uri(server, "/api/v4/leads?" + filter_string);
				var response = DownloadUri(url);

				var json = Encoding.UTF8.GetString(response);
				if (json.Length == 0)
				{
					callback.Invoke(new JArray(), amocrm_users, deals_statuses);
					return;
				}
				JObject jObject = JObject.Parse(json);
				JArray jArray = (JArray)jObject["_embedded"]["leads"];
				callback.Invoke(jArray, amocrm_users, deals_statuses);
			});
		}

		/// <summary>
		/// Loads tasks for every deal of contact and parses them into it in place on the queue
		/// thread. With no deals nothing is requested, since the filter would then name no lead.
		/// </summary>
		public void GetTasksAssociatedToDeals(ContactDataAMOCRMEx contact)
		{
			_taskQueue.Add(delegate () 
			{
				if (contact.Deals.Count == 0)
					return;
				var server = new Uri("https://" + Properties.Settings.Default.CRMAccount + ".amocrm.ru");

				string filter_string = "filter[entity_type]=leads&" + string.Join("&", contact.Deals.Select(deal => "filter[entity_id][]=" + deal.Id.ToString()));
				var url = new Uri(server, "/api/v4/tasks?" + filter_string);
				var response = DownloadUri(url);

				var json = Encoding.UTF8.GetString(response);
				// A leading char '\uFEFF' is dropped before the body is parsed; the later reads do
				// the same.
				if (json.Length > 0 && json[0] == '\uFEFF')
				{
					json = json.Substring(1);
				}
				contact.ParseTasks(json);
			});
		}

		/// <summary>
		/// Looks up each non-empty address separately and merges the hits into one JSON array
		/// string for the callback. The filter field comes from email_field_id, so GetAccountInfo
		/// must have run first.
		/// </summary>
		public void GetClientStringByEmails(IEnumerable<string> emails, TextCallback callback)
		{
			_taskQueue.Add(delegate ()
			{
				var server = new Uri("https://" + Properties.Settings.Default.CRMAccount + ".amocrm.ru");
				var urlContacts = new Uri(server, "/api/v4/contacts");
				JArray jArray = new JArray();
				foreach (string email in emails)
				{
					if (email == null || email == "")
						continue;

					string query = "";
					string[] emailParts = email.Split('@');
					if (emailParts.Length > 0)
					{
						query = "?with=leads&filter[custom_fields_values]["+ email_field_id + "][]=" + UrlEncode(emailParts[0]);
					}
					// query begins with ?, so resolving it against urlContacts keeps
					// /api/v4/contacts and only sets the query.
					var searchUrl = new Uri(urlContacts, query);
					var response = DownloadUri(searchUrl);

					var json = Encoding.UTF8.GetString(response);
					if (json.Length > 0 && json[0] == '\uFEFF')
					{
						json = json.Substring(1);
					}

					JArray matches = XMLContactParser.GetContactsWithEmailtoJArray(json, email);
					jArray = XMLContactParser.UnionContactsList(jArray, matches);
				}
				callback.Invoke(jArray.ToString());
			});
		}

		/// <summary>
		/// Builds a PHP serialized string whose length is the UTF-8 byte count, not the character
		/// count: a four-letter Cyrillic word gives 8 bytes, so s:8 precedes it. The round trip
		/// through UTF-8 leaves the text itself unchanged.
		/// </summary>
		String ToPHP(string s)
		{
			byte[] bytes = Encoding.Unicode.GetBytes(s);
			bytes = System.Text.Encoding.Convert(Encoding.Unicode, Encoding.UTF8, bytes);
			s = Encoding.UTF8.GetString(bytes);
			return string.Format("s:{1}:\"{0}\"", s, bytes.Length);
		}

		/// <summary>
		/// Creates one contact owned by current_user_id, with position, e-mail and phone added only
		/// when both the value and its field id are known. If company_name is non-empty, a company
		/// is looked up by name and created when none is returned, then the contact is linked to
		/// it. on_finish runs only when every step succeeds; otherwise HandleTasks logs the
		/// failure.
		/// </summary>
		public void AddUser(string name, string email, string position, string company_name, string phone, VoidCallback on_finish)
		{
			_taskQueue.Add(delegate () 
			{
				var server = new Uri("https://" + Properties.Settings.Default.CRMAccount + ".amocrm.ru");
				var url = new Uri(server, "/api/v4/contacts");
				JObject json_object = new JObject();
				json_object["name"] = name;
				JArray custom_fields = new JArray();
				if (position != null && position_field_id != null && position.Length > 0)
				{

					JObject position_object = new JObject();
					position_object["field_id"] = int.Parse(position_field_id);
					JObject position_item = new JObject();
					position_item["value"] = position;
					position_object["values"] = new JArray();
					((JArray)position_object["values"]).Add(position_item);
					custom_fields.Add(position_object);
				}
				if (email != null && email_field_id != null && email.Length > 0)
				{
					JObject email_object = new JObject();
					email_object["field_id"] = int.Parse(email_field_id);
					JObject email_item = new JObject();
					email_item["value"] = email;
					// The enum id defaults to the first enum GetAccountInfo found for the field.
					if (email_default_enum_id != null)
					{
						email_item["enum_id"] = int.Parse(email_default_enum_id);
					}
					email_object["values"] = new JArray();
					((JArray)email_object["values"]).Add(email_item);
					custom_fields.Add(email_object);
				}
				if (phone != null && phone_field_id != null && phone.Length > 0)
				{
					JObject phone_object = new JObject();
					phone_object["field_id"] = int.Parse(phone_field_id);
					JObject phone_item = new JObject();
					phone_item["value"] = phone;
					if (phone_default_enum_id != null)
					{
						phone_item["enum_id"] = int.Parse(phone_default_enum_id);
					}
					phone_object["values"] = new JArray();
					((JArray)phone_object["values"]).Add(phone_item);
					custom_fields.Add(phone_object);
				}

				json_object["custom_fields_values"] = custom_fields;
				// Zero until GetAccountInfo has succeeded once.
				json_object["responsible_user_id"] = current_user_id;

				JArray postJson = new JArray();
				postJson.Add(json_object);

				var response = UploadData(url, Encoding.UTF8.GetBytes(postJson.ToString()));
				var json = Encoding.UTF8.GetString(response);
				
				JObject jObject = JObject.Parse(json);
				// The API answers in batches; the single contact posted is at index 0, and its id
				// is used for the link.
				JObject object_contact = (JObject)jObject["_embedded"]["contacts"][0];
				if (company_name.Length != 0)
				{
					JObject existingCompany = GetCompanyInfoByName(company_name, server);
					if (existingCompany == null)
					{
						existingCompany = CreateCompany(company_name, server);
					}
					var url_link = new Uri(server, "/api/v4/contacts/" + object_contact["id"] + "/link");

					JArray to_post = new JArray();
					JObject to_post_object = new JObject();
					to_post_object["to_entity_id"] = existingCompany["id"];
					to_post_object["to_entity_type"] = "companies";
					to_post.Add(to_post_object);
					UploadData(url_link, Encoding.UTF8.GetBytes(to_post.ToString()));
				}
				on_finish.Invoke();
			});
		}

		/// <summary>
		/// Runs synchronously on the caller's thread, outside the queue and the licence check; an
		/// empty body gives null.
		/// </summary>
		public JObject GetCompanyInfo(string companyId, Uri amocrmUrl)
		{
			var companyUrl = new Uri(amocrmUrl, "/api/v4/companies/" + companyId);
			var response = DownloadUri(companyUrl);
			var json = Encoding.UTF8.GetString(response);
			if (json != "")
				return JObject.Parse(json);
			else
				return null;
		}

		/// <summary>
		/// Returns the first company the name filter yields, or null for an empty body.
		/// </summary>
		private JObject GetCompanyInfoByName(string companyName, Uri amocrmUrl)
		{
			var companiesUrl = new Uri(amocrmUrl, "/api/v4/companies?filter[name]=" + UrlEncode(companyName));
			var response = DownloadUri(companiesUrl);
			var json = Encoding.UTF8.GetString(response);
			if (json != "")
			{
				JObject jObject = JObject.Parse(json);
				if (jObject["_embedded"]["companies"][0] != null)
				{
					return (JObject)jObject["_embedded"]["companies"][0];
				}
			}
			return null;
		}

		/// <summary>
		/// Posts a one-element batch and returns the created company from the reply; AddUser links
		/// the contact to its id.
		/// </summary>
		private JObject CreateCompany(string companyName, Uri amocrmUrl)
		{
			var companiesUrl = new Uri(amocrmUrl, "/api/v4/companies");
			JArray postJson = new JArray();
			JObject json_object = new JObject();
			json_object["name"] = companyName;
			postJson.Add(json_object);
			var response = UploadData(companiesUrl, Encoding.UTF8.GetBytes(postJson.ToString()));
			var json = Encoding.UTF8.GetString(response);
			JObject jObject = JObject.Parse(json);
			return (JObject)jObject["_embedded"]["companies"][0];
		}

		/// <summary>
		/// Posts the id to the form-based detail endpoint and passes the parsed contact string to
		/// the callback.
		/// </summary>
		public void GetDetailedClientByID(int id, TextCallback callback)
		{
			_taskQueue.Add(delegate ()
			{
				var server = new Uri("https://" + Properties.Settings.Default.CRMAccount + ".amocrm.ru");
				var urlContactsDetail = new Uri(server, "/private/api/contact_detail.php");
				var values = new NameValueCollection();
				values["ID"] = id.ToString();

				var response = UploadValues(urlContactsDetail, values);
				var json = Encoding.UTF8.GetString(response);
				if (json.Length > 0 && json[0] == '\uFEFF')
				{
					json = json.Substring(1);
				}
				callback.Invoke(XMLContactParser.GetContactFromRoot(json));
			});
		}

		/// <summary>
		/// Fetches the contact with its deals, then its own tasks in a second request, and calls
		/// back with both combined. A contact that can't be parsed calls back with null and skips
		/// the task request.
		/// </summary>
		public void GetDetailedClientByID(int id, DetailedContactCallback callback)
		{
			_taskQueue.Add(() =>
			{
				var server = new Uri("https://" + Properties.Settings.Default.CRMAccount + ".amocrm.ru");
				var urlContactsDetail = new Uri(server, "/api/v4/contacts/" + id.ToString() + "?with=leads");
				var urlContactsPath = new Uri(urlContactsDetail, "");
				var response = DownloadUri(urlContactsPath);
				var json = Encoding.UTF8.GetString(response);
				if (json.Length > 0 && json[0] == '\uFEFF')
				{
					json = json.Substring(1);
				}
				var contact = XMLContactParser.GetContactFromRootJson(json, phones_types, this);
				if (contact == null)
				{
					callback.Invoke(null);
					return;
				}
				var contactEx = new ContactDataAMOCRMEx(contact);
				var url = new Uri(server, "/api/v4/tasks?filter[entity_type]=contacts&filter[entity_id]=" + id.ToString());
				response = DownloadUri(url);

				json = Encoding.UTF8.GetString(response);
				if (json.Length > 0 && json[0] == '\uFEFF')
				{
					json = json.Substring(1);
				}
				contactEx.ParseTasks(json);

				callback.Invoke(contactEx);
			});
		}

		private string UrlEncode(string p)
		{
			// Percent-encodes reserved characters, so an @ or & inside a value cannot split the
			// query.
			return Uri.EscapeDataString(p);
		}

		/// <summary>
		/// Loads the per-account data the other methods read: status names of the first pipeline
		/// only, the POSITION, PHONE and EMAIL field ids with phone type names and default enum
		/// ids, and the signed-in user id. Failures are logged, not thrown, so a failure part-way
		/// leaves the later values unset or from an earlier load.
		/// </summary>
		private void GetAccountInfo()
		{
			try
			{
				var server = new Uri("https://" + Properties.Settings.Default.CRMAccount + ".amocrm.ru");
				var url = new Uri(server, "/api/v4/leads/pipelines");
				var response = DownloadUri(url);
				var json = Encoding.UTF8.GetString(response);
				JObject jObject = JObject.Parse(json);
				JArray jArray = (JArray)jObject["_embedded"]["pipelines"];
				JObject pipeline = (JObject)jArray.First();
				JArray pipeline_statuses = (JArray)pipeline["_embedded"]["statuses"];
				deals_statuses.Clear();
				foreach (JObject status in pipeline_statuses.Children<JObject>())
				{
					String name = status["name"].ToString();
					String status_id = status["id"].ToString();
					deals_statuses[Convert.ToInt32(status_id)] = name;
				}
				// Получение ID поля "Должность" (код POSITION) и телефонов тоже
				position_field_id = phone_field_id = email_field_id = null;
				// Only the three field ids are reset; the default enum ids and phones_types keep
				// their previous values when the matching field now has no enums.
				url = new Uri(server, "/api/v4/contacts/custom_fields");
				response = DownloadUri(url);
				json = Encoding.UTF8.GetString(response);
				jObject = JObject.Parse(json);
				var customFields = (JArray)jObject["_embedded"]["custom_fields"];
				foreach (JObject customField in customFields.Children<JObject>())
				{
					if (customField["code"] != null && customField["id"] != null)
					{
						if (customField["code"].ToString() == "POSITION")
						{
							position_field_id = customField["id"].ToString();
						}
						if (customField["code"].ToString() == "PHONE")
						{
							phone_field_id = customField["id"].ToString();
							if (customField["enums"] != null)
							{
								var phones_enums = (JArray)customField["enums"];
								phones_types.Clear();
								// The first listed enum becomes the default type for new phone
								// numbers.
								phone_default_enum_id = phones_enums[0]["id"].ToString();
								foreach (JObject phone_info in phones_enums)
								{
									phones_types[int.Parse(phone_info["id"].ToString())] = phone_info["value"].ToString();
								}
							}
						}
						if (customField["code"].ToString() == "EMAIL")
						{
							email_field_id = customField["id"].ToString();
							if (customField["enums"] != null)
							{
								var emails_enums = (JArray)customField["enums"];
								email_default_enum_id = emails_enums[0]["id"].ToString();
							}
						}
					}
				}
				url = new Uri(server, "/api/v4/account");
				response = DownloadUri(url);
				json = Encoding.UTF8.GetString(response);
				jObject = JObject.Parse(json);
				current_user_id = int.Parse(jObject["current_user_id"].ToString());
			}
			catch (Exception e)
			{
				Utils.LogException(e.ToString());
			}
		}
	}
}
