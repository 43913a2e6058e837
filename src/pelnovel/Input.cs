namespace pelnovel
{
    /// <summary>
    /// Defaults for input values.
    /// </summary>
    public static class Input
    {
        /// <summary>
        /// Sets the value to the default when it is empty.
        /// </summary>
        public static void Def(ref string value, string defaultValue)
        {
            // Null and empty both take the default; whitespace is kept.
            if (string.IsNullOrEmpty(value))
                value = defaultValue;
        }
    }
}
