/*
 * Holds the bookkeeping for one call: method name, web request and completion callback.
 * CreateResponse starts a response stamped with that method name.
 */
namespace LionOfNemea.Core.Net
{
    using System;
    using System.Net;

    internal class CasinoClientState
    {
        public int dwUser = -1;
        public string methodName;
        public HttpWebRequest request;
        public Action<CasinoClientResponse> callback;

        public CasinoClientResponse CreateResponse()
        {
            var response = new CasinoClientResponse();
            response.methodName = methodName;

            return response;
        }
    }
}
