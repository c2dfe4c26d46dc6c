using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WelmeDor.ViewModel
{
    /// <summary>
    /// Base of the view models: they are DataContexts, and report their property changes to the
    /// bindings through RaisePropertyChanged.
    /// </summary>
    public class VMBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
