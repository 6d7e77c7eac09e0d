/*
 * Checks slot evaluation on hand-built 5×4 matrices: each test gives a fresh PayLines its line
 * count and stakes, runs CalculateWinning and inspects the wins, totals and flags. The last test
 * instead spins SlotMatrix with PARS until a scatter is cut at the top, then checks the nudge on
 * the next spin.
 */
using LionOfNemea.Logic.Lion;
using Xunit;

namespace LionOfNemea.Tests
{
    public class SlotLogicTests
    {
        /// <summary>
        /// A matrix from its four rows, top first: H Harp, E Helmet, R Ring, C Column, A Apple, U Cup,
        /// V Vase, M Map, W Wild, 1 and 2 the upper and lower half of a scatter.
        /// </summary>
        private static SlotMatrix Matrix(params string[] rows)
        {
            // Cells are indexed reel first, row second, so each row string runs across the five
            // reels; four rows of at least five characters are needed.
            var values = new SlotSymbol[5, 4];
            for (int row = 0; row < 4; row++)
                for (int reel = 0; reel < 5; reel++)
                    values[reel, row] = (SlotSymbol)"HERCAUVMW12".IndexOf(rows[row][reel]);
            return new SlotMatrix(values);
        }

        private static PayLines Evaluate(SlotMatrix matrix, int lineCount, int einsatzLinie, PayLineMode mode = PayLineMode.Lines)
        {
            var payLines = new PayLines(mode);
            payLines.LineCount = lineCount;
            payLines.EinsatzLinie = einsatzLinie;
            // Total stake is line stake times line count, e.g. 2 × 10 = 20 in the first test.
            payLines.Einsatz = einsatzLinie * lineCount;
            payLines.CalculateWinning(matrix);
            return payLines;
        }

        [Fact]
        public void ALineWinPaysTheTableValueTimesTheBet()
        {
            var payLines = Evaluate(Matrix("AVUCM", "HHHAV", "CMRUE", "UCAME"), 10, 2);

            var line = Assert.Single(payLines.Lines);
            Assert.Equal(1, line.Index);
            Assert.Equal(SlotSymbol.Harp, line.Symbol);
            Assert.Equal(3, line.Count);
            // Expected pay is the table multiplier for three Harps at ten lines times the total
            // stake of 20.
            Assert.Equal((int)(OddsTable.GetMultiplier(SlotSymbol.Harp, 3, 10) * 20), line.Pays);
            Assert.Equal(100, payLines.Gewinn);
            Assert.False(payLines.WinAlert);
        }

        [Theory]
        [InlineData("HWHHA", SlotSymbol.Harp, 4)]
        [InlineData("WWWHH", SlotSymbol.Harp, 5)]
        [InlineData("WWWAV", SlotSymbol.Wild, 3)]
        public void AWildCompletesARunAndPaysAsItselfWhereThatPaysMore(string middle, SlotSymbol symbol, int count)
        {
            // Wilds before or inside a Harp run extend it to 4 or 5, while three leading wilds
            // before non-matching symbols pay as a Wild run of 3.
            var payLines = Evaluate(Matrix("AVUCM", middle, "CMRUE", "UCAME"), 5, 1);

            var line = Assert.Single(payLines.Lines);
            Assert.Equal(symbol, line.Symbol);
            Assert.Equal(count, line.Count);
            Assert.Equal(count, payLines.MaxWinCount);
        }

        [Fact]
        public void ARunOffTheFirstReelPaysNothing()
        {
            Assert.Equal(0, Evaluate(Matrix("AVUCM", "AHHHH", "CMRUE", "UCAME"), 20, 1).WinCount);
        }

        [Fact]
        public void OnlyTheFirstLineCountLinesPlay()
        {
            var matrix = Matrix("AVUCM", "CMMUE", "HMEVA", "MUVRE");
            Assert.Equal(0, Evaluate(matrix, 5, 1).WinCount);

            var line = Assert.Single(Evaluate(matrix, 10, 1).Lines);
            Assert.Equal(6, line.Index);
            Assert.Equal(SlotSymbol.Map, line.Symbol);
        }

        [Fact]
        public void ThreeScattersAnywhereWinWithoutALine()
        {
            // Reels 0, 2 and 4 each show part of a scatter, on no common line.
            var payLines = Evaluate(Matrix("1V2CM", "2MRUE", "CUAVA", "RHVM1"), 20, 1);

            Assert.Equal(3, payLines.ScatterCount);
            var line = Assert.Single(payLines.Lines);
            Assert.True(line.IsScatter);
            // The scatter pays twice the total stake of 20 and, unlike the line win, sets
            // WinAlert.
            Assert.Equal(2 * 20, payLines.Gewinn);
            Assert.True(payLines.WinAlert);
        }

        [Fact]
        public void WaysFindARunThatNoLineCovers()
        {
            var matrix = Matrix("HVUCM", "CMHUE", "MCEVA", "RHVME");
            // The Harps stand on rows 0, 3 and 1 of the first three reels, a path no line takes,
            // yet ways mode pays it.
            Assert.Equal(0, Evaluate(matrix, 20, 1).WinCount);

            var line = Assert.Single(Evaluate(matrix, 20, 1, PayLineMode.Ways).Lines);
            Assert.Equal(SlotSymbol.Harp, line.Symbol);
            Assert.Equal(3, line.Count);
        }

        [Fact]
        public void AnimationMapMarksTheWinningCellsAndCountsSharedOnes()
        {
            // Two Harp runs: the middle row of reels 0–2 and the diagonal down from the top of
            // reel 0; both cover reel 1, row 1.
            var payLines = Evaluate(Matrix("HVUCM", "HHHUE", "MCHVA", "RAVME"), 5, 1);
            Assert.Equal(2, payLines.WinCount);

            var map = new int[5, 4];
            // The expected map is zero here, so ToAnimationMap drops earlier contents.
            map[4, 3] = 7;
            payLines.ToAnimationMap(ref map);
            var expected = new int[5, 4];
            expected[0, 1] = 1;
            expected[1, 1] = 2;
            expected[2, 1] = 1;
            expected[0, 0] = 1;
            expected[2, 2] = 1;
            Assert.Equal(expected, map);
        }

        [Fact]
        public void AScatterCutAtTheTopIsNudgedInAtTheNextGame()
        {
            var pars = new PARS();
            pars.Initialize(5, 4);
            var matrix = new SlotMatrix();
            int reel = -1;
            // Spins until some reel shows the lower scatter half on the top row; the assert fails
            // if 2000 spins bring none.
            for (int i = 0; i < 2000 && reel < 0; i++)
            {
                matrix.Generate(pars, false);
                for (int r = 0; r < 5; r++)
                    if (matrix.GetValues(r, 0) == SlotSymbol.Scatter2)
                        reel = r;
            }
            Assert.True(reel >= 0);

            // The next spin must nudge that reel so the upper half shows on top, and every nudged
            // reel must show it there.
            matrix.Generate(pars, false);
            Assert.True(matrix.IsNudge(reel));
            Assert.Equal(SlotSymbol.Scatter1, matrix.GetValues(reel, 0));
            Assert.Equal(SlotSymbol.Scatter2, matrix.GetValues(reel, 1));
            for (int r = 0; r < 5; r++)
                if (matrix.IsNudge(r))
                    Assert.Equal(SlotSymbol.Scatter1, matrix.GetValues(r, 0));
        }
    }
}
