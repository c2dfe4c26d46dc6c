using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WelmeDor.UIControls
{
    /// <summary>
    /// A button showing an image from the program's Resources folder beside a text. Foreground
    /// takes a colour name, as the other buttons of UIControls do.
    /// </summary>
    public class ImageButton : Button
    {
        private readonly Image image = new Image { Width = 24, Height = 24, Margin = new Thickness(0, 0, 6, 0) };
        private readonly TextBlock text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };
        private string imageSource;

        public ImageButton()
        {
            HorizontalContentAlignment = HorizontalAlignment.Left;
            Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { image, text } };
        }

        public string ImageSource
        {
            get => imageSource;
            set
            {
                imageSource = value;
                image.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/" + value));
            }
        }

        public string Text { get => text.Text; set => text.Text = value; }

        public new string Foreground
        {
            get => new BrushConverter().ConvertToString(base.Foreground);
            set => base.Foreground = (Brush)new BrushConverter().ConvertFromString(value);
        }
    }

    /// <summary>
    /// The same button, named by its image resource (the waypoint choices of WptKeyboard).
    /// </summary>
    public class ImageTextButton : ImageButton
    {
        public string ImageResourceName { get => ImageSource; set => ImageSource = value; }
    }
}
