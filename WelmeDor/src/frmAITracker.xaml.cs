/*
 * Refreshes the AI traffic grid once a second from the traffic manager's list, skipping null
 * entries, until the window closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using P2ADataLinq.Data;

namespace WelmeDor
{
    /// <summary>
    /// Lists the AI traffic that the traffic manager tracks.
    /// </summary>
    public partial class frmAITracker : Window
    {
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public frmAITracker()
        {
            InitializeComponent();
            // ToList gives the grid a new snapshot each tick, taken on the UI thread.
            timer.Tick += (s, e) => dgAITraffic.ItemsSource = DataMgr.AITrafficMgr.AITraffic.Where(a => a != null).ToList();
            timer.Start();
            Closed += (s, e) => timer.Stop();
        }
    }
}
