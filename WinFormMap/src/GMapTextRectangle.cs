/*
 * Draws a caption on the map from the marker point, optionally over a background filled with
 * BackColor. The two constructors store the caption, font and brush directly and measure the
 * initial caption to set Size; the second also takes the background flag and colour. OnRender then
 * fills the background, if enabled, and draws the caption at LocalPosition.
 */
using GMap.NET;
using GMap.NET.WindowsForms;
using P2ADataLinq;
using P2ADataLinq.Data;
using System.Drawing;

using System.Windows.Forms;

namespace WinFormMap
{
    /// <summary>
    /// Text marker anchored by its top-left corner at the map point, unlike GMapMarkerText, which
    /// centres its caption.
    /// </summary>
    public class GMapTextRectangle : GMapMarker
    {
        /// <summary>
        /// Holds the caption; the constructors write it directly, so they bypass the Text setter.
        /// </summary>
        private string _Text;
        public string Text 
        { 
            get { return _Text; } 
            set 
            {
                _Text = value;
                TextRenderer.MeasureText(Text, Font);
            } 
        } 
        public Font Font { get; set; }
        public Brush Brush { get; set; } 

        public bool DisplayTextAbove { get; set; }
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
              
        public GMapTextRectangle(PointLatLng Location, string text, Font font, Brush brush) :
            base(Location)
        {
            // Size, which hit testing uses, is measured once here from the initial text; setting
            // Text later does not update it.
            var sz = TextRenderer.MeasureText(text, font);
            this.Size = sz;            
            // Lets the map's hit testing consider this marker inside the Size measured above.
            this.IsHitTestVisible = true;
            this._Text = text;
            this.Font = font;
            this.Brush = brush;
        }


        public override void OnRender(Graphics g)
        {
            // The background is measured from the current text each frame and filled before the
            // text is drawn, so it sits behind the text.
            if (DrawTextBackground)
            {
                var sz = TextRenderer.MeasureText(g, Text, Font, new Size(30, 10));
                // The background box starts at the same LocalPosition the text is drawn from, so
                // box and text share their top-left corner.
                Rectangle r = new Rectangle(this.LocalPosition, sz);
                SolidBrush b = new SolidBrush(BackColor);
                g.FillRectangle(b, r);
                b.Dispose();
            }

            // Draws at LocalPosition with no inset, unlike GMapMarkerText, which draws its caption
            // 2 px inside its box.
            g.DrawString(
                this._Text,
                this.Font,
                this.Brush,
                new PointF(this.LocalPosition.X, this.LocalPosition.Y)
                );

        }


        /// <summary>
        /// Same setup as the first constructor, plus the background: with DrawBkGnd true, OnRender
        /// fills a box in BackColor behind the caption.
        /// </summary>
        public GMapTextRectangle(PointLatLng Location,
                                    string text,
                                    Font font,
                                    Brush brush,
                                    bool DrawBkGnd,
                                    Color BackColor)
                            :
                                base(Location)
        {
            // Hit-test size comes from this initial text as well, so a longer caption set later
            // stays outside it.
            var sz = TextRenderer.MeasureText(text, font);
            this.Size = sz;
            this.IsHitTestVisible = true;
            this._Text = text;
            this.Font = font;
            this.Brush = brush;
            this.BackColor = BackColor;
            this.DrawTextBackground = DrawBkGnd;
        }
    }
}
