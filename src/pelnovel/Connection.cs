namespace pelnovel
{
    /// <summary>
    /// Connection data of the library.
    /// </summary>
    public static class Connection
    {
        /// <summary>
        /// The weld data of a connection, as listed by <see cref="IConnectionWeld"/>.
        /// </summary>
        public class weldStructureData
        {
        }
    }
}
