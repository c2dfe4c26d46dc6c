using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using P2ADataLinq.P2AEnums;

namespace WelmeDor.Utilities
{
    /// <summary>
    /// Opens and closes a panel that its caller has placed in a grid with Height 0 (or Width 0):
    /// FlyIn animates that size from 0 to size, FlyOut back to 0, so the callers read a size of 0
    /// as "closed".
    /// </summary>
    public class ControlFlyIn
    {
        private FrameworkElement panel;
        private DependencyProperty sizeProperty;
        private TimeSpan duration;
        private bool fade;

        /// <param name="size">the open Height (or Width); NaN opens to the panel's own size</param>
        /// <param name="time">milliseconds</param>
        /// <param name="fade">the panel also fades in and out</param>
        /// <param name="slide">the panel also slides in from the side that from names</param>
        public void FlyIn(FrameworkElement host, FrameworkElement panel, FlyInFromLocation from, double size = double.NaN, double time = 250, bool fade = true, bool slide = true)
        {
            this.panel = panel;
            this.fade = fade;
            duration = TimeSpan.FromMilliseconds(time);
            sizeProperty = panel.Width == 0 ? FrameworkElement.WidthProperty : FrameworkElement.HeightProperty;
            if (double.IsNaN(size))
            {
                panel.ClearValue(sizeProperty);
                panel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                size = sizeProperty == FrameworkElement.WidthProperty ? panel.DesiredSize.Width : panel.DesiredSize.Height;
            }
            Animate(sizeProperty, 0, size);
            if (fade)
                Animate(UIElement.OpacityProperty, 0, 1);
            if (slide)
            {
                // The enum spells the same side more than one way (Left, LEFT, BottomLeft...), so
                // the side is read from the name. CENTER and unknown names do not slide.
                string side = from.ToString().ToUpperInvariant();
                double dx = side.Contains("LEFT") ? -size : side.Contains("RIGHT") ? size : 0;
                double dy = dx != 0 ? 0 : side.Contains("TOP") ? -size : side.Contains("BOTTOM") ? size : 0;
                var shift = new TranslateTransform();
                panel.RenderTransform = shift;
                shift.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(dx, 0, duration));
                shift.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(dy, 0, duration));
            }
        }

        public void FlyOut()
        {
            if (panel == null)
                return;
            Animate(sizeProperty, (double)panel.GetValue(sizeProperty), 0);
            if (fade)
                Animate(UIElement.OpacityProperty, panel.Opacity, 0, 1);
        }

        /// <summary>
        /// At the end the animation is removed and its end value (or endLocal) is set as the
        /// panel's own value, so later reads and sets of the property work as usual.
        /// </summary>
        private void Animate(DependencyProperty property, double start, double end, double? endLocal = null)
        {
            FrameworkElement target = panel;
            var animation = new DoubleAnimation(start, end, duration);
            animation.Completed += (s, e) =>
            {
                target.BeginAnimation(property, null);
                target.SetValue(property, endLocal ?? end);
            };
            target.BeginAnimation(property, animation);
        }
    }
}
