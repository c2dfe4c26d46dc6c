namespace P2ADataLinq
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Listener callback for property changes; it takes the custom P2A args type rather than the
    /// standard PropertyChangedEventArgs.
    /// </summary>
    public delegate void P2A_PropertyChangedEventHandler(object sender, P2A_PropertyChangedEventArgs e);

    /// <summary>
    /// Base of the observable model and ATC classes: the standard PropertyChanged event, the P2A
    /// event that also carries the new value, and static events for changes of static state.
    /// </summary>
    public class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event P2A_PropertyChangedEventHandler P2A_PropertyChanged;

        public static event PropertyChangedEventHandler GlobalPropertyChanged;
        public static event P2A_PropertyChangedEventHandler P2A_GlobalPropertyChanged;

        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Raises both events; P2A listeners get the new value with the name.</summary>
        public void P2A_NotifyPropertyChanged(object newValue, [CallerMemberName] string propertyName = "")
        {
            P2A_PropertyChanged?.Invoke(this, new P2A_PropertyChangedEventArgs(propertyName, newValue));
            NotifyPropertyChanged(propertyName);
        }

        public void Data_NotifyPropertyChanged(object newValue, [CallerMemberName] string propertyName = "") =>
            P2A_NotifyPropertyChanged(newValue, propertyName);

        /// <summary>
        /// Sets the named property of this object (converting the text to its type) when there is
        /// one, and announces the value either way.
        /// </summary>
        public void SetPropertyValue(string propertyName, string value)
        {
            var prop = GetType().GetProperty(propertyName);
            if (prop != null && prop.CanWrite)
            {
                Type t = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                prop.SetValue(this, t.IsEnum ? Enum.Parse(t, value) : Convert.ChangeType(value, t, System.Globalization.CultureInfo.InvariantCulture));
            }
            P2A_NotifyPropertyChanged(value, propertyName);
        }

        public static void NotifyGlobalPropertyChanged([CallerMemberName] string propertyName = "")
        {
            GlobalPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(propertyName));
        }

        public static void P2A_NotifyGlobalPropertyChanged(object newValue, [CallerMemberName] string propertyName = "")
        {
            P2A_GlobalPropertyChanged?.Invoke(null, new P2A_PropertyChangedEventArgs(propertyName, newValue));
            NotifyGlobalPropertyChanged(propertyName);
        }
    }
}
