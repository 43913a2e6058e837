namespace pelnovel
{
    /// <summary>
    /// Mathematical constants and the Tekla Structures version the program is made for.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The number pi.
        /// </summary>
        public const double PI = System.Math.PI;

        /// <summary>
        /// Multiplier from degrees to radians.
        /// </summary>
        public const double DEG_TO_RAD = PI / 180.0;

        /// <summary>
        /// Multiplier from radians to degrees.
        /// </summary>
        public const double RAD_TO_DEG = 180.0 / PI;

        private const string TeklaStructuresVersion = "2023";

        /// <summary>
        /// Gets the Tekla Structures version the program is made for, e.g. "2023".
        /// </summary>
        public static string GetTSVersion()
        {
            return TeklaStructuresVersion;
        }
    }
}
