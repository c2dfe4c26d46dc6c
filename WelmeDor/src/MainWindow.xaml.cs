/*
 * Main window code-behind: the constructor makes a MainWindowVM the DataContext, publishes the
 * window and map through static fields on MainWindowVM, shows the loading grid and starts a
 * BackgroundWorker. LoadData runs DataMgr.Init and mainWindowVM.Init on the worker thread, and
 * DataLoaded then runs on the UI thread to set up the map, hook events, restore the window
 * geometry and hide the progress display. On close, WindowIsClosing may ask for confirmation
 * before OnClosed closes SIMMgr, disposes the map and shuts the application down.
 */
using WelmeDor.ViewModel;
using System;
using System.Windows;
using WelmeDor.Map;
using System.ComponentModel;
using WelmeDor.Panels.FltPlanPanels;
using P2ADataLinq;
using P2ADataLinq.Data;
using System.Windows.Controls.Primitives;
using GMap.NET.WindowsPresentation;
using GMap.NET;
using GMap.NET.MapProviders;
using System.Windows.Input;
using WelmeDor.UIControls;

namespace WelmeDor
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
			private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

		MainWindowVM mainWindowVM;
		private License license;

		public MainWindow()
		{
			mainWindowVM = new MainWindowVM();

			// The DataContext is set before InitializeComponent, so bindings already have the view
			// model when the XAML loads.
			DataContext = mainWindowVM;

			InitializeComponent();

			try
			{
				MainWindowVM.mnWindow = this;
				Application.Current.MainWindow = this;

				MainWindowVM.mainMap = MainMap;

				gridLoadProgress.Visibility = Visibility.Visible;

				MainMap.MapProvider = GMapProviders.BingSatelliteMap;

                // Read all data in the background
                BackgroundWorker bw = new BackgroundWorker();

				bw.DoWork += LoadData;
				bw.RunWorkerCompleted += DataLoaded;
				// RunWorkerAsync returns at once, so the visibility checks below run before
				// loading has finished.
				bw.RunWorkerAsync();

				if (!mainWindowVM.FltPlanIsVisible) mainWindowVM.HideFltPlan();
				if (!AppSettings.MapAreaVisible) mainWindowVM.HideMapArea();
				if (!AppSettings.CommAreaVisible) mainWindowVM.HideCommArea();
			}
			catch (Exception exc)
			{
				// The error is shown and logged, and construction carries on, so the window still
				// opens.
				MessageBox.Show(exc.ToString(), "MainWindowVM.Init Error");
				Log.Error("MainWindowVM.Init Error: \n" + exc.ToString());
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			SIMMgr.Close();

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				if (MainMap != null)
					MainMap.Dispose();
			}));
			Application.Current.Shutdown();
		}

		private void DataLoaded(object sender, RunWorkerCompletedEventArgs e)
		{
			// LoadData catches its own exceptions, so this handler runs whether or not loading
			// succeeded.
			Title = "   Pilot2ATC® v." + DataMgr.P2AVersion + "     AIRAC version: " + Helper.GetAIRACCycle();

			// Set map provider
			var provider = AppSettings.MapProvider;
			mainWindowVM.SetMapProvider(provider);

			// Hook up changes in user aircraft
			DataMgr.userAcft.PropertyChanged += fltPlanPanel.fltPlanVM.onUserAcftPropertyChanged;
			// The panel makes the start-up GPS plan it follows (DataMgr.Init replaced the one it was built with)
			fltPlanPanel.fltPlanVM.CreateNewGPSFltPlan();

			// Initialize map
			// Starting position of the map
			MainMap.Position = new PointLatLng(54.6961334816182, 25.2985095977783);
			MainMap.CanDragMap = true;
			MainMap.DragButton = System.Windows.Input.MouseButton.Left;
			MainMap.MouseWheelZoomEnabled = true;
			MainMap.MaxZoom = 20;
			MainMap.MultiTouchEnabled = true;
			MainMap.ShowCenter = true;
			MainMap.ShowTileGridLines = false;
			MainMap.Zoom = 2;

			// Add delegate methods
			MainMap.OnPositionChanged += mainWindowVM.onMapPositionChanged;
			MainMap.OnMarker_MouseClicked += mainWindowVM.onMapMarker_Clicked;
			MainMap.OnMarkerContextMenu_Clicked += mainWindowVM.onMapMarker_ContextMenuClicked;
			MainMap.OnMarker_MouseDown += mainWindowVM.onMapMarker_MouseDown;

			// If reading any of the four settings throws, all four fall back to the fixed values,
			// which overwrite any that were already applied.
			try
			{
				Top = AppSettings.MainWindowY;
				Left = AppSettings.MainWindowX;
				Height = AppSettings.MainWindowHeight;
				Width = AppSettings.MainWindowWidth;
			}
			catch
			{
				Top = 100;
				Left = 100;
				Height = 700;
				Width = 1000;
			}

			// A width of zero or less keeps the column width defined in the XAML.
			if (AppSettings.MainWinSplitCol1 > 0)
				splitCol1.Width = new GridLength(AppSettings.MainWinSplitCol1);

			if (AppSettings.DisplayFltPlanOnStartup == true)
				mainWindowVM.ShowFltPlan();

			gridLoadProgress.Visibility = Visibility.Hidden;
			pbMain.IsIndeterminate = false;
			splitterInfoBtns.Visibility = Visibility.Visible;
			// Input is enabled only now, after the data and the map are ready.
			mainWindow.IsEnabled = true;
		}

		private void LoadData(object sender, DoWorkEventArgs e)
		{
			try
			{
				// The flag is cleared before Init runs.
				DataMgr.DataMgrInitialized = false;

				DataMgr.Init();

				// This runs on the worker thread, not the UI thread.
				mainWindowVM.Init(this);
            }
			catch (Exception exc)
			{
				MessageBox.Show(exc.ToString(), "MainWindow.LoadData Error");
				Log.Error("MainWindow.LoadData Error: \n" + exc.ToString());
			}
		}

		internal void WindowIsClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Answering No cancels the close and skips mainWindowVM.WindowClosing. When the
			// warning is disabled, the close always goes ahead.
			if (AppSettings.DisableProgramExitWarning == false)
			{
				if (MessageBox.Show(this, "Close Pilot2ATC Program?", "Program Closing Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
				{
					e.Cancel = true;
					return;
				}
			}
			mainWindowVM.WindowClosing();
		}

		private void btnOnTop_Click(object sender, RoutedEventArgs e)
		{
			if (btnOnTop.IsChecked == true) Topmost = true;
			else Topmost = false;
		}

		private void gridMap_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// The pixel position on the map is truncated to int and converted to latitude and
			// longitude for the context menu, so (120.7, 45.3) becomes (120, 45).
			mainWindowVM.RightMouseMapPos = new GeoPoint(MainMap.FromLocalToLatLng((int)e.GetPosition(MainMap).X, (int)e.GetPosition(MainMap).Y));
			mainWindow.cmMapContextMenu.Visibility = Visibility.Visible;
		}

		private void btnApts_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Right click shows the airports
			if (e.ChangedButton == System.Windows.Input.MouseButton.Right)
			{
				// The flag is set before ShowAirports so the view model can tell that a
				// right-click caused the call.
				mainWindowVM.btnAptsRightClicked = true;
				mainWindowVM.ShowAirports();
			}
		}

		private void btnZoomPlus_Click(object sender, RoutedEventArgs e)
		{
			// Zoom moves in steps of one. With MaxZoom at 20, pressing plus at zoom 20 does
			// nothing.
			if (MainMap.Zoom < MainMap.MaxZoom)
				MainMap.Zoom += 1;
		}
		private void btnZoomMinus_Click(object sender, RoutedEventArgs e)
		{
			// Zoom stops at MinZoom in the same way as plus stops at MaxZoom.
			if (MainMap.Zoom > MainMap.MinZoom)
				MainMap.Zoom -= 1;
		}
		private void btnAirspaces_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (e.ChangedButton == System.Windows.Input.MouseButton.Right)
			{
				// As with the airports button, the right-click flag is set before DisplayAirspaces
				// runs.
				mainWindowVM.AirspaceBtnRightClicked = true;
				mainWindowVM.DisplayAirspaces();
			}
		}

		private void btnFltState_Click(object sender, RoutedEventArgs e)
		{
			mainWindowVM.DisplayFltStateChoice();
		}

		private void mainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
		{

		}

		private void MainMap_SizeChanged(object sender, SizeChangedEventArgs e)
		{

		}
	}
}
