/*
 * A WebClient that copies its Timeout property (in milliseconds) onto each request it creates.
 */
using System;
using System.Net;

namespace VisWpf.Utils
{
    class WebClientTimeout : WebClient
    {
        public WebClientTimeout(int timeout)
        {
            Timeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            // Timeout is read when each request is created, so a changed value applies from the
            // next request on.
            var request = base.GetWebRequest(address);
            request.Timeout = Timeout;
            return request;
        }

        public int Timeout { get; set; }
    }
}
