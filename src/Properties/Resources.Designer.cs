namespace RalleRo.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Properties/Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("RalleRo.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// The built-in background of the trailer notice.
        /// </summary>
        internal static Bitmap TrailerList
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("TrailerList");
            }
        }
    }
}
