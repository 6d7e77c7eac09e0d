using System;
using System.IO;

namespace LionOfNemea.Core.Logic
{
    /// <summary>
    /// The game's settings: the rules' values, the casino server and where the account is kept.
    /// LIONOFNEMEA_SERVER and LIONOFNEMEA_DATA in the environment set the last two.
    /// </summary>
    public static class GameSettings
    {
        /// <summary>
        /// Wins pay on adjacent reels in any row instead of along the win lines.
        /// </summary>
        public static bool WaysToWin = false;

        /// <summary>
        /// The bets per line, the least first.
        /// </summary>
        public static readonly int[] BetSteps = { 1, 2, 3, 4, 5, 10, 20, 50, 100 };

        public static int MinBet
        {
            get { return BetSteps[0]; }
        }

        /// <summary>
        /// Wins below this can be gambled.
        /// </summary>
        public static int GambleLimit = 2000;

        /// <summary>
        /// The credits a refill adds; a new account starts with them.
        /// </summary>
        public const int RefillValue = 1000;

        public static string CasinoServer = Environment.GetEnvironmentVariable("LIONOFNEMEA_SERVER") ?? "http://localhost:5080/";

        public static string DataFolder = Environment.GetEnvironmentVariable("LIONOFNEMEA_DATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LionOfNemea");
    }
}
