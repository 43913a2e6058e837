namespace DrawTools.Core
{
    /// <summary>
    /// The Tekla Structures session the program runs in.
    /// </summary>
    public static class Session
    {
        private const string DefaultRoleName = "ROLE";

        /// <summary>
        /// Gets the name of the session's user role; Tekla Structures gives the program no role, so every
        /// session has the default role.
        /// </summary>
        public static string GetTeklaActiveSessionRoleName()
        {
            // Always returns the constant "ROLE", whatever the session.
            return DefaultRoleName;
        }
    }
}
