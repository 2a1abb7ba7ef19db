using System.Drawing;

namespace TELLAVIA.Properties
{
    /// <summary>
    /// Images embedded in the assembly; header.png is placeholder art.
    /// </summary>
    internal class Resources
    {
        internal static Image header
        {
            get { return Image.FromStream(typeof(Resources).Assembly.GetManifestResourceStream("TELLAVIA.Properties.header.png")); }
        }
    }
}
