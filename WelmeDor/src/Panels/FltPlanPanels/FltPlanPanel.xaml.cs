/*
 * Hosts the flight plan route grid and forwards waypoint selection, clicks and double-clicks to
 * its FltPlanVM. On creation it makes sure a shared GPS flight plan exists, and it starts a
 * default plan when shown without a departure airport.
 */
using P2ADataLinq.Data;
using System;
using System.Windows;
using System.Windows.Input;

namespace WelmeDor.Panels.FltPlanPanels
{
	/// <summary>
	/// Interaction logic for FltPlanPanel.xaml
	/// </summary>
	///
	public partial class FltPlanPanel
	{
		internal WelmeDor.ViewModel.FltPlanVM fltPlanVM;

		public FltPlanPanel()
		{
			// DataContext is set before InitializeComponent so the XAML bindings resolve against
			// this view model from the start.
			fltPlanVM = new WelmeDor.ViewModel.FltPlanVM();
			if (P2ADataLinq.Data.DataMgr.GPSFltPlan == null)
			{
				fltPlanVM.CreateNewGPSFltPlan();
			}
			DataContext = fltPlanVM;
			InitializeComponent();
			// With row virtualization off, every route row gets its own row container, even rows
			// scrolled out of view.
			gridRoute.EnableRowVirtualization = false;
		}

		private bool _IsBusy;

		public bool IsBusy
		{
			get { return _IsBusy; }
			set {
				_IsBusy = value;

				// Mouse.OverrideCursor applies to the whole application, so the wait cursor shows
				// over every window until IsBusy is set back to false.
				if (_IsBusy)
				{
					Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
				}
				else
				{
					Mouse.OverrideCursor = null;
				}
			}
		}

		private void gridRoute_CurrentCellChanged(object sender, EventArgs e)
		{
			var clickedObject = gridRoute.CurrentItem;
			if (clickedObject != null)
			{
				// The exact type test skips anything that is not exactly a Wpt, including
				// subclasses of Wpt and the grid's new-item placeholder row.
				if (clickedObject.GetType() == typeof(Wpt))
				{
					fltPlanVM.GridRoute_CurrentCellChanged((Wpt)gridRoute.CurrentItem);
					gridRoute.ScrollIntoView(clickedObject);
				}
			}
		}

		private void fltPlanPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Acts only when the panel becomes visible; hiding it changes nothing.
			if (IsVisible == true)
			{
				if (P2ADataLinq.Data.DataMgr.GPSFltPlan == null || P2ADataLinq.Data.DataMgr.GPSFltPlan.DepartureAirport == null)
				{
					//Create new default flight plan
					fltPlanVM.NewFltPlan();
				}
			}
		}

		private void gridRoute_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var clickedObject = gridRoute.CurrentItem;
			if (clickedObject != null)
			{
				if (clickedObject.GetType() == typeof(Wpt))
				{
					fltPlanVM.GridRoute_CellMouseClick((Wpt)gridRoute.CurrentItem);
				}
			}
		}

		private void gridRoute_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			var clickedObject = gridRoute.CurrentItem;
			if (clickedObject != null)
			{
				if (clickedObject.GetType() == typeof(Wpt))
				{
					fltPlanVM.GridRoute_CellMouseDoubleClick((Wpt)gridRoute.CurrentItem);
				}
			}
		}
	}
}
