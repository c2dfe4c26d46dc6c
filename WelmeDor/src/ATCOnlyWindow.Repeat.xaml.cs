/*
 * Constructor for the partial ATCOnlyWindow class. InitializeComponent loads the XAML-defined
 * layout and must run before any named element is touched.
 */
using System.Resources;
using System.Runtime.CompilerServices;
using System.Speech.Recognition;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using HtmlAgilityPack;
using Microsoft.Win32;
using Newtonsoft.Json;
using NLog;
using P2ADataLinq;
using System.Windows.Media.Animation;
using System.Media;

namespace WelmeDor
{
  /// <summary>
  /// Interaction logic for ATCOnlyWindow.xaml
  /// </summary>
  public partial class ATCOnlyWindow : Window
  {
    public ATCOnlyWindow()
    {
      InitializeComponent();
    }
  }
}
