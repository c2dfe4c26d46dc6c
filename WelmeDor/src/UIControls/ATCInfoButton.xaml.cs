/*
 * A two-line WPF control whose string properties map straight onto a bordered top and bottom text
 * block. Colors are converted to and from strings by BrushConverter, so "Navy" or "#FF000080" are
 * valid values. Background colors both the border's fill and its outline. ForegroundColor sets
 * both texts but reads back only the top one. InfoFontSize relies on double.Parse with the current
 * culture, so text that is not numeric throws.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelmeDor.UIControls
{
    /// <summary>
    /// Interaction logic for ATCInfoButton.xaml
    /// </summary>
    public partial class ATCInfoButton : UserControl
    {
        public ATCInfoButton()
        {
            InitializeComponent();
        }
        public string Title { get { return TextTop.Text; } set { TextTop.Text = value; } }
        public string Info { get { return TextBottom.Text; } set { TextBottom.Text = value; } }

        public string InfoFontSize { get { return TextBottom.FontSize.ToString(); } set { TextBottom.FontSize =double.Parse( value); } }

        public string Background { get { return new BrushConverter().ConvertToString(mainBorder.Background); } set { mainBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFromString(value); mainBorder.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFromString(value); } }
        public string ForegroundColor { get { return ForegroundTop ; } set { ForegroundTop = value; ForegroundBottom = value; } }

        public string ForegroundTop { get { return new BrushConverter().ConvertToString(TextTop.Foreground); } set { TextTop.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(value); } }
        public string ForegroundBottom { get { return new BrushConverter().ConvertToString(TextBottom.Foreground); } set { TextBottom.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(value); } }
    }
}
