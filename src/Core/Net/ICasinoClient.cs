/*
 * Contract for a casino service client; each method returns a bool and delivers its result through
 * a CasinoClientResponse callback.
 */
using System;

namespace LionOfNemea.Core.Net
{
    public interface ICasinoClient
    {
        /// <summary>
        /// Requests num random values between min and max for the given user.
        /// </summary>
        bool QueryRandom(int min, int max, int num, int user, Action<CasinoClientResponse> response);
        bool ApiLogin(string userID, string userName, string culture, Action<CasinoClientResponse> response);
        bool ApiUpdateCredits(string userID, int credits, Action<CasinoClientResponse> response);
        bool ApiLogPurchase(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response);
        bool ApiLogPurchase2(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response);
        bool ApiUpdateUnlocked(string userID, string unlocked, Action<CasinoClientResponse> response);
        bool ApiUpdateWait(string userID, int waitState, Action<CasinoClientResponse> response);
    }
}
