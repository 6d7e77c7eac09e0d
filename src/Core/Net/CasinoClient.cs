/*
 * Sends requests to the casino server without blocking. Each public call turns into a Post with a
 * fixed method name, and the body is written and the answer read in two chained asynchronous
 * callbacks, so the result reaches the caller only through its callback. A CasinoClientState made
 * per call carries the request, method name, user and callback from Post through WriteRequest to
 * ReadResponse. A failure after the request has started ends in a callback whose response has
 * ErrorCode NetworkError. A failure before that makes Post return false, and no callback runs.
 */
namespace LionOfNemea.Core.Net
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;

    /// <summary>
    /// Calls the casino server: each call posts its method and arguments, encoded by SecurityHelper,
    /// to server/method, and hands the answer's "key=value" lines as a CasinoClientResponse to the
    /// callback. A call that fails on the way answers with ErrorCode -1.
    /// </summary>
    public class CasinoClient : ICasinoClient
    {
        public const int NetworkError = -1;

        private readonly string server;

        public CasinoClient(string server)
        {
            this.server = server.EndsWith("/") ? server : server + "/";
        }

        #region ICasinoClient Members

        public bool QueryRandom(int min, int max, int num, int user, Action<CasinoClientResponse> response)
        {
            // The user goes in twice: once as a query argument and once into the state that
            // travels with the request.
            return Post("queryrandom", user, response, "min", min, "max", max, "num", num, "user", user);
        }

        public bool ApiLogin(string userID, string userName, string culture, Action<CasinoClientResponse> response)
        {
            // The account calls carry no user number, so their state holds -1.
            return Post("apilogin", -1, response, "userid", userID, "username", userName, "culture", culture);
        }

        public bool ApiUpdateCredits(string userID, int credits, Action<CasinoClientResponse> response)
        {
            return Post("apiupdatecredits", -1, response, "userid", userID, "credits", credits);
        }

        public bool ApiLogPurchase(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response)
        {
            return Post("apilogpurchase", -1, response, "userid", userID, "productid", productID, "appid", appID, "receipt", receipt);
        }

        public bool ApiLogPurchase2(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response)
        {
            return Post("apilogpurchase2", -1, response, "userid", userID, "productid", productID, "appid", appID, "receipt", receipt);
        }

        public bool ApiUpdateUnlocked(string userID, string unlocked, Action<CasinoClientResponse> response)
        {
            return Post("apiupdateunlocked", -1, response, "userid", userID, "unlocked", unlocked);
        }

        public bool ApiUpdateWait(string userID, int waitState, Action<CasinoClientResponse> response)
        {
            return Post("apiupdatewait", -1, response, "userid", userID, "waitstate", waitState);
        }

        #endregion

        #region Request

        /// <summary>
        /// Starts the post of "name=value&amp;..." (values escaped, then the whole encrypted); false if it could not start.
        /// </summary>
        private bool Post(string methodName, int user, Action<CasinoClientResponse> callback, params object[] args)
        {
            var query = new StringBuilder();
            // Arguments come as name/value pairs, and a last name without a value is dropped; for
            // ("min", 1, "max", 6) the query is "min=1&max=6". Only the values are escaped, and
            // the names go in as they are.
            for (int i = 0; i + 1 < args.Length; i += 2)
                query.Append(i == 0 ? "" : "&").Append(args[i]).Append('=').Append(Uri.EscapeDataString(Convert.ToString(args[i + 1]) ?? ""));
            try
            {
                // A failure while creating or starting the request, such as a malformed server
                // address, lands in the catch and returns false without calling back.
                var request = (HttpWebRequest)WebRequest.Create(server + methodName);
                request.Method = "POST";
                request.ContentType = "text/plain";
                var state = new CasinoClientState { dwUser = user, methodName = methodName, request = request, callback = callback };
                var post = new PostRequestObject(request, state, SecurityHelper.Encrypt(query.ToString()));
                // Post returns once the request stream has been asked for; the body is written
                // later in WriteRequest, so the callback may run on another thread than the
                // caller's.
                request.BeginGetRequestStream(WriteRequest, post);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void WriteRequest(IAsyncResult result)
        {
            var post = (PostRequestObject)result.AsyncState;
            try
            {
                // The encrypted text is sent as UTF-8. Only the state, not the post object, is
                // passed on to ReadResponse.
                byte[] data = Encoding.UTF8.GetBytes(post.Data);
                using (Stream stream = post.Request.EndGetRequestStream(result))
                    stream.Write(data, 0, data.Length);
                post.Request.BeginGetResponse(ReadResponse, post.State);
            }
            catch (Exception)
            {
                // Any failure while writing the body or starting the response read answers the
                // callback with a NetworkError response.
                Answer(post.State, null);
            }
        }

        private static void ReadResponse(IAsyncResult result)
        {
            var state = (CasinoClientState)result.AsyncState;
            // The answered flag keeps a fault raised after the answer (by the callback itself or
            // while disposing the response) from calling the callback a second time.
            bool answered = false;
            try
            {
                using (var response = state.request.EndGetResponse(result))
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    var answer = state.CreateResponse();
                    answer.Read(reader);
                    // A response without an errorcode line counts as success, code 0.
                    answer.errorCode = answer.GetInt("errorcode", 0);
                    answered = true;
                    Answer(state, answer);
                }
            }
            catch (Exception)
            {
                if (!answered)
                    Answer(state, null);
            }
        }

        private static void Answer(CasinoClientState state, CasinoClientResponse answer)
        {
            // A null answer means the request failed on the way, so a fresh response is made and
            // the callback still receives an object.
            if (answer == null)
            {
                answer = state.CreateResponse();
                answer.errorCode = NetworkError;
            }
            // Calls made with a null callback, as Net_UpdateCredits makes them, end here without
            // effect.
            if (state.callback != null)
                state.callback(answer);
        }

        #endregion
    }
}
