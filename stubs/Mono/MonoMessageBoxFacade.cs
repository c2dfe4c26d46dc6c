// Built by Directory.Build.targets into test outputs under Mono only: Mono has no WPF, and its JIT
// cannot compile a method that names WPF's MessageBox (P2ALicenseProvider.Init, for one) even when the
// box is never shown. This stands for PresentationFramework's MessageBox with the same name, version
// and public key: Show writes the message to the error output and answers None (no screen here).
// It also names the two WPF types fields of the data model are declared with (Airport's gate
// CollectionViewSource, Airspace's drawn Path), so reflection over those classes (linq2db's
// mapping) can load them, and Application (Current is null: no WPF application runs here), so
// methods that marshal to the UI thread when one runs (DataMgr.Init) compile; nothing here draws.
using System;
using System.Reflection;
[assembly: AssemblyVersion("4.0.0.0")]
[assembly: AssemblyDelaySign(true)]

namespace System.Windows
{
    public enum MessageBoxResult { None = 0 }
    public enum MessageBoxButton { OK = 0 }
    public enum MessageBoxImage { None = 0, Error = 16 }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption) =>
            Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) =>
            Show(messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) =>
            Show(messageBoxText, caption, button, icon, MessageBoxResult.None);

        public static MessageBoxResult Show(string messageBoxText) =>
            Show(messageBoxText, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            Console.Error.WriteLine(caption + ": " + messageBoxText);
            return MessageBoxResult.None;
        }
    }
}

namespace System.Windows
{
    public class Application
    {
        public static Application Current => null;

        public System.Windows.Threading.Dispatcher Dispatcher => null;
    }
}

namespace System.Windows.Data
{
    public class CollectionViewSource { }
}

namespace System.Windows.Shapes
{
    public class Path { }
}
