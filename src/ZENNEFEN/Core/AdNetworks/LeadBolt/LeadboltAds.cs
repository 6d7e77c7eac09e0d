/*
 * Static helper that starts an AppTracker session for an Android game activity and shows cached
 * in-app ad modules.
 */
using Android.Content;

using LionOfNemea;
using Microsoft.Xna.Framework;
using AppTrackerXamarin;

namespace ZENNEFEN.Core.AdNetworks.LeadBolt
{
    class LeadboltAds
    {
        /// <summary>
        /// Set by Initialize and used by ShowAd, so Initialize must be called first.
        /// </summary>
        private static AndroidGameActivity _activity;

        public static void Initialize(AndroidGameActivity activity, string key)
        {
            _activity = activity;
            
            AppTracker.StartSession(_activity.ApplicationContext, key);
            AppTracker.LoadModuleToCache(_activity.ApplicationContext, "inapp");
        }

        public static void ShowAd()
        {
            if(AppTracker.IsAdReady("inapp"))
            {
                AppTracker.LoadModule(_activity.ApplicationContext, "inapp");
            }

            // Caches the next module whether or not an ad was shown.
            AppTracker.LoadModuleToCache(_activity.ApplicationContext, "inapp");
        }
    }
}
