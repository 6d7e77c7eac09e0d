// Stand-in for the Android host that this desktop build replaces: the activity the game ran in
// and its application context, which the ad service is handed. They hold nothing.
namespace Android.Content
{
    public class Context
    {
    }
}

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity
    {
        private readonly Android.Content.Context applicationContext = new Android.Content.Context();

        public Android.Content.Context ApplicationContext
        {
            get { return applicationContext; }
        }
    }
}
