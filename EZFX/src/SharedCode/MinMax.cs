namespace EZFX.SharedCode {
    /*
     * Struct for storing integer with MinMax constraints.
     */

    public struct MinMax
    {
        /// <summary>
        /// Nothing enforces minValue &lt;= maxValue; callers get whatever was stored.
        /// </summary>
        public int minValue;
        public int maxValue;

        /// <summary>
        /// Constructor that sets both min and max values to the same integer value.
        /// </summary>
        /// <param name="both">Value that sets both min and max.</param>
        public MinMax(int both)
        {
            // A single value gives a fixed range with no random spread.
            minValue = both;
            maxValue = both;
        }

        /// <summary>
        /// Constructor that sets min and max individually.
        /// </summary>
        /// <param name="min">Minimum value.</param>
        /// <param name="max">Maximum value.</param>
        public MinMax(int min, int max)
        {
            minValue = min;
            maxValue = max;
        }

        /// <summary>
        /// Returns MinMax struct with min and max values both existing at one (1).
        /// </summary>
        public static MinMax One
        {
            get {
                return new MinMax(1, 1);
            }
        }
    }
}
