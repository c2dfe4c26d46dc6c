using System.Drawing;

namespace WinFormMap.Properties
{
    /// <summary>
    /// The control's images. The original image files are not in the repository, so each one is a
    /// blank (transparent) placeholder of its size.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap airplaneGold32 => new Bitmap(32, 32);
        internal static Bitmap airplaneGold16 => new Bitmap(16, 16);
    }
}
