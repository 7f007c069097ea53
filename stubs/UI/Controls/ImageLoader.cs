// Stand-in for the platform's image loader (Torrimex.Obdatra.Common.UI.ImageLoader): gives the bitmap of an
// embedded image resource by its full resource name, or a blank placeholder when no loaded assembly has it.
using System;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace Torrimex.Obdatra.Common.UI
{
    /// <summary>
    /// Loads images embedded as resources in the loaded assemblies.
    /// </summary>
    public class ImageLoader
    {
        #region Fields

        private const int PlaceholderSize = 64;

        private static readonly ImageLoader _instance = new ImageLoader();

        #endregion

        #region Properties

        /// <summary>
        /// The loader.
        /// </summary>
        public static ImageLoader IL
        {
            get { return _instance; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The bitmap of the embedded resource of that name, searched in every loaded assembly; a blank
        /// placeholder bitmap when none has it.
        /// </summary>
        public Bitmap GetBitmap(string resourceName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                {
                    continue;
                }
                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                {
                    if (stream != null)
                    {
                        // Copied, so the bitmap does not depend on the resource stream staying open.
                        using (Bitmap bitmap = new Bitmap(stream))
                        {
                            return new Bitmap(bitmap);
                        }
                    }
                }
            }
            return new Bitmap(PlaceholderSize, PlaceholderSize);
        }

        #endregion
    }
}
