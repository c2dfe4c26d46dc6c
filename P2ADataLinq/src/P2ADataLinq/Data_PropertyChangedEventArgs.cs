namespace P2ADataLinq
{
    using System.ComponentModel;

    /// <summary>Property-change args of the data objects, carrying the new value.</summary>
    public class Data_PropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public Data_PropertyChangedEventArgs(string propertyName, object newValue) : base(propertyName)
        {
            NewValue = newValue;
        }

        public object NewValue { get; set; }
    }
}
