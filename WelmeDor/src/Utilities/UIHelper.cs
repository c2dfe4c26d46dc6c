/*
 * Extension that climbs the visual tree one recursive step at a time via
 * VisualTreeHelper.GetParent. It returns the nearest ancestor of type T, never the start element,
 * or null past the root.
 */
using System.Windows;
using System.Windows.Media;

namespace WelmeDor.Utilities
{
    public static class UIHelper
    {


        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null) return null;
            T parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }
            else
            {
                return FindVisualParent<T>(parentObject);
            }
        }
    }
}
