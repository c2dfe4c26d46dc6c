/*
 * Shows an image with a text label under it as the visual of a GMap.NET marker, and keeps the
 * marker anchored as the label or image changes. The text, font, image and image-size setters
 * measure the text block with P2ADataLinq.Helper.MeasureString and collapse the label when that
 * size is empty. They then grow the control to the wider of image and label, and reset the marker
 * offset so the control is centred horizontally and the image vertically on the map point.
 * Aircraft property changes move the marker on the UI thread. Mouse handlers turn a short press
 * and release into a click event, and lift the marker above others while it is hovered.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Input;
using GMap.NET.WindowsPresentation;
using GMap.NET;
using WelmeDor;

namespace WelmeDor.Map
{
  public partial class ImageLabelMarker : UserControl
  {
    /// <summary>
    /// Hosting marker whose Offset and ZIndex the setters and handlers write; it must be non-null
    /// before any of them run, which is why the constructor assigns it first.
    /// </summary>
    public GMapMarker mapMarker = null;

       /// <summary>
       /// Backing store for Heading, written only by the TrueHeading update in
       /// onP2A_PropertyChanged.
       /// </summary>
       uint _Heading;
        public delegate void MarkerContextMenuHandler(object sender, RoutedEventArgs e);
    /// <summary>
    /// Raised after a context menu item click, once ContextMenuItemClickedName already holds that
    /// item's Name, so subscribers can read it from the sender.
    /// </summary>
    public event MarkerContextMenuHandler OnContextMenu_Clicked;

    /// <summary>
    /// Assigns mapMarker before ImageResourceName because the image setter writes mapMarker.Offset;
    /// with the default empty name the image setter does nothing, so the image keeps the source
    /// given in XAML.
    /// </summary>
    public ImageLabelMarker(GMapMarker Marker, string imageResourceName = "")
    {
      InitializeComponent();

      mapMarker = Marker;

      // A Tag already set on the control is kept; otherwise the control shares the marker's Tag.
      if (this.Tag == null)
                this.Tag = mapMarker.Tag;

            ImageResourceName = imageResourceName;


                // set handlers
                this.Loaded += new RoutedEventHandler(marker_Loaded);
                this.MouseEnter += new System.Windows.Input.MouseEventHandler(marker_MouseEnter);
                this.MouseLeave += new System.Windows.Input.MouseEventHandler(marker_MouseLeave);
                this.MouseDown += new System.Windows.Input.MouseButtonEventHandler(marker_MouseDown);
                this.MouseUp += new System.Windows.Input.MouseButtonEventHandler(marker_MouseUp);
                this.SizeChanged += new SizeChangedEventHandler(marker_SizeChanged);
                this.Unloaded += new RoutedEventHandler(marker_Unloaded);
            }

    /// <summary>
    /// The sender is cast to MenuItem, and its Name identifies the chosen entry.
    /// </summary>
    void ContextMenuItem_Click(Object sender, RoutedEventArgs e)
    {
            MenuItem mi = sender as MenuItem;
            ContextMenuItemClickedName = mi.Name;
            if (OnContextMenu_Clicked != null)
            OnContextMenu_Clicked(this, e );
    }

    public string ContextMenuItemClickedName { get; set; }
    public uint Heading
        {
      get
        {
        return _Heading;
        }
      set
        {
        _Heading = value;
        }
        }
    #region region UserControlText
    /// <summary>
    /// Setting the text lays the marker out again. Example with a 32x32 image, a 60x14 measured
    /// text and borders of 1: border height ceil(14+4+2)=20, Width max(32, 60+4+2)=66, Height
    /// 32+14+6=52, Offset (-33, -16), so the image centre sits on the map point.
    /// </summary>
    public string Text
        {
      get
        {
        return _Text;
        }
      set
        {
        txtBlk.Text = value;
        _Text = value;
                // fit rect to txtlk width
          System.Drawing.Size sz = P2ADataLinq.Helper.MeasureString(ref txtBlk);
          // An empty measured size, as for empty text, collapses the text block, and the size
          // below then comes from the image and the border allowance only.
          if (sz.IsEmpty)
          {
            txtBlk.Visibility = Visibility.Collapsed; ;
          }
          else
          {
            txtBlk.Visibility = Visibility.Visible;
            txtBorder.Height = Math.Ceiling(sz.Height + 4 + 2 * txtBorder.BorderThickness.Top);
              txtBlk.Height = sz.Height + 6 * txtBorder.BorderThickness.Bottom;
          }
                // adjust size
          this.Width = Math.Max(image.Width, sz.Width + 4 + 2 * txtBorder.BorderThickness.Left);
          this.Height = image.Height + sz.Height + 6 * txtBorder.BorderThickness.Bottom;
                  // adjust positiion
                  mapMarker.Offset = new Point(-this.Width / 2, -image.Height / 2);
                }
            } // Text

    /// <summary>
    /// Same layout as Text, run again because a new font size changes the measured text.
    /// </summary>
    public double TextFontSize
        {
      get
        {
        return _TextFontSize;
        }
      set
        {
        txtBlk.FontSize = value;
        _TextFontSize = value;
                // fit rect to txtlk width
          System.Drawing.Size sz = P2ADataLinq.Helper.MeasureString(ref txtBlk);
          if (sz.IsEmpty)
          {
            txtBlk.Visibility = Visibility.Collapsed; ;
          }
          else
          {
            txtBlk.Visibility = Visibility.Visible;
            txtBorder.Height = Math.Ceiling(sz.Height + 4 + 2 * txtBorder.BorderThickness.Top);
              txtBlk.Height = sz.Height + 6 * txtBorder.BorderThickness.Bottom;
          }
                // adjust size
                this.Width = Math.Max(image.Width, sz.Width + 4 + 2 * txtBorder.BorderThickness.Left);
        this.Height = image.Height + sz.Height + 6 * txtBorder.BorderThickness.Bottom;
                // adjust positiion
                mapMarker.Offset = new Point(-this.Width / 2, -image.Height / 2);
              }
        }    // TextFontSize

    /// <summary>
    /// Same layout after a style change, except that txtBlk.Height is left as is and the control
    /// height adds 4 plus twice the bottom border instead of six times it.
    /// </summary>
    public FontStyle TextFontStyle
        {
      get
        {
        return _TextFontStyle;
        }
      set
        {
        txtBlk.FontStyle = value;
        _TextFontStyle = value;
                // fit rect to txtlk width
          System.Drawing.Size sz = P2ADataLinq.Helper.MeasureString(ref txtBlk);
          if (sz.IsEmpty)
          {
            txtBlk.Visibility = Visibility.Collapsed; ;
          }
          else
          {
            txtBlk.Visibility = Visibility.Visible;
            txtBorder.Height = Math.Ceiling(sz.Height + 4 + 2 * txtBorder.BorderThickness.Top);
                      }
                // adjust size
                this.Width = Math.Max(image.Width, sz.Width + 4 + 2 * txtBorder.BorderThickness.Left);
          this.Height = image.Height + sz.Height + 4 + 2 * txtBorder.BorderThickness.Bottom;
                // adjust positiion
                mapMarker.Offset = new Point(-this.Width / 2, -image.Height / 2);
              }
        }    // TextFontStyle

    private string _ImageResourceName;
    /// <summary>
    /// Loads the named file from the application's Resources folder through a pack URI. An empty
    /// string is ignored entirely; null is stored and hides the Image instead of loading anything.
    /// </summary>
    public string ImageResourceName
        {
      get
        {
        return _ImageResourceName;
        }
      set
        {
          if (value != "")
          {
            _ImageResourceName = value;
            if (value != null)
            {
              BitmapImage image1 = new BitmapImage(new Uri("pack://application:,,,/Resources/" + _ImageResourceName));
              image.Source = image1;
              System.Drawing.Size sz = P2ADataLinq.Helper.MeasureString(ref txtBlk);
              // adjust size
              this.Width = Math.Max(image1.Width, sz.Width + 4 + 2 * txtBorder.BorderThickness.Left);
              this.Height = image.Height + sz.Height + 4 + 2 * txtBorder.BorderThickness.Bottom;
                          if (sz.IsEmpty)
                          {
                              txtBlk.Visibility = Visibility.Collapsed; 
                          }
                          else
                          {
                              txtBlk.Visibility = Visibility.Visible;
                          }
                    // adjust positiion
                    mapMarker.Offset = new Point(-this.Width / 2, -image1.Height / 2);
                  }
                else
              image.Visibility = Visibility.Collapsed;
          }
        }
        } // ImageResourceName
    private Size _ImageSize;
        public Size ImageSize
        {
      get
        {
        return _ImageSize;
        }
      set
        {
        // Only a changed size triggers layout; assigning an equal Size again does nothing.
        if (value != _ImageSize)
        {
          _ImageSize = value;
          // The Image element is sized explicitly, so the layout below reads these values back as
          // image.Width and image.Height.
          image.Width = value.Width;
          image.Height = value.Height;
          // fit rect to txtlk width
          System.Drawing.Size sz = P2ADataLinq.Helper.MeasureString(ref txtBlk);
          if (sz.IsEmpty)
          {
            txtBlk.Visibility = Visibility.Collapsed; 
          }
          else
                    { 
            txtBlk.Visibility = Visibility.Visible;
          }
          // adjust size
          this.Width = Math.Max(image.Width, sz.Width + 4 + 2 * txtBorder.BorderThickness.Left);
          this.Height = image.Height + sz.Height + 4 + 2 * txtBorder.BorderThickness.Bottom;
           // adjust positiion
          mapMarker.Offset = new Point(-this.Width / 2, -image.Height / 2);
          }
        }
              }
    #endregion



    /// <summary>
    /// Handles change notices from P2ADataLinq. Only senders whose exact runtime type is UserAcft
    /// are handled, and only the TrueHeading and Position properties.
    /// </summary>
    public void onP2A_PropertyChanged(object sender, P2ADataLinq.P2A_PropertyChangedEventArgs e)
        {
      if (sender.GetType() == typeof(P2ADataLinq.UserAcft))
        {
        switch (e.PropertyName)
          {
          case "TrueHeading":
                        try
                        {
                            // Unboxing needs NewValue to be a boxed uint; any other value throws,
                            // the exception is swallowed and Heading keeps its previous value.
                            Heading = (uint)(e.NewValue);
                        }
                        catch (Exception)
                        {
                        }
                        break;
          case "Position":
            P2ADataLinq.Data.GeoPoint pos = ((P2ADataLinq.Data.GeoPoint)e.NewValue);
            // Invoke runs the position assignment on the application's dispatcher thread and
            // blocks until it finishes; the returned position is discarded.
            Application.Current.Dispatcher.Invoke(new Func<PointLatLng>(() => { return  (mapMarker.Position = pos.GMapPos); }));
            break;
          }
        }
        }

    #region region Marker Event Handlers
    /// <summary>
    /// Re-centres after any size change, using the same offset rule as the setters.
    /// </summary>
    private void marker_SizeChanged(object sender, SizeChangedEventArgs e)
    {
            // adjust positiion
            mapMarker.Offset = new Point(-this.Width / 2, -image.Height / 2);
    }

    /// <summary>
    /// Pointer position at the last left-button press, relative to this control; a press of another
    /// button leaves it unchanged, starting at (0,0).
    /// </summary>
    Point downPt;
    /// <summary>
    /// Raised for a left release that lies closer to the press than the system drag distances in
    /// both axes.
    /// </summary>
    public event MouseButtonEventHandler marker_MouseClick;

    private void marker_MouseDown(object sender, MouseButtonEventArgs e)
    {
      if (e.LeftButton == MouseButtonState.Pressed)
      {
        downPt = e.GetPosition(this);
      }
    }

    private void marker_MouseUp(object sender, MouseButtonEventArgs e)
    {
      // lock selection
      if (e.LeftButton == MouseButtonState.Released)
      {
        // Example: a press at (10,10) and a release at (12,11) count as a click as long as the
        // horizontal and vertical drag minimums exceed 2 and 1 pixels.
        if (Math.Abs(downPt.X - e.GetPosition(this).X) < SystemParameters.MinimumHorizontalDragDistance)
        {
          if (Math.Abs(downPt.Y - e.GetPosition(this).Y) < SystemParameters.MinimumVerticalDragDistance)
          {
            if (marker_MouseClick != null)
              marker_MouseClick(sender, e);
          }
        }
      }
    }

    private void marker_MouseLeave(object sender, MouseEventArgs e)
    {
      // Undoes the +10000 from MouseEnter, so a paired enter and leave return ZIndex to where it
      // started.
      mapMarker.ZIndex -= 10000;
    }

    private void marker_MouseEnter(object sender, MouseEventArgs e)
    {
      // Lifts the hovered marker above markers whose ZIndex is lower by more than 10000.
      mapMarker.ZIndex += 10000;
    }

    /// <summary>
    /// Detaches handlers attached in the constructor, including this one.
    /// </summary>
    private void marker_Unloaded(object sender, RoutedEventArgs e)
    {
      // remove events
      this.Loaded -= new RoutedEventHandler(marker_Loaded);
      this.MouseEnter -= new System.Windows.Input.MouseEventHandler(marker_MouseEnter);
      this.MouseLeave -= new System.Windows.Input.MouseEventHandler(marker_MouseLeave);
      this.SizeChanged -= new SizeChangedEventHandler(marker_SizeChanged);
      this.Unloaded -= new RoutedEventHandler(marker_Unloaded);
    }

    /// <summary>
    /// Hides both the text block and its border when the control loads with no text, so an
    /// unlabeled marker shows only its image.
    /// </summary>
    private void marker_Loaded(object sender, RoutedEventArgs e)
    {
            if (txtBlk.Text.Length == 0)
            {
                txtBlk.Visibility = Visibility.Collapsed;
                txtBorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                txtBlk.Visibility = Visibility.Visible;
                txtBorder.Visibility = Visibility.Visible;
            }
    }
    #endregion

    #region region UserControlText
    private string _Text;
    private double _TextFontSize;
    private FontStyle _TextFontStyle;

    public System.Windows.Media.Brush TextBorderBrush
    {
      get
      {
        return txtBorder.BorderBrush;
      }
      set
      {
        txtBorder.BorderBrush = value;
      }
    }
    public System.Windows.Media.Brush TextBackGround
    {
      get
      {
        return txtBorder.Background;
      }
      set
      {
        txtBorder.Background = value;
      }
    }

    public System.Windows.Media.Brush TextForeground
    {
      get
      {
        return txtBlk.Foreground;
      }
      set
      {
        txtBlk.Foreground = value;
      }
    }
        #endregion

    }
}
