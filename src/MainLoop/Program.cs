using System;
using Microsoft.Xna.Framework;
using ZENNEFEN.Core.AdNetworks.LeadBolt;

namespace LionOfNemeaGame.MainLoop
{
    /// <summary>
    /// The desktop start, in place of the Android activity: the ad service, then the game.
    /// </summary>
    public static class Program
    {
        private const string AdKey = "LionOfNemea";

        [STAThread]
        public static void Main()
        {
            using (var game = new MainLoop())
            {
                LeadboltAds.Initialize(new AndroidGameActivity(), AdKey);
                game.Run();
            }
        }
    }
}
