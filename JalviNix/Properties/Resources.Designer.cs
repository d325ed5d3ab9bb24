namespace JalviNix.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx: the product name handed to the licence check and
    /// the images of the Export button and the Save As MSG menu item.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("JalviNix.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string NSF_to_PST_Converter
        {
            get { return ResourceManager.GetString("NSF_to_PST_Converter", Culture); }
        }

        internal static global::System.Drawing.Bitmap export
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("export", Culture); }
        }

        internal static global::System.Drawing.Bitmap Save
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Save", Culture); }
        }
    }
}
