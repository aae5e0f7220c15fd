/*
 * Extends WebClient so that every HTTP request it makes shares one cookie container. Cookies set
 * by earlier responses are sent again on later calls, and ClearCookies starts over with an empty
 * container.
 */
using System;
using System.Net;

namespace OutlookContactsParser
{
    [System.ComponentModel.DesignerCategory("")]
    public class CookieAwareWebClient : WebClient
    {
        private CookieContainer m_container = new CookieContainer();

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            var httpRequest = request as HttpWebRequest;
            if (httpRequest != null)
            {
                // The container is attached on every call because a new request object is created
                // each time. Requests that are not HTTP go out without cookies.
                httpRequest.CookieContainer = m_container;
            }
            return request;
        }

        public void ClearCookies()
        {
            m_container = new CookieContainer();
        }

        internal void CloseConnection(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            var httpRequest = request as HttpWebRequest;
            httpRequest.KeepAlive = false;
            System.Console.WriteLine(httpRequest.Headers);
            try
            {
                WebResponse response = httpRequest.GetResponse();
                response.Close();
            }
            catch
            {
            }
        }
    }
}
