// Stand-in for DotNetKit.Wpf.AutoCompleteComboBox (not served by any registry here): an editable
// ComboBox whose typed text is completed from the matching item (WPF's own text search).
using System.Windows.Controls;

namespace DotNetKit.Windows.Controls
{
    public class AutoCompleteComboBox : ComboBox
    {
        public AutoCompleteComboBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = true;
        }
    }
}
