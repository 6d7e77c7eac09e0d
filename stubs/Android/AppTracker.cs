// Stand-in for the Leadbolt AppTracker ad service of the Android build: it shows no ads, has none
// ready, and writes one line for each call.
using System;
using Android.Content;

namespace AppTrackerXamarin
{
    public static class AppTracker
    {
        public static void StartSession(Context context, string key)
        {
            Console.WriteLine("AppTracker: StartSession");
        }

        public static void LoadModuleToCache(Context context, string placement)
        {
            Console.WriteLine("AppTracker: LoadModuleToCache " + placement);
        }

        public static bool IsAdReady(string placement)
        {
            Console.WriteLine("AppTracker: IsAdReady " + placement + ": no");
            return false;
        }

        public static void LoadModule(Context context, string placement)
        {
            Console.WriteLine("AppTracker: LoadModule " + placement);
        }
    }
}
