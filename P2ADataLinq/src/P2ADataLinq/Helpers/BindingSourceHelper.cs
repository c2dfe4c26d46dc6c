/*
 * Removes a single matching item or a given instance from a WinForms BindingSource, then refreshes
 * the controls bound to it.
 */
using System;
using System.Windows.Forms;

namespace P2ADataLinq.Helpers
{
    public static class BindingSourceHelper
    {

        public static void RemoveItem<T>(BindingSource bs, Func<T, bool> predicate)
        {
            if (bs == null)
            {
                throw new ArgumentNullException("BindingSource can't be null");
            }
            // Stops at the first match, so at most one item is removed; items that are not of type
            // T are skipped without calling the predicate.
            for (int i = 0; i < bs.Count; i++)
            {
                var item = bs[i];
                if (item is T)
                {
                    T itemT = (T)item;
                    if (predicate(itemT))
                    {
                        bs.RemoveAt(i);
                        // Passing false tells bound controls to reread the item values while
                        // treating the list's schema as unchanged.
                        bs.ResetBindings(false);
                        break;
                    }
                }
            }
        }

        public static void RemoveInstance<T>(BindingSource bs, T instance)
        {
            if (bs == null)
            {
                throw new ArgumentNullException("BindingSource can't be null");
            }
            // A null instance leaves the list untouched.
            if (instance == null)
            {
                return;
            }
            int instanceIndex = bs.IndexOf(instance);
            // IndexOf returns -1 when the instance is absent, in which case nothing is removed or
            // refreshed.
            if (instanceIndex >= 0)
            {
                bs.RemoveAt(instanceIndex);
                bs.ResetBindings(false);
            }
        }
    }
}
