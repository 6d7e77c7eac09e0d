using System;
using LionOfNemea.Core.RNG;

namespace LionOfNemea.Logic.Lion
{
    /// <summary>
    /// The par sheet: the reel strips of the normal and the feature games. In the strips each letter
    /// is a symbol: H Harp, E Helmet, R Ring, C Column, A Apple, U Cup, V Vase, M Map, W Wild, and
    /// S the two-row scatter (Scatter1 over Scatter2).
    /// </summary>
    public class PARS
    {
        #region Reel strips

        private static readonly string[] normalStrips =
        {
            "HAVUCMRAVSAUCEVAMUWCAVRUMCAEVUA",
            "EVAUMCHAVRSCUAVMWAUECRVAMUCVAHU",
            "RAUVCMSEAVUHCAMWVURACVEUAMCVSUA",
            "CUAVMREAUVSCHAMUVWCAURVMACEVUAM",
            "AVUCMEARVUSCAMHUVACWRUAMVCEUAVS",
        };

        private static readonly string[] featureStrips =
        {
            "HAWUCMRWVSAUCEWAMUWCAVRUMWAEVUA",
            "EVWUMCHAWRSCUAWMWAUECRWAMUCVWHU",
            "RAUWCMSEAWUHCWMWVURWCVEUAWCVSUA",
            "CUAWMREWUVSCHWMUVWCAUWVMACEWUAM",
            "AVUWMEARWUSCAWHUVWCWRUAWVCEUWVS",
        };

        #endregion

        private SlotSymbol[][] normal;
        private SlotSymbol[][] feature;

        public int Reels { get; private set; }
        public int Rows { get; private set; }

        /// <summary>
        /// Builds the reel strips for the reels and the visible rows.
        /// </summary>
        public void Initialize(int reels, int rows)
        {
            Reels = reels;
            Rows = rows;
            normal = new SlotSymbol[reels][];
            feature = new SlotSymbol[reels][];
            for (int i = 0; i < reels; i++)
            {
                normal[i] = Parse(normalStrips[i]);
                feature[i] = Parse(featureStrips[i]);
            }
        }

        public SlotSymbol[] Strip(int reel, bool featureStrip)
        {
            return featureStrip ? feature[reel] : normal[reel];
        }

        /// <summary>
        /// Fills the matrix from random stops on the normal or the feature strips.
        /// </summary>
        public void Generate(SlotMatrix matrix, bool featureStrips)
        {
            var stops = new int[SlotMatrix.ReelCount];
            for (int i = 0; i < stops.Length; i++)
                stops[i] = CasinoRNG.GetNumberRange(0, Strip(i, featureStrips).Length);
            matrix.SetStops(this, stops, featureStrips);
        }

        private static SlotSymbol[] Parse(string strip)
        {
            var result = new System.Collections.Generic.List<SlotSymbol>();
            foreach (char c in strip)
            {
                if (c == 'S')
                {
                    result.Add(SlotSymbol.Scatter1);
                    result.Add(SlotSymbol.Scatter2);
                }
                else
                {
                    result.Add((SlotSymbol)"HERCAUVMW".IndexOf(c));
                }
            }
            return result.ToArray();
        }
    }
}
