/*
 * A two-point route drawn as a straight 2-pixel line, in the stroke's colour, between its start
 * and end. Any exception while drawing is ignored.
 */
using GMap.NET;
using GMap.NET.WindowsForms;
using P2ADataLinq;
using P2ADataLinq.Data;
using System;
using System.Drawing;

namespace WinFormMap
{
    public class GMapRouteX : GMapRoute
    {
        public GMapRouteX(PointLatLng FmPt, PointLatLng ToPt, string Name) :
            base(
                new PointLatLng[2] { FmPt, ToPt },
                Name
            )
        { }


        public override void OnRender(Graphics g)
        {
            try
            {
                // LocalPoints holds the two points projected to control pixels, truncated here to
                // whole pixels.
                Point from = new Point((int)this.LocalPoints[0].X, (int)this.LocalPoints[0].Y);
                Point to = new Point((int)this.LocalPoints[1].X, (int)this.LocalPoints[1].Y);

                Pen p = new Pen(Stroke.Color);
                p.Width = 2;
                g.DrawLine(p, from, to);

                p.Dispose();
            }
            catch (Exception)
            {
            }
        }
    }
}
