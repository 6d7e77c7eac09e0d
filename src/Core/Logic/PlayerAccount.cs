using System;
using System.Globalization;
using System.IO;
using LionOfNemea.Core.Net;
using LionOfNemea.Core.Serialization;

namespace LionOfNemea.Core.Logic
{
    /// <summary>
    /// The player's account: credits, win lines, bet per line, player number and the sound
    /// settings, kept in a file of the data folder. When it is first loaded it logs in at the
    /// casino server, whose answer gives the player number; without a server it plays on.
    /// </summary>
    public class PlayerAccount
    {
        #region Fields

        public const int RefillValue = GameSettings.RefillValue;

        private static readonly object sync = new object();
        private static PlayerAccount instance;
        private readonly PersistentContainer data = new PersistentContainer();
        private readonly string path;

        public ICasinoClient Client;

        #endregion

        #region Properties

        public static PlayerAccount Instance
        {
            get
            {
                lock (sync)
                {
                    if (instance == null)
                    {
                        instance = new PlayerAccount(Path.Combine(GameSettings.DataFolder, "account.txt"), new CasinoClient(GameSettings.CasinoServer));
                        instance.Net_Login();
                    }
                    return instance;
                }
            }
        }

        public string UserID { get { return data.GetString("userid", ""); } }

        public int PlayerNo
        {
            get { return data.GetInt("playerno", -1); }
            private set { Set("playerno", value); }
        }

        public int Credits
        {
            get { return data.GetInt("credits", RefillValue); }
            set { Set("credits", value); }
        }

        public int LineCount
        {
            get { return data.GetInt("lines", 5); }
            set { Set("lines", value); }
        }

        public int BetPerLine
        {
            get { return data.GetInt("betperline", GameSettings.MinBet); }
            set { Set("betperline", value); }
        }

        public bool SoundOn
        {
            get { return data.GetBool("soundon", true); }
            set { Set("soundon", value); }
        }

        public bool MusicOn
        {
            get { return data.GetBool("musicon", true); }
            set { Set("musicon", value); }
        }

        #endregion

        #region Methods

        protected PlayerAccount(string path, ICasinoClient client)
        {
            this.path = path;
            Client = client;
            data.Load(path);
            if (UserID == "")
                Set("userid", Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Logs in at the casino server; its answer's user number becomes the player number.
        /// </summary>
        public bool Net_Login()
        {
            return Client.ApiLogin(UserID, Environment.UserName, CultureInfo.CurrentUICulture.Name, response =>
            {
                if (response.Succeeded && response.Contains("user"))
                    PlayerNo = response.GetInt("user", PlayerNo);
            });
        }

        /// <summary>
        /// Sends the credits to the casino server.
        /// </summary>
        public bool Net_UpdateCredits()
        {
            return Client.ApiUpdateCredits(UserID, Credits, null);
        }

        private void Set(string key, object value)
        {
            lock (data)
            {
                data.SetValue(key, value);
                data.Save(path);
            }
        }

        #endregion
    }
}
