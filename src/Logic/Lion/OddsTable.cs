namespace LionOfNemea.Logic.Lion
{
    /// <summary>
    /// What 3, 4 or 5 of a symbol pay. Line wins are given per bet on a line: as a multiple of the
    /// whole bet they are divided by the lines played. Scatters pay on the whole bet, anywhere.
    /// </summary>
    public static class OddsTable
    {
        // per line bet, for 3, 4 and 5 of the symbol; in the order of SlotSymbol
        private static readonly int[,] linePays =
        {
            { 50, 150, 500 },   // Harp
            { 40, 120, 400 },   // Helmet
            { 30, 100, 300 },   // Ring
            { 15, 40, 150 },    // Column
            { 5, 25, 100 },     // Apple
            { 20, 60, 200 },    // Cup
            { 10, 30, 125 },    // Vase
            { 25, 75, 250 },    // Map
            { 100, 250, 1000 }, // Wild
        };

        // on the whole bet, for 3, 4 and 5 scatters
        private static readonly int[] scatterPays = { 2, 10, 50 };

        /// <summary>
        /// The multiple of the whole bet that count of the symbol pays with lineCount lines; 0 below 3.
        /// </summary>
        public static float GetMultiplier(SlotSymbol symbol, int count, int lineCount)
        {
            if (count < 3)
                return 0f;
            if (count > 5)
                count = 5;
            if (symbol == SlotSymbol.Scatter1 || symbol == SlotSymbol.Scatter2)
                return scatterPays[count - 3];
            return linePays[(int)symbol, count - 3] / (float)lineCount;
        }

        /// <summary>
        /// What count of the symbol pays on the bet: the multiplier times the bet, as the pay table shows it.
        /// </summary>
        public static int GetPayout(SlotSymbol symbol, int count, int lineCount, float einsatz)
        {
            return (int)(GetMultiplier(symbol, count, lineCount) * einsatz);
        }
    }
}
