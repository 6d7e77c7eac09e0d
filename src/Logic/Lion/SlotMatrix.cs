namespace LionOfNemea.Logic.Lion
{
    /// <summary>
    /// The symbols the five reels show in their four rows, and the stops on the strips they come from.
    /// A reel whose top row showed the lower half of a scatter is nudged at the next game: it moves
    /// one step down so that the whole scatter shows in its top two rows, and it does not spin.
    /// </summary>
    public class SlotMatrix
    {
        public const int ReelCount = 5;
        public const int RowCount = 4;

        private SlotSymbol[,] values = new SlotSymbol[ReelCount, RowCount];
        private int[] stops = new int[ReelCount];
        private bool[] nudge = new bool[ReelCount];
        private bool feature;
        private bool generated;

        public SlotMatrix()
        {
        }

        /// <summary>
        /// A matrix showing the given symbols [reel, row].
        /// </summary>
        public SlotMatrix(SlotSymbol[,] values)
        {
            this.values = (SlotSymbol[,])values.Clone();
        }

        public int NudgeCount
        {
            get
            {
                int count = 0;
                foreach (bool n in nudge)
                    if (n)
                        count++;
                return count;
            }
        }

        public bool IsNudge(int reel)
        {
            return nudge[reel];
        }

        public SlotSymbol GetValues(int reel, int row)
        {
            return values[reel, row];
        }

        /// <summary>
        /// Draws new stops; in a normal game after a normal game a scatter cut at the top is nudged in.
        /// </summary>
        public void Generate(PARS pars, bool featureGame)
        {
            bool canNudge = generated && !featureGame && !feature;
            var oldStops = (int[])stops.Clone();
            var nudged = new bool[ReelCount];
            for (int i = 0; i < ReelCount; i++)
                nudged[i] = canNudge && values[i, 0] == SlotSymbol.Scatter2;

            pars.Generate(this, featureGame);
            if (System.Array.IndexOf(nudged, true) < 0)
                return;
            for (int i = 0; i < ReelCount; i++)
                if (nudged[i])
                    stops[i] = oldStops[i] - 1;
            SetStops(pars, stops, featureGame);
            nudge = nudged;
        }

        internal void SetStops(PARS pars, int[] newStops, bool featureGame)
        {
            for (int i = 0; i < ReelCount; i++)
            {
                SlotSymbol[] strip = pars.Strip(i, featureGame);
                stops[i] = (newStops[i] % strip.Length + strip.Length) % strip.Length;
                for (int row = 0; row < RowCount; row++)
                    values[i, row] = strip[(stops[i] + row) % strip.Length];
            }
            nudge = new bool[ReelCount];
            feature = featureGame;
            generated = true;
        }

        public void CopyTo(SlotMatrix other)
        {
            other.values = (SlotSymbol[,])values.Clone();
            other.stops = (int[])stops.Clone();
            other.nudge = (bool[])nudge.Clone();
            other.feature = feature;
            other.generated = generated;
        }

        /// <summary>
        /// Whether the cell shows a scatter: its upper half, or its lower half in the top row.
        /// </summary>
        public bool IsScatter(int reel, int row)
        {
            return values[reel, row] == SlotSymbol.Scatter1 || (row == 0 && values[reel, row] == SlotSymbol.Scatter2);
        }

        /// <summary>
        /// The reel on which the second scatter shows, or -1.
        /// </summary>
        public int SecondScatterAt()
        {
            int count = 0;
            for (int i = 0; i < ReelCount; i++)
                for (int row = 0; row < RowCount; row++)
                    if (IsScatter(i, row) && ++count == 2)
                        return i;
            return -1;
        }
    }
}
