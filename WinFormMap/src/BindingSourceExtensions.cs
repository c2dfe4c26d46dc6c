using System;
using System.Linq;
using System.Windows.Forms;

namespace WinFormMap
{
    static class BindingSourceExtensions
    {
        /// <summary>Removes every item of type T that matches from the binding source's list.</summary>
        public static void RemoveItem<T>(this BindingSource bs, Func<T, bool> match)
        {
            foreach (T item in bs.OfType<T>().Where(match).ToList())
                bs.Remove(item);
        }
    }
}
