/*
 * Tests the player's bet and credit rules, the casino client and the stored account. The rule
 * tests build a Player without a manager around a fresh SlotGameBar and call its actions directly,
 * then check both the Logic values and what the bar shows. The network tests start a local
 * HttpListener that answers each method path with fixed text and records each post with its Base64
 * body decoded, so they can check what the client sends and how it reads replies. Wait turns the
 * client's callback style into a blocking call with a 20 second limit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LionOfNemea.Core.Logic;
using LionOfNemea.Core.Net;
using LionOfNemea.Objects;
using LionOfNemea.UI;
using Xunit;

namespace LionOfNemea.Tests
{
    public class PlayerTests
    {
        /// <summary>
        /// Lines and bet go into the account first because the new Player takes its stake from
        /// them. Credits go in through UpdatePunkteKonto after the bar is attached, so the bar
        /// shows them too.
        /// </summary>
        private static Player NewPlayer(int credits, int lines, int betPerLine)
        {
            PlayerAccount.Instance.LineCount = lines;
            PlayerAccount.Instance.BetPerLine = betPerLine;
            var player = new Player(null, null);
            player.PlayerUI = new SlotGameBar(null, null);
            player.UpdatePunkteKonto(credits);
            return player;
        }

        #region Rules

        [Fact]
        public void StartingAGameTakesTheBetAndAFreeGameDoesNot()
        {
            var player = NewPlayer(500, 10, 2);
            // The stake is lines times bet per line: 10 × 2 = 20.
            Assert.Equal(20, player.Logic.Einsatz);

            // A paid start lowers 500 to 480 on the logic and on the bar. A start passed true, a
            // free game, leaves 480.
            player.ActionStartGame(false);
            Assert.Equal(480, player.Logic.PunkteKonto);
            Assert.Equal(480, player.PlayerUI.Punktespeicher);
            player.ActionStartGame(true);
            Assert.Equal(480, player.Logic.PunkteKonto);
        }

        [Fact]
        public void BetStepsStayBetweenTheLeastBetAndWhatTheCreditsCover()
        {
            // 45 credits with 10 lines cover a bet of at most 4 per line, a stake of 40. A step
            // down at MinBet stays at MinBet, four steps up end at 4, and one step down from 4
            // gives 3.
            var player = NewPlayer(45, 10, GameSettings.MinBet);
            player.ActionBetUpdate(false);
            Assert.Equal(GameSettings.MinBet, player.Logic.EinsatzLinie);

            player.ActionBetUpdate(true);
            player.ActionBetUpdate(true);
            player.ActionBetUpdate(true);
            player.ActionBetUpdate(true);
            Assert.Equal(4, player.Logic.EinsatzLinie);
            Assert.Equal(40, player.PlayerUI.Einsatz);
            player.ActionBetUpdate(false);
            Assert.Equal(3, player.Logic.EinsatzLinie);
        }

        [Fact]
        public void CollectingBooksTheWinAndLowersABetTheCreditsNoLongerCover()
        {
            // A paid start at 20 lines and 5 per line uses all 100 credits. After a win of 60 is
            // collected, a bet of 5 (100) is no longer covered, so it drops to 3, the most that 60
            // covers with 20 lines.
            var player = NewPlayer(100, 20, 5);
            player.ActionStartGame(false);
            Assert.Equal(0, player.Logic.PunkteKonto);
            player.ActionPunkteGewinn(60, true);

            player.ActionUpdatePunkteKonto(false);
            Assert.Equal(60, player.Logic.PunkteKonto);
            Assert.Equal(0, player.Logic.PunkteGewinn);
            Assert.Equal(3, player.Logic.EinsatzLinie);
            Assert.Equal(60, player.PlayerUI.Einsatz);
        }

        [Fact]
        public void RefillAddsTheRefillValueAndGambleStopsAtTheLimit()
        {
            // With 0 credits nothing can be played until a refill adds RefillValue. Gambling is
            // allowed only while the win is below GambleLimit: one less passes, but the limit
            // itself does not.
            var player = NewPlayer(0, 5, 1);
            Assert.False(player.CanPlay);
            player.ActionRefill();
            Assert.Equal(PlayerAccount.RefillValue, player.Logic.PunkteKonto);
            Assert.True(player.CanPlay);

            Assert.False(player.CanGamble);
            player.ActionPunkteGewinn(GameSettings.GambleLimit - 1, false);
            Assert.True(player.CanGamble);
            player.ActionPunkteGewinn(GameSettings.GambleLimit, false);
            Assert.False(player.CanGamble);
        }

        #endregion

        #region Casino client and account

        /// <summary>
        /// Lets the tests build accounts with their own file path and client, apart from the shared
        /// Instance.
        /// </summary>
        private class Account : PlayerAccount
        {
            public Account(string path, ICasinoClient client) : base(path, client) { }
        }

        /// <summary>
        /// Answers posts on 127.0.0.1 with the given text for each method, and records what was posted.
        /// </summary>
        private static HttpListener Listen(Dictionary<string, string> answers, List<string> posted, out string address)
        {
            // A TcpListener on port 0 gets a free port from the system and is stopped again so
            // that HttpListener can take that port. The address ends in a slash, which
            // HttpListener prefixes require.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            // Serves one request at a time on a background task. Each post is recorded under a
            // lock as its path, a space and its decoded body, then answered with the text for the
            // path without slashes. A path missing from answers throws and ends the loop.
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    using (var reader = new StreamReader(context.Request.InputStream))
                        lock (posted)
                            posted.Add(context.Request.Url.AbsolutePath + " " + Encoding.UTF8.GetString(Convert.FromBase64String(reader.ReadToEnd())));
                    byte[] data = Encoding.UTF8.GetBytes(answers[context.Request.Url.AbsolutePath.Trim('/')]);
                    context.Response.OutputStream.Write(data, 0, data.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }

        private static CasinoClientResponse Wait(Func<Action<CasinoClientResponse>, bool> call)
        {
            CasinoClientResponse result = null;
            using (var done = new ManualResetEventSlim())
            {
                // The call must report that it started, and its callback must arrive within 20
                // seconds. The callback sets result before it releases the wait, so the return
                // sees it.
                Assert.True(call(response => { result = response; done.Set(); }));
                Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            }
            return result;
        }

        [Fact]
        public void ClientPostsTheCallsAndReadsTheAnswersAndErrorCodes()
        {
            // Replies are lines of key=value. Errorcode 0 counts as success, while 3 gives a
            // failed response that still carries its code.
            var answers = new Dictionary<string, string>
            {
                { "apilogin", "errorcode=0\nmethod=apilogin\nuser=7\n" },
                { "apiupdatecredits", "errorcode=3\nmethod=apiupdatecredits\n" },
            };
            var posted = new List<string>();
            string address;
            using (var listener = Listen(answers, posted, out address))
            {
                var client = new CasinoClient(address);
                var login = Wait(callback => client.ApiLogin("u1", "Heracles", "de-DE", callback));
                Assert.True(login.Succeeded);
                Assert.Equal("apilogin", login.MethodName);
                Assert.Equal(7, login.GetInt("user", -1));

                var update = Wait(callback => client.ApiUpdateCredits("u1", 250, callback));
                Assert.Equal(3, update.ErrorCode);
                Assert.False(update.Succeeded);
                // The posts show each call's form: its parameters in call order, joined with &.
                Assert.Equal(new[] { "/apilogin userid=u1&username=Heracles&culture=de-DE", "/apiupdatecredits userid=u1&credits=250" }, posted);
            }

            // Once the listener is disposed, nothing answers at that address, and the client still
            // calls back, reporting NetworkError.
            var failed = Wait(callback => new CasinoClient(address).ApiUpdateWait("u1", 1, callback));
            Assert.Equal(CasinoClient.NetworkError, failed.ErrorCode);
        }

        [Fact]
        public void AccountLogsInAndKeepsItsValuesAcrossARestart()
        {
            var answers = new Dictionary<string, string> { { "apilogin", "errorcode=0\nmethod=apilogin\nuser=42\n" } };
            // The file sits in its own folder under DataFolder, so it is kept apart from the
            // account file the other tests use.
            string path = Path.Combine(GameSettings.DataFolder, "restart", "account.txt");
            string address;
            using (var listener = Listen(answers, new List<string>(), out address))
            {
                var account = new Account(path, new CasinoClient(address));
                Assert.Equal(-1, account.PlayerNo);
                account.Credits = 321;
                account.LineCount = 15;
                account.SoundOn = false;
                Assert.True(account.Net_Login());
                // The login is answered on another thread, so the test polls up to 200 × 50 ms,
                // ten seconds, for PlayerNo 42 before the listener goes.
                for (int i = 0; i < 200 && account.PlayerNo != 42; i++)
                    Thread.Sleep(50);
            }

            // A second account on the same path reads back the player number and the values set
            // before the login. MusicOn, never changed, stays true.
            var restarted = new Account(path, new CasinoClient(address));
            Assert.Equal(42, restarted.PlayerNo);
            Assert.Equal(321, restarted.Credits);
            Assert.Equal(15, restarted.LineCount);
            Assert.False(restarted.SoundOn);
            Assert.True(restarted.MusicOn);
        }

        #endregion
    }
}
