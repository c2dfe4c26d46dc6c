/*
 * A map marker that draws up to three text labels around its position: the main Text, TextAbove
 * and TextBelow, each with an optional outline and background fill. OnRender moves the Graphics
 * origin to the marker's local position, then rotates by Bearing and scales by Scale inside a
 * graphics container. The labels above and below are laid out relative to the measured main label.
 * Scale and Bearing are clamped or wrapped by their setters and only read while rendering.
 */
using P2ADataLinq;
using P2ADataLinq.Data;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GMap.NET.WindowsForms;
using GMap.NET;


namespace WinFormMap
{
    public class GMapMarkerText : GMapMarker
    {
        public string Text { get; set; }
        public Font Font { get; set; }
        public Brush Brush { get; set; }
        public bool DisplayTextAbove { get; set;}

        protected PointF RenderOffset { get; set; }
        public Color BackColor { get; set; }
        public bool DrawTextBackground { get; set; }
        public bool DrawTextRectangle { get; set; }

        public string TextAbove { get; set; }
        public Font FontAbove { get; set; }
        public Brush BrushAbove { get; set; }
        public Color BackColorAbove { get; set; }
        public bool DrawTextBackgroundAbove { get; set; }
        public bool DrawTextRectangleAbove { get; set; }


        public string TextBelow { get; set; }
        public Font FontBelow { get; set; }
        public Brush BrushBelow { get; set; }
        public Color BackColorBelow { get; set; }
        public bool DrawTextBackgroundBelow { get; set; }
        public bool DrawTextRectangleBelow { get; set; }            



        /// <summary>
        /// Holds the drawing factor, not the level given to Scale. It starts at 1, so a marker
        /// whose Scale is never set draws at full size.
        /// </summary>
        private float _Scale = 1;


        private double _Bearing;

        public GMapMarkerText(PointLatLng pos, 
                                string text, 
                                Font font,
                                Brush brush)
            : base(pos)
        { 
            Text = text;
            Font = font;
            Brush = brush;
        }


        public GMapMarkerText(PointLatLng pos,
                                string text,
                                Font font,
                                Brush brush,
                                bool DrawBkGnd,
                                Color BackColor)
            : base(pos)
        {
            Text = text;
            Font = font;
            Brush = brush;
            this.BackColor = BackColor;
            DrawTextBackground = DrawBkGnd;
        }



        public float Scale        
        {
            get { return _Scale; }
            set
            {
                if (_Scale.Equals(value)) { return; }

                // Input is clamped to 1..18 and divided by 12, so 12 draws at full size, 18 at 1.5
                // times and 6 at half. The getter returns this factor, not the level.
                if (value < 1) { value = 1; }
                if (value > 18) { value = 18; }

                _Scale = value / 12f;
            }        
        }        



        public double Bearing       
        {
            get { return _Bearing; }
            set
            {
                if (_Bearing.Equals(value)) { return; }

                // Out-of-range bearings wrap into 0..360: 450 becomes 90, and -90 % 360 stays -90,
                // so 360 is added to give 270.
                if (value >= 360 || value<0)
                {
                    value = value % 360;
                    if (value < 0) { value += 360; }
                }

                _Bearing = value;
            }
        }



        /// <summary>
        /// Repaints the map control unless it is holding invalidation. When called from another
        /// thread, it re-runs itself on the control's thread through Invoke.
        /// </summary>
        private void RefreshMap()
        {
            if (this.Overlay != null && this.Overlay.Control != null && !this.Overlay.Control.HoldInvalidation)
            {
                if (Overlay.Control.InvokeRequired)
                {
                    RefreshMapCallback d = new RefreshMapCallback(RefreshMap);
                    this.Overlay.Control.Invoke(d);
                }
                else
                {
                    this.Overlay.Control.Refresh();
                }
            }
        }


        public delegate void RefreshMapCallback();


        public override void OnRender(Graphics g)
        {
            Rectangle rect = new Rectangle();

            // EndContainer restores only the rotation and scale set inside the container. The
            // translation made before BeginContainer is undone explicitly at the end, so the
            // shared Graphics goes back to the caller as it came.
            g.TranslateTransform(this.LocalPosition.X, this.LocalPosition.Y);
            var gc = g.BeginContainer();
            g.RotateTransform((float)this.Bearing);
            g.ScaleTransform(Scale, Scale);

            if (!String.IsNullOrEmpty(Text))
            {
                // The measured size gets 2 pixels of padding in each direction, so text measuring
                // 40 by 14 gives a 42 by 16 box.
                var sizef = TextRenderer.MeasureText(g,Text, Font, new Size(30, 10));
                sizef.Width += 2;
                sizef.Height += 2;
                rect = new Rectangle(new Point(0,0),sizef);

                Point OffsetPoint;
                // A box centred on the anchor starts at (-21, -8). With DisplayTextAbove its
                // bottom edge sits on the anchor, so it starts at (-21, -16).
                if (!DisplayTextAbove)
                    OffsetPoint = new Point((int)Math.Round(-sizef.Width / 2d), (int)Math.Round(-sizef.Height / 2d));
                else
                    OffsetPoint = new Point((int)Math.Round(-sizef.Width / 2d), -sizef.Height);

                rect.Offset(OffsetPoint);

                // The outline is drawn first and the fill after it, so a filled background paints
                // over the inner side of the 2-pixel outline.
                if (DrawTextRectangle)
                {
                    Pen p = new Pen(Brush) { Width = 2F };
                    g.DrawRectangle(p, rect);
                    p.Dispose();
                }

                if (DrawTextBackground)
                {
                    SolidBrush b = new SolidBrush(BackColor);
                    g.FillRectangle(b, rect);
                    b.Dispose();
                }

                // The text starts 2 pixels inside the box.
                g.DrawString(Text, Font, Brush, rect.X+2, rect.Y+2);
            }


            // rect stays the all-zero default when Text is empty, and the label code below uses
            // that to tell whether a main label exists.
            Point TextAboveOffset = new Point(0,0);
            Point TextBelowOffset = new Point(0, 0);

            if (!String.IsNullOrEmpty(TextAbove))
            {
                var sizef = TextRenderer.MeasureText(g, TextAbove, Font, new Size(30, 10));

                // With a main label, the above label sits 2 pixels over the top of a centred main
                // box: half the main height plus its own height up. Without one, its bottom is 2
                // pixels above the anchor.
                if (!rect.IsEmpty)
                    TextAboveOffset.Offset((int)Math.Round(-sizef.Width / 2d), (int)Math.Round(-(rect.Height) / 2d - sizef.Height - 2));
                else
                    TextAboveOffset.Offset((int)Math.Round(-sizef.Width / 2d - 2), -sizef.Height - 2);

                Rectangle rectAbove = new Rectangle(TextAboveOffset, sizef);

                if (DrawTextRectangleAbove)
                {
                    Pen p = new Pen(BrushAbove) { Width = 2F };
                    g.DrawRectangle(p, rectAbove);
                    p.Dispose();
                }

                if (DrawTextBackgroundAbove)
                {
                    SolidBrush b = new SolidBrush(BackColorAbove);
                    g.FillRectangle(b, rectAbove);
                    b.Dispose();
                }

                // DrawString needs FontAbove and BrushAbove to be set whenever TextAbove is, as
                // neither constructor sets them.
                g.DrawString(TextAbove, FontAbove, BrushAbove, rectAbove);
            }


            if (!String.IsNullOrEmpty(TextBelow))
            {
                var sizeg = TextRenderer.MeasureText(g, TextBelow, Font, new Size(30, 10));

                // Without a main label, the below label's top is half its own height below the
                // anchor. With one, its top is 2 pixels under the bottom of a centred main box.
                if (rect.IsEmpty)
                    TextBelowOffset.Offset((int)Math.Round(-sizeg.Width / 2d), (int)Math.Round(sizeg.Height / 2d));
                else
                    TextBelowOffset.Offset((int)Math.Round(-sizeg.Width / 2d), (int)Math.Round((rect.Height / 2d + 2)));

                Rectangle rectBelow = new Rectangle(TextBelowOffset, sizeg);

                if (DrawTextRectangleBelow)
                {
                    Pen p = new Pen(BrushBelow) { Width = 2F };
                    g.DrawRectangle(p, rectBelow);
                    p.Dispose();
                }

                if (DrawTextBackgroundBelow)
                {
                    SolidBrush b = new SolidBrush(BackColorBelow);
                    g.FillRectangle(b, rectBelow);
                    b.Dispose();
                }

                // FontBelow and BrushBelow likewise must be set for TextBelow to draw.
                g.DrawString(TextBelow, FontBelow, BrushBelow, rectBelow);
            }

            g.EndContainer(gc);

            g.TranslateTransform(-this.LocalPosition.X, -this.LocalPosition.Y);
        }
    }
}
