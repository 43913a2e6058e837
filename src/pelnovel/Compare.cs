namespace pelnovel
{
    /// <summary>
    /// Comparison of lengths (mm) with a tolerance: values closer than <see cref="Tolerance"/> are equal.
    /// </summary>
    public static class Compare
    {
        /// <summary>
        /// The largest difference of two equal values.
        /// </summary>
        public const double Tolerance = 0.001;

        /// <summary>
        /// a equals b.
        /// </summary>
        public static bool EQ(double a, double b)
        {
            return System.Math.Abs(a - b) <= Tolerance;
        }

        /// <summary>
        /// a is less than b.
        /// </summary>
        public static bool LT(double a, double b)
        {
            return a < b - Tolerance;
        }

        /// <summary>
        /// a is greater than b.
        /// </summary>
        public static bool GT(double a, double b)
        {
            return a > b + Tolerance;
        }

        /// <summary>
        /// a is greater than or equal to b.
        /// </summary>
        public static bool GE(double a, double b)
        {
            return !LT(a, b);
        }

        /// <summary>
        /// a is less than or equal to b.
        /// </summary>
        public static bool LE(double a, double b)
        {
            return !GT(a, b);
        }
    }
}
