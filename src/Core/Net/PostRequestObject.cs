/*
 * Bundles a web request, its call state and the string body to post, so all three travel together
 * as one object.
 */
namespace LionOfNemea.Core.Net
{
    using System.Net;

    internal class PostRequestObject
    {
        public HttpWebRequest Request;
        public CasinoClientState State;
        public string Data;
        public PostRequestObject(HttpWebRequest request, CasinoClientState state, string data)
        {
            Request = request;
            State = state;
            Data = data;
        }
    }
}
