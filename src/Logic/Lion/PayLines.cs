using System.Collections.Generic;

namespace LionOfNemea.Logic.Lion
{
    /// <summary>
    /// One win: a win line (its number and rows per reel), a way over adjacent reels, or the scatters.
    /// </summary>
    public class PayLine
    {
        public int Index;
        public int[] Rows;
        public SlotSymbol Symbol;
        public int Count;
        public int Pays;

        /// <summary>
        /// The winning cells; a way or the scatters may win on several rows of a reel.
        /// </summary>
        public bool[,] Cells = new bool[SlotMatrix.ReelCount, SlotMatrix.RowCount];

        public bool IsScatter
        {
            get { return Symbol == SlotSymbol.Scatter1; }
        }

        /// <summary>
        /// Adds 1 to each winning cell of the map; with winningOnly false, to each cell of the line.
        /// A scatter is marked at its upper half.
        /// </summary>
        public void ToAnimationMap(ref int[,] map, bool winningOnly)
        {
            for (int reel = 0; reel < SlotMatrix.ReelCount; reel++)
                for (int row = 0; row < SlotMatrix.RowCount; row++)
                    if (Cells[reel, row] || (!winningOnly && Rows != null && Rows[reel] == row))
                        map[reel, row]++;
        }
    }

    /// <summary>
    /// Evaluates a stop matrix: along the first LineCount of the 20 win lines (runs of 3 to 5 equal
    /// symbols from the first reel, the Wild standing in for the others), or in Ways mode along
    /// adjacent reels in any row; and the scatters anywhere, of which 3 or more start the free games.
    /// </summary>
    public class PayLines
    {
        #region Fields

        public static readonly int[][] Patterns =
        {
            new[] { 1, 1, 1, 1, 1 }, new[] { 2, 2, 2, 2, 2 }, new[] { 0, 0, 0, 0, 0 }, new[] { 3, 3, 3, 3, 3 },
            new[] { 0, 1, 2, 1, 0 }, new[] { 3, 2, 1, 2, 3 }, new[] { 1, 0, 0, 0, 1 }, new[] { 2, 3, 3, 3, 2 },
            new[] { 0, 0, 1, 2, 3 }, new[] { 3, 3, 2, 1, 0 }, new[] { 1, 2, 3, 2, 1 }, new[] { 2, 1, 0, 1, 2 },
            new[] { 0, 1, 0, 1, 0 }, new[] { 3, 2, 3, 2, 3 }, new[] { 1, 2, 1, 2, 1 }, new[] { 2, 1, 2, 1, 2 },
            new[] { 1, 1, 0, 1, 1 }, new[] { 2, 2, 3, 2, 2 }, new[] { 0, 1, 1, 1, 0 }, new[] { 3, 2, 2, 2, 3 },
        };

        private readonly PayLineMode mode;
        private readonly List<PayLine> lines = new List<PayLine>();
        private int lineCount = 5;

        public bool Feature;
        public int Einsatz;
        public int EinsatzLinie;

        #endregion

        #region Properties

        public int LineCount
        {
            get { return lineCount; }
            set { lineCount = value; }
        }

        public PayLineMode Mode
        {
            get { return mode; }
        }

        /// <summary>
        /// The wins of the last evaluation.
        /// </summary>
        public List<PayLine> Lines
        {
            get { return lines; }
        }

        /// <summary>
        /// The number of wins.
        /// </summary>
        public int WinCount
        {
            get { return lines.Count; }
        }

        /// <summary>
        /// What all the wins pay together.
        /// </summary>
        public int Gewinn { get; private set; }

        public int ScatterCount { get; private set; }

        /// <summary>
        /// The longest winning run.
        /// </summary>
        public int MaxWinCount { get; private set; }

        /// <summary>
        /// A big win: five of a kind, the free games, or ten times the bet.
        /// </summary>
        public bool WinAlert
        {
            get { return MaxWinCount > 4 || ScatterCount > 2 || (Einsatz > 0 && Gewinn >= 10 * Einsatz); }
        }

        #endregion

        #region Methods

        public PayLines(PayLineMode mode)
        {
            this.mode = mode;
        }

        public void CalculateWinning(SlotMatrix matrix)
        {
            lines.Clear();
            if (mode == PayLineMode.Ways)
                CalculateWays(matrix);
            else
                for (int i = 0; i < lineCount; i++)
                    CalculateLine(matrix, i);
            CalculateScatter(matrix);

            Gewinn = 0;
            MaxWinCount = 0;
            foreach (var line in lines)
            {
                Gewinn += line.Pays;
                if (!line.IsScatter && line.Count > MaxWinCount)
                    MaxWinCount = line.Count;
            }
        }

        /// <summary>
        /// Marks each winning cell with the number of wins it is part of.
        /// </summary>
        public void ToSlotMap(ref int[,] map)
        {
            ToAnimationMap(ref map);
        }

        public void ToAnimationMap(ref int[,] map)
        {
            System.Array.Clear(map, 0, map.Length);
            foreach (var line in lines)
                line.ToAnimationMap(ref map, true);
        }

        private void CalculateLine(SlotMatrix matrix, int index)
        {
            int[] rows = Patterns[index];
            SlotSymbol symbol = SlotSymbol.Wild;
            int count = 0, wilds = 0;
            for (int reel = 0; reel < SlotMatrix.ReelCount; reel++)
            {
                SlotSymbol value = matrix.GetValues(reel, rows[reel]);
                if (value == SlotSymbol.Scatter1 || value == SlotSymbol.Scatter2)
                    break;
                if (value != SlotSymbol.Wild)
                {
                    if (symbol != SlotSymbol.Wild && symbol != value)
                        break;
                    symbol = value;
                }
                else if (wilds == count)
                {
                    wilds++;
                }
                count++;
            }

            int pays = Payout(symbol, count);
            int wildPays = Payout(SlotSymbol.Wild, wilds);
            if (wildPays > pays)
            {
                symbol = SlotSymbol.Wild;
                count = wilds;
                pays = wildPays;
            }
            if (pays <= 0)
                return;

            var line = new PayLine { Index = index + 1, Rows = rows, Symbol = symbol, Count = count, Pays = pays };
            for (int reel = 0; reel < count; reel++)
                line.Cells[reel, rows[reel]] = true;
            lines.Add(line);
        }

        private void CalculateWays(SlotMatrix matrix)
        {
            for (var symbol = SlotSymbol.Harp; symbol <= SlotSymbol.Wild; symbol++)
            {
                var line = new PayLine { Symbol = symbol };
                int ways = 1;
                for (int reel = 0; reel < SlotMatrix.ReelCount; reel++)
                {
                    int hits = 0;
                    for (int row = 0; row < SlotMatrix.RowCount; row++)
                    {
                        SlotSymbol value = matrix.GetValues(reel, row);
                        if (value == symbol || value == SlotSymbol.Wild)
                        {
                            line.Cells[reel, row] = true;
                            hits++;
                        }
                    }
                    if (hits == 0)
                        break;
                    ways *= hits;
                    line.Count++;
                }
                line.Pays = Payout(symbol, line.Count) * ways;
                if (line.Pays <= 0)
                    continue;
                for (int reel = line.Count; reel < SlotMatrix.ReelCount; reel++)
                    for (int row = 0; row < SlotMatrix.RowCount; row++)
                        line.Cells[reel, row] = false;
                lines.Add(line);
            }
        }

        private void CalculateScatter(SlotMatrix matrix)
        {
            var line = new PayLine { Symbol = SlotSymbol.Scatter1 };
            for (int reel = 0; reel < SlotMatrix.ReelCount; reel++)
                for (int row = 0; row < SlotMatrix.RowCount; row++)
                    if (matrix.IsScatter(reel, row))
                    {
                        line.Cells[reel, row] = true;
                        line.Count++;
                    }
            ScatterCount = line.Count;
            line.Pays = Payout(SlotSymbol.Scatter1, line.Count);
            if (line.Pays > 0)
                lines.Add(line);
        }

        private int Payout(SlotSymbol symbol, int count)
        {
            return OddsTable.GetPayout(symbol, count, lineCount, Einsatz);
        }

        #endregion
    }
}
