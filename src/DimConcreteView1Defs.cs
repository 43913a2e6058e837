using pelnovel;

namespace DrawTools
{
    /// <summary>
    /// Contains information about dimensioning defs of the first concrete view
    /// </summary>
    public class DimConcreteView1Defs : DimConcreteView2Defs
    {
        // declare a singleton object of DimConcreteView1Defs
        static DimConcreteView1Defs instance = null;
        /// <summary>
        /// Get the instance to this singelton class
        /// </summary>
        public static new DimConcreteView1Defs GetInstance()
        {
            if (instance == null)
            {
                instance = new DimConcreteView1Defs();
            }
            return instance;
        }
        /// <summary>
        /// Uses its own fixed settings file, so view 1 and view 2 never share values. GetInstance
        /// hides the base method, so the static type at the call decides which singleton is
        /// returned.
        /// </summary>
        public override Settings Settings
        {
            get
            {
                if (settings == null)
                {
                    settings = new Settings("standard.dimconcreteview");
                }
                return settings;
            }
        }
    }
}
