/*
 * Connects a player's PlayerLogic to the SlotGameBar display. Each Action method changes credits,
 * win, bet or free games in the logic. It then either calls LogicChanged, which copies the
 * account, win and bet values straight onto the bar, or queues a timed count animation on the bar.
 * PlayerUI must be assigned before the methods that use it directly, since only LogicChanged
 * tolerates null.
 */
using Microsoft.Xna.Framework;
using System;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.Logic;
using LionOfNemea.Core.Widgets;
using LionOfNemea.Logic;
using LionOfNemea.UI;

namespace LionOfNemea.Objects
{
    public class Player : Widget
    {
        #region Fields

        private PlayerLogic logic;
        private SlotGameBar playerUI;

        private bool freeGame;

        #endregion

        #region Properties

        public PlayerLogic Logic
        {
            get { return logic; }
        }

        public bool CanPlay
        {
            get { return logic.CanPlay; }
        }

        public bool CanBetMax
        {
            get { return logic.CanMaxBet; }
        }

        /// <summary>
        /// Gambling needs a win strictly between 0 and GambleLimit: with a limit of 1000, a win of
        /// 999 may be gambled and a win of 1000 may not.
        /// </summary>
        public bool CanGamble
        {
            get { return logic.PunkteGewinn > 0 && logic.PunkteGewinn < logic.GambleLimit; }
        }

        public int LineCount
        {
            get { return logic.LineCount; }
            // Writes the shared PlayerAccount rather than the logic, then refreshes the bar.
            set { PlayerAccount.Instance.LineCount = value; LogicChanged(); }
        }

        public SlotGameBar PlayerUI
        {
            get { return playerUI; }
            set
            {
                playerUI = value;
                
                LogicChanged();
            }
        }
        
        #endregion

        #region Methods

        public Player(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            logic = new PlayerLogic();
        }

        public void ActionBetUpdate(bool increase)
        {
            if (increase)
                logic.IncBet();
            else
                logic.DecBet();

            LogicChanged();
        }


        /// <summary>
        /// Entering the feature only refreshes the display, while leaving it resets the free-game
        /// count without a refresh. freeGame is later passed to the logic when a win is banked.
        /// </summary>
        public void ActionUpdateFeature(bool value)
        {
            freeGame = value;

            if (value)
                LogicChanged();
            else
                logic.ResetFreispiele();
        }

        /// <summary>
        /// Consumes one free game and does nothing when none remain.
        /// </summary>
        public void ActionUpdateFreispiele()
        {
            if (logic.Freispiele > 0)
            {
                logic.UpdateFreispiele(-1);

                LogicChanged();
            }
        }

        public void ActionStartGame(bool feature)
        {
            if (!feature)
            {
                // A normal spin charges the stake in the logic and calls Net_UpdateCredits before
                // refreshing; a feature spin only refreshes the display.
                logic.UpdatePunkteKonto(false, false);
                PlayerAccount.Instance.Net_UpdateCredits();

                LogicChanged();
            }
            else
                LogicChanged();
        }

        public void ActionPunkteGewinn(int gewinn, bool add)
        {
            if (add)
                gewinn += logic.PunkteGewinn;

            logic.UpdatePunkteGewinn(gewinn);

            LogicChanged();
        }

        /// <summary>
        /// Adds to the running win in the logic but animates the bar by the added amount over
        /// duration milliseconds instead of calling LogicChanged, so the displayed win counts up.
        /// </summary>
        public void ActionPunkteGewinn(int gewinn, double duration)
        {
            if (gewinn > 0)
            {
                logic.UpdatePunkteGewinn(gewinn + logic.PunkteGewinn);

                playerUI.AddPunktegewinn(gewinn, TimeSpan.FromMilliseconds(duration));
            }
        }

        public void ActionUpdatePunkteGewinn(int value, TimeSpan duration)
        {
            logic.UpdatePunkteGewinn(value);

            playerUI.AddPunktegewinn(value, duration);
        }

        /// <summary>
        /// Banks the win: the bar animates the amount into the account and out of the win over 550
        /// ms. The logic is updated only afterwards, because both animation amounts are read from
        /// PunkteGewinn before UpdatePunkteKonto changes it.
        /// </summary>
        public void ActionUpdatePunkteKonto(bool delayed)
        {
            if (logic.PunkteGewinn > 0)
            {
                float t = delayed ? 550 : 550;

                PlayerUI.AddPunktespeicher(logic.PunkteGewinn, TimeSpan.FromMilliseconds(t));
                PlayerUI.AddPunktegewinn(-logic.PunkteGewinn, TimeSpan.FromMilliseconds(t));

                logic.UpdatePunkteKonto(true, freeGame);
            }

            // The bet is pushed to the bar only when UpdateEinsatz reports a change.
            if (logic.UpdateEinsatz())
                PlayerUI.Einsatz = logic.Einsatz;
        }

        public void UpdatePunkteKonto(int value)
        {
            logic.PunkteKonto = value;

            LogicChanged();
        }

        public void ActionAbortUpdatePunkteKonto()
        {
            PlayerUI.AbortAnimation();

            LogicChanged();
        }

        public void ActionRefill()
        {
            logic.Refill();
            PlayerUI.AddPunktespeicher(PlayerAccount.RefillValue, TimeSpan.FromMilliseconds(550));

            LogicChanged();
        }

        /// <summary>
        /// Only animates the bar by the given amount; the logic is left unchanged, and LogicChanged
        /// then copies the logic values to the bar.
        /// </summary>
        public void ActionRefill(int amount)
        {
            PlayerUI.AddPunktespeicher(amount, TimeSpan.FromMilliseconds(550));

            LogicChanged();
        }

        public void ActionUpdateEinsatz()
        {
            if (logic.UpdateEinsatz())
                LogicChanged();
        }

        /// <summary>
        /// True once the bar's count animations have finished.
        /// </summary>
        public bool CollectingDone
        {
            get { return !PlayerUI.InAnimation; }
        }

        public void LogicChanged()
        {
            if (PlayerUI != null)
            {
                PlayerUI.Punktespeicher = logic.PunkteKonto;
                PlayerUI.Punktegewinn = logic.PunkteGewinn;
                PlayerUI.Einsatz = logic.Einsatz;
            }
        }

        #endregion
    }
}
