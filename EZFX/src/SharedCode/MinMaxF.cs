namespace EZFX.SharedCode {

    /*
     * Struct for storing float with MinMax constraints.
     */

    public struct MinMaxF
    {
        /// <summary>
        /// Used as a range to pick from, but the two bounds are never ordered or checked.
        /// </summary>
        public float minValue;
        public float maxValue;

        /// <summary>
        /// Constructor that sets both min and max values to the same float value.
        /// </summary>
        /// <param name="both">Value that sets both min and max.</param>
        public MinMaxF(float both)
        {
            minValue = both;
            maxValue = both;
        }

        /// <summary>
        /// Constructor that sets min and max individually.
        /// </summary>
        /// <param name="min">Minimum value.</param>
        /// <param name="max">Maximum value.</param>
        public MinMaxF(float min, float max)
        {
            minValue = min;
            maxValue = max;
        }

        /// <summary>
        /// Returns MinMaxF struct with min and max values both as 1.0f.
        /// </summary>
        public static MinMaxF One
        {
            get {
                // Returns a new value on each read, so changing the result never affects One.
                return new MinMaxF(1.0f);
            }
                
        }

        /// <summary>
        /// Returns MinMaxF struct with min and max values both as 0.0f.
        /// </summary>
        public static MinMaxF Zero
        {
            get {
                return new MinMaxF(0.0f);
            }
        }
    }
}
