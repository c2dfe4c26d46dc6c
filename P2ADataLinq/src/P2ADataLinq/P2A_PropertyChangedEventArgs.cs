/*
 * Property-change event data that also carries the new value, so handlers needn't read it back.
 */
namespace P2ADataLinq
{
    using System.ComponentModel;

    public class P2A_PropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public P2A_PropertyChangedEventArgs(string propertyName, object newValue) : base(propertyName)
        {
            this.NewValue = newValue;
        }

        public object NewValue { get; set; }
    }
}
