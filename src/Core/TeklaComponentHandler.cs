namespace DrawTools.Core
{
    /// <summary>
    /// Access to Tekla Structures objects.
    /// </summary>
    public static class TeklaComponentHandler
    {
        /// <summary>
        /// Drawing objects.
        /// </summary>
        public static class Drawings
        {
            /// <summary>
            /// Drawing views.
            /// </summary>
            public static class View
            {
                /// <summary>
                /// Gets the view's properties, among them its scale.
                /// </summary>
                public static Tekla.Structures.Drawing.View.ViewAttributes GetView(ref Tekla.Structures.Drawing.View view)
                {
                    // The view is only read here; passing it by ref does not replace it.
                    return view.Attributes;
                }
            }
        }
    }
}
