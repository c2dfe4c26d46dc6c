using System.ComponentModel;

namespace P2ADataLinq
{
    /// <summary>Base of the classes that tell listeners which of their properties changed.</summary>
    public class PropertyChangeMgr : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
