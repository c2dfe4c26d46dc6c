/*
 * A map marker that draws a bitmap rotated to a bearing and shrunk by a scale level, with an
 * optional text label beside, above or below it. The source image is kept in _img and a derived
 * copy in _displayImage. The Scale, Bearing and MarkerImage setters rebuild that copy through
 * RotateAndScaleImageToBearing, which sets ImageSize so that Size and Offset centre the picture on
 * the position. OnRender only draws the prepared copy and the label, and both it and the rebuild
 * ignore any exception.
 */
using GMap.NET;
using GMap.NET.WindowsForms;
using P2ADataLinq;
using P2ADataLinq.Data;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WinFormMap
{
    public class GMapMarkerX : GMapMarker
    {
        /// <summary>
        /// Per-axis drawing factor, the scale level divided by 18. It stays (0, 0) until Scale is
        /// set.
        /// </summary>
        private PointF mScale;

        // backing for Pos : store such that we don't need to go 
        // back and forth repeatedly to doubles
        private GeoPoint _Pos;

        public string Text { get; set; }
        public Font Font { get; set; } = SystemFonts.DefaultFont;
        public Brush Brush { get; set; }

        // store the point for the source AVL observation at this point
        public GeoPoint Pos
        {
            // Built from Position on first read. After that the cached value is returned as is,
            // even if Position changes.
            get
            {
                if (_Pos == null)
                {
                    _Pos = new GeoPoint(this.Position.Lat, this.Position.Lng);
                }
                return _Pos;
            }
            set
            {
                _Pos = value;
                // A null or empty point is still stored but leaves Position where it was.
                if (value != null && !value.IsEmpty)
                {
                    this.Position = new PointLatLng(value.Latitude, value.Longitude);
                }
            }
        }


        private SizeF _ImageSize;
        public SizeF ImageSize 
        { 
            get
            {
                return _ImageSize;
            }
            set
            {
                _ImageSize = value;
                this.Size = new Size((int)Math.Round(_ImageSize.Width), (int)Math.Round(_ImageSize.Height));
                // The image is centred on the position by an Offset of minus half the size.
                // Math.Round rounds halves to even, so a size of 33 by 21 gives Offset (-16, -10).
                this.Offset = new Point((int)Math.Round(-Math.Round(this.Size.Width / 2d, 0)), (int)Math.Round(-Math.Round(this.Size.Height / 2d, 0)));
            }
        }


        private bool disposed;

        /// <summary>
        /// Runs once. It disposes the source image, so the marker owns the image it was given, and
        /// an image shared with other markers is disposed for them too. Clearing goes through the
        /// MarkerImage setter, which also drops the display copy.
        /// </summary>
        public override void Dispose()
        {
            if (!disposed)
            {
                disposed = true;

                if (this.MarkerImage != null)
                {
                    this.MarkerImage.Dispose();
                    this.MarkerImage = null;
                }
                base.Dispose();
            }
        }


        private float _Scale;
        public float Scale
        {
            get { return _Scale; }
            set 
            {
                // Clamping comes before the equality test, and _Scale starts at 0, so the first
                // assignment always rebuilds. Level 18 draws at full size and 9 at half, so a 64
                // by 64 image becomes 32 by 32.
                if (value < 1) { value = 1; }
                if (value > 18) { value = 18; }
                if (_Scale.Equals(value)) { return; }
                _Scale = value;
                mScale = new PointF((float)value / 18, (float)value / 18);

                RotateAndScaleImageToBearing();
            }
        }
        private Image _displayImage;
        private Image _img;

        public GMapMarkerX(PointLatLng Pos, Image b, float scale, double bearing) 
            : this(Pos,b,scale)
        {
            // The three-argument constructor has already stored the image and scale, so setting
            // the bearing rebuilds the copy once more, now rotated.
            this.Bearing = bearing;
        }

        public GMapMarkerX(PointLatLng pos, Image img, float scale) 
            : base(pos)
        {
            if (img != null)
            {
                // _img must be set before Scale, because setting Scale rebuilds the display copy
                // from _img. With a null image nothing is set, and later rebuilds fail inside
                // their try and are ignored.
                this._img = img;
                this._displayImage = img;
                this.Scale = scale;
                this.ImageSize = new SizeF(img.Size.Width * mScale.X, img.Size.Height * mScale.Y);
                this.Offset = new System.Drawing.Point((int)Math.Round(-Math.Round(this.Size.Width / 2d, 0)), (int)Math.Round(-Math.Round(this.Size.Height / 2d, 0)));
            }
        }
                
        public Image MarkerImage       
        {
            get { return _img; }
            set
            {
                if (_img != value)
                {
                    _img = value;
                    _displayImage = value;
                    if (_img != null)
                    {
                        // A new image first takes its unscaled size and is rebuilt only when a
                        // bearing or a factor other than 1 is in effect. UpdateMarkerLocalPosition
                        // then recomputes the on-screen position for the new Size and Offset.
                        this.ImageSize = _img.Size;

                        if (Bearing != 0 || mScale.X != 1 || mScale.Y != 1)
                        {
                            RotateAndScaleImageToBearing();
                        }
                        // ensure we are resetting it when shown
                        if (Overlay != null && Overlay.Control != null)
                        {
                            Overlay.Control.UpdateMarkerLocalPosition(this);
                        }
                    }
                }
            }
        }


        private double _Bearing;

        public double Bearing
        {
            get { return _Bearing; }
            set
            {
                if (_Bearing.Equals(value)) { return; }

                if (value >= 360 || value < 0)
                {
                    // Adding 360 before the modulo handles negatives: -90 gives 270, and 450 gives
                    // 90.
                    value = (value + 360) % 360;
                }

                _Bearing = value;

                RotateAndScaleImageToBearing();
            }
        }


        private object LockRotateScale;

        /// <summary>
        /// Rebuilds the display copy from the unchanged source every time, so rotations never add
        /// up. The new bitmap has the scaled source size, and the previous copy is disposed unless
        /// it is the source itself. The source is drawn rotated about the centre, and corners that
        /// turn past the bitmap's edges are cut off. The closing ImageSize update resizes and
        /// recentres the marker.
        /// </summary>
        private void RotateAndScaleImageToBearing()
        {
            try
            {
                var width = (int)Math.Round(_img.Width * mScale.X);
                var height = (int)Math.Round(_img.Height * mScale.Y);

                if (_img != _displayImage)
                {
                    _displayImage.Dispose();
                }

                _displayImage = new Bitmap(width, height);

                // create a graphics object inside of image
                using (Graphics gr = Graphics.FromImage(_displayImage))
                {
                    gr.TranslateTransform((float)(width / 2d), (float)(height / 2d));
                    gr.RotateTransform((float)_Bearing);
                    gr.TranslateTransform(-(float)(width / 2d), -(float)(height / 2d));
                    gr.DrawImage(_img, 0, 0, _displayImage.Width + 1, _displayImage.Height + 1);
                }
                this.ImageSize = _displayImage.Size;
            }
            // Objects may get disposed while rendering the marker. We'll just ignore this since the map's being destroyed anyway.
            catch (System.Exception)
            { }
        }




        public delegate void RefreshMapCallback();

        private object RenderLock;
       
        public bool DrawTextRectangle { get; set; }
        public bool DrawTextBackground { get; set; }
        public Color BackColor { get; set; }
        public Point TextOffset { get; set; }
        public P2ADataLinq.P2AEnums.HorizontalOffset HorizontalTextPosition { get; set; }
        public P2ADataLinq.P2AEnums.VerticalOffset VerticalTextPosition { get; set; }


        public override void OnRender(Graphics g)
        {
            try
            {
                var ctr_offset = new Point((int)Math.Round(this.Overlay.Control.Width / 2d), (int)Math.Round(this.Overlay.Control.Height / 2d));
                var loc = new Point(this.LocalPosition.X, this.LocalPosition.Y);

                // The copy is drawn at LocalPosition with the marker's Size, which ImageSize keeps
                // equal to the copy's size.
                g.DrawImage(_displayImage, loc.X, loc.Y, this.Size.Width, this.Size.Height);

                // render the text
                if (!String.IsNullOrEmpty(this.Text))
                {
                    var sf = new StringFormat();
                    var pt = new Point(loc.X, loc.Y);

                    var sz = TextRenderer.MeasureText(g, Text, this.Font, new Size(30, 12));
                    // Right and Center only change the StringFormat alignment used when drawing at
                    // pt. Any other value keeps near alignment and moves pt right by half the
                    // source width, or by TextOffset.X when TextOffset is not (0, 0).
                    switch (this.HorizontalTextPosition)
                    {
                        case P2ADataLinq.P2AEnums.HorizontalOffset.Right:
                            sf.Alignment = StringAlignment.Far;
                            break;
                        case P2ADataLinq.P2AEnums.HorizontalOffset.Center:
                            sf.Alignment = StringAlignment.Center;
                            break;
                        case P2ADataLinq.P2AEnums.HorizontalOffset.Left:
                            sf.Alignment = StringAlignment.Near;
                            break;
                        default:
                            sf.Alignment = StringAlignment.Near;
                            if (TextOffset.IsEmpty)
                            {
                                pt.Offset((int)Math.Round(_img.Size.Width / 2d), 0);
                            }
                            else
                            {
                                pt.Offset(TextOffset.X, 0);
                            }
                            break;
                    }

                    // Vertical placement is measured from the image's top. Above puts the text 2
                    // pixels over it, and Below starts 2 pixels under it. Center centres the text
                    // on the copy: text 14 high on a 32-high copy moves down 9. Any other value
                    // uses half the source height, or TextOffset.Y.
                    switch (this.VerticalTextPosition)
                    {
                        case P2ADataLinq.P2AEnums.VerticalOffset.Above:
                            pt.Offset(0, -sz.Height - 2);
                            break;
                        case P2ADataLinq.P2AEnums.VerticalOffset.Center:
                            pt.Offset(0, (int)Math.Round(-sz.Height / 2d + _displayImage.Height / 2d));
                            break;
                        case P2ADataLinq.P2AEnums.VerticalOffset.Below:
                            pt.Offset(0, _displayImage.Height + 2);
                            break;
                        default:
                            if (TextOffset.IsEmpty)
                            {
                                pt.Offset(0, (int)Math.Round(_img.Size.Height / 2d));
                            }
                            else
                            {
                                pt.Offset(0, TextOffset.Y);
                            }
                            break;
                    }

                    // The box grows by 4 pixels each way, giving a 2-pixel margin where the text
                    // starts.
                    sz.Width += 4; sz.Height += 4;
                    Rectangle targetArea = new Rectangle(pt, sz);


                    // The outline is drawn before the fill, so a fill covers its inner side.
                    if (DrawTextRectangle)
                    {
                        Pen p = new Pen(Brush);
                        p.Width = 2; 
                        g.DrawRectangle(p, targetArea);
                        p.Dispose();
                    }

                    if (DrawTextBackground)
                    {
                        var b = new SolidBrush(BackColor);
                        g.FillRectangle(b, targetArea);
                        b.Dispose();
                    }

                    g.DrawString(Text, Font, Brush, targetArea.X+2, targetArea.Y+2, sf);
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
