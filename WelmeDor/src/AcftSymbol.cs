/*
 * Holds a bitmap image paired with a name, with no other behavior.
 */
using System.Windows.Media.Imaging;

namespace WelmeDor
{
    public class AcftSymbol
    {
        public BitmapImage Img { get; set; }
        public string Name { get; set; }
    }
}
