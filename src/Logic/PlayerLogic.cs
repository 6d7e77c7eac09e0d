using System;
using LionOfNemea.Core.Logic;

namespace LionOfNemea.Logic
{
    /// <summary>
    /// The player's credits (PunkteKonto), the win not yet booked (PunkteGewinn), the bet per line
    /// and the free games. Credits, bet and lines are the account's.
    /// </summary>
    public class PlayerLogic
    {
        #region Fields

        private int punkteGewinn;
        private int freispiele;

        public readonly int minBet = GameSettings.MinBet;

        #endregion

        #region Properties

        public int PunkteKonto
        {
            get { return PlayerAccount.Instance.Credits; }
            set { PlayerAccount.Instance.Credits = value; }
        }

        public int PunkteGewinn
        {
            get { return punkteGewinn; }
        }

        public int EinsatzLinie
        {
            get { return PlayerAccount.Instance.BetPerLine; }
        }

        public int LineCount
        {
            get { return PlayerAccount.Instance.LineCount; }
        }

        /// <summary>
        /// The bet of a game: the bet per line times the lines played.
        /// </summary>
        public int Einsatz
        {
            get { return EinsatzLinie * LineCount; }
        }

        public int GambleLimit
        {
            get { return GameSettings.GambleLimit; }
        }

        public int Freispiele
        {
            get { return freispiele; }
        }

        public bool CanPlay
        {
            get { return freispiele > 0 || PunkteKonto >= Einsatz; }
        }

        public bool CanMaxBet
        {
            get { return PunkteKonto >= GameSettings.BetSteps[GameSettings.BetSteps.Length - 1] * LineCount; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The next bet step, if the credits cover it.
        /// </summary>
        public void IncBet()
        {
            int index = Array.IndexOf(GameSettings.BetSteps, EinsatzLinie);
            if (index + 1 < GameSettings.BetSteps.Length && GameSettings.BetSteps[index + 1] * LineCount <= PunkteKonto)
                PlayerAccount.Instance.BetPerLine = GameSettings.BetSteps[index + 1];
        }

        /// <summary>
        /// The bet step before, down to the least bet.
        /// </summary>
        public void DecBet()
        {
            int index = Array.IndexOf(GameSettings.BetSteps, EinsatzLinie);
            if (index > 0)
                PlayerAccount.Instance.BetPerLine = GameSettings.BetSteps[index - 1];
        }

        /// <summary>
        /// With gewinn the win is booked into the credits; else the bet is taken, unless it is a free game.
        /// </summary>
        public void UpdatePunkteKonto(bool gewinn, bool freeGame)
        {
            if (gewinn)
            {
                PunkteKonto += punkteGewinn;
                punkteGewinn = 0;
            }
            else if (!freeGame)
            {
                PunkteKonto -= Einsatz;
            }
        }

        public void UpdatePunkteGewinn(int value)
        {
            punkteGewinn = value;
        }

        /// <summary>
        /// Lowers the bet to the highest step the credits cover; true when it changed.
        /// </summary>
        public bool UpdateEinsatz()
        {
            if (Einsatz <= PunkteKonto || EinsatzLinie == minBet)
                return false;
            int bet = minBet;
            foreach (int step in GameSettings.BetSteps)
                if (step * LineCount <= PunkteKonto)
                    bet = step;
            PlayerAccount.Instance.BetPerLine = bet;
            return true;
        }

        public void Refill()
        {
            PunkteKonto += PlayerAccount.RefillValue;
        }

        public void UpdateFreispiele(int value)
        {
            freispiele = Math.Max(0, freispiele + value);
        }

        public void ResetFreispiele()
        {
            freispiele = 0;
        }

        #endregion
    }
}
