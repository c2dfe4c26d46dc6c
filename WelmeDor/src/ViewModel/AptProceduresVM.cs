/*
 * View model for an airport charts panel. Choosing an airport, by ICAO code or through the
 * waypoint keyboard's Accept button, loads that airport's chart info list from local folders or
 * online, depending on UseLocalCharts. The APPR, INFO, DGM, SID and STAR buttons then filter that
 * list into ChartListSource by type. Setting SelectedChartListItem, whether LoadChartList picks
 * the first item or the bound index changes, opens the chart in the MoonPdf panel from a web
 * address or a file and then refreshes the approach chart overlay on the main map. A browse bar
 * loads any PDF address, and every successful web load, chart selections included, joins one back
 * and forward history. The aptProcedures, moonPDFPanel and mainWindow properties must be set
 * before use, since many handlers dereference them without null checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime;
using System.Windows;
using System.Windows.Controls;
using GMap.NET.WindowsPresentation;
using MoonPdfLib;
using Newtonsoft.Json;
using NLog;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using WelmeDor.Map;
using WelmeDor.Panels.AptInfo;
using WelmeDor.Panels.Keyboards;
using WelmeDor.Utilities;

using P2AEnums = P2ADataLinq.P2AEnums;

namespace WelmeDor.ViewModel
{
    internal class AptProceduresVM : VMBase
    {


        #region CTORS
        /// <summary>
        /// Each command pairs an action with its enable check. The checks read ICAO,
        /// SelectedChartListItem, the browse history and the PDF panel, so which buttons are
        /// enabled depends on those values.
        /// </summary>
        public AptProceduresVM()
        {
            APPRBtnClickedCommand = new VMCommand(ApprBtnClicked, CanClickApprBtn);
            INFOBtnClickedCommand = new VMCommand(INFOBtnClicked, CanClickINFOBtn);
            DGMBtnClickedCommand = new VMCommand(DGMBtnClicked, CanClickDGMBtn);
            SIDBtnClickedCommand = new VMCommand(SIDBtnClicked, CanClickSIDBtn);
            STARBtnClickedCommand = new VMCommand(STARBtnClicked, CanClickSTARBtn);
            LocalBtnClickedCommand = new VMCommand(LocalBtnClicked, CanClickLocalBtn);
            BrowseBtnClickedCommand = new VMCommand(BrowseBtnClicked, CanClickBrowseBtn);
            ICAOBtnClickedCommand = new VMCommand(ICAOBtnClicked, CanClickICAOBtn);
            MapOverlayBtnClickedCommand = new VMCommand(MapOverlayBtnClicked, CanClickMapOverlayBtn);
            BrowseSubmitCommand = new VMCommand(BrowseSubmitClicked, CanBrowseSubmit);
            BrowsePrevCommand = new VMCommand(BrowsePrevClicked, CanBrowsePrev);
            BrowseNextCommand = new VMCommand(BrowseNextClicked, CanBrowseNext);
            ZoomInCommand = new VMCommand(ZoomIn, CanZoomIn);
            ZoomOutCommand = new VMCommand(ZoomOut, CanZoomOut);
            RotateCommand = new VMCommand(Rotate, CanRotate);
        }
        #endregion   //  CTORS


        private string BaseURL = "https://nfdc.faa.gov/nfdcApps/services/ajv5/airportDisplay.jsp?airportId=";

        private List<GeoTagPDFInfo> _PDFInfoList = new List<GeoTagPDFInfo>();
        /// <summary>
        /// Every chart info entry of the current airport, of all types; LoadChartList filters it by
        /// SelectedChartType. The setter compares with object.Equals, so a newly loaded list
        /// instance counts as a change and raises the notice.
        /// </summary>
        private List<GeoTagPDFInfo> PDFInfoList
        {
            get
            {
                return _PDFInfoList;
            }
            set
            {
                if (object.Equals(PDFInfoList, value))
                {
                    return;
                }

                _PDFInfoList = value;
                RaisePropertyChanged("PDFInfoList");
            }
        }

        #region Properties
        #region aptProcedures
        AptProcedures _aptProcedures;
        /// <summary>
        /// The panel view this model drives. The browse and overlay handlers read its panelBrowse
        /// and btnMapOverlay controls directly, and the zoom commands stay disabled until it is
        /// set.
        /// </summary>
        public AptProcedures aptProcedures
        {
            get
            {
                return _aptProcedures;
            }
            set
            {
                if (object.Equals(_aptProcedures, value))
                {
                    return;
                }

                _aptProcedures = value;
                RaisePropertyChanged("aptProcedures");
            }
        }
        #endregion //  aptProcedures
        #region  moonPDFPanel
        MoonPdfPanel _moonPDFPanel;
        /// <summary>
        /// PDF viewer that every chart and browsed document is opened in. Only the zoom and rotate
        /// checks test it for null.
        /// </summary>
        public MoonPdfPanel moonPDFPanel
        {
            get
            {
                return _moonPDFPanel;
            }
            set
            {
                if (object.Equals(_moonPDFPanel, value))
                {
                    return;
                }

                _moonPDFPanel = value;
                RaisePropertyChanged("moonPDFPanel");
            }
        }

        #endregion  //  moonPDFPanel
        #region mainWindow
        MainWindow _mainWindow;
        /// <summary>
        /// Host window. The waypoint keyboard is added to its gridMain, the chart overlay marker
        /// goes on its MainMap, and its btnCharts toggle is kept in step with the overlay button.
        /// </summary>
        public MainWindow mainWindow
        {
            get
            {
                return _mainWindow;
            }
            set
            {
                if (object.Equals(_mainWindow, value))
                {
                    return;
                }

                _mainWindow = value;
                RaisePropertyChanged("mainWindow");
            }
        }

        #endregion
        #region ChartPDFURL
        string _PDFURL;
        /// <summary>
        /// In the shown code it is only written by LoadChartList, which empties it when the airport
        /// has no chart entries.
        /// </summary>
        public string _ChartPDFURL
        {
            get
            {
                return this._PDFURL;
            }
            set
            {
                if (string.Equals(this._PDFURL, value))
                {
                    return;
                }
                this._PDFURL = value;
                this.RaisePropertyChanged("_ChartPDFURL");
            }
        }



        #endregion //; _ChartPDFURL
        #region ChartListText
        /// <summary>
        /// Status text, replaced with a not-found message when the airport has no chart entries.
        /// </summary>
        private string _ChartListText = "select chart";
        public string ChartListText
        {
            get
            {
                return _ChartListText;
            }
            set
            {
                if (string.Equals(_ChartListText, value))
                {
                    return;
                }

                _ChartListText = value;
                RaisePropertyChanged("ChartListText");
            }
        }

        #endregion //  ChartListText



        /// <summary>
        /// Charts of the selected type for the current airport. LoadChartList clears and refills
        /// this same instance and raises the change notice itself, because the setter is not used
        /// for that.
        /// </summary>
        private ObservableCollection<GeoTagPDFInfo> _ChartListSource = new ObservableCollection<GeoTagPDFInfo>();
        public ObservableCollection<GeoTagPDFInfo> ChartListSource
        {
            get
            {
                return _ChartListSource;
            }
            set
            {
                if (object.Equals(this._ChartListSource, value))
                {
                    return;
                }

                this._ChartListSource = value;
                this.RaisePropertyChanged("ChartListSource");
            }
        }


        int _SelectedChartListIndex;
        public int SelectedChartListIndex
        {
            get
            {
                return _SelectedChartListIndex;
            }

            set
            {
                if (_SelectedChartListIndex == value)
                {
                    return;
                }

                _SelectedChartListIndex = value;
                RaisePropertyChanged("SelectedChartListIndex");

                // Only an in-range index picks an item. An index of -1 or one past the end leaves
                // SelectedChartListItem unchanged, so the chart on display stays. Example: with
                // three charts, index 2 selects the third and index 3 is ignored.
                if (_SelectedChartListIndex > -1 && _SelectedChartListIndex < ChartListSource.Count)
                {
                    SelectedChartListItem = ChartListSource[_SelectedChartListIndex];
                }

            }
        }

        /// <summary>
        /// Get PDF document from the faa website
        /// </summary>
        /// 
        private void DisplayPDFFromWeb(string URL)
        {
            // The address is path-encoded before the checks, so a space becomes %20 and the
            // address can pass IsWellFormedUriString. Only absolute addresses ending in the
            // letters PDF, in any case, are fetched; any other address returns silently.
            var url = System.Web.HttpUtility.UrlPathEncode(URL);
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute) || !url.ToUpper().EndsWith("PDF")) return;

            var webRequest = WebRequest.Create(url) as HttpWebRequest;
            try
            {
                // The whole response is read into memory and handed to MuPdf as a byte source. A
                // status other than OK does nothing. Any exception from the request, the copy or
                // the open is shown in a message box instead of propagating.
                var response = webRequest.GetResponse() as HttpWebResponse;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var stream = response.GetResponseStream();

                    System.IO.MemoryStream ms = new System.IO.MemoryStream();
                    stream.CopyTo(ms);
                    var src = new MoonPdfLib.MuPdf.MemorySource(ms.ToArray());
                    moonPDFPanel.Open(src);
                    // A successful load appends the unencoded address and moves BrowseIndex to
                    // the newest entry, unless it is the entry BrowseIndex already points at, as
                    // with Prev and Next.
                    if (BrowseIndex >= BrowseHistory.Count || BrowseHistory[BrowseIndex] != URL)
                    {
                        // Example: the history is [A, B, C] and BrowseIndex is 1 after Prev.
                        // Loading B again leaves the history alone; loading D gives [A, B, C, D]
                        // with index 3, and C stays in place.
                        this.BrowseHistory.Add(URL);
                        this.BrowseIndex = BrowseHistory.Count - 1;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Retrieving PDF\n" + ex.Message);
            }
        }

        private void DisplayPDFFromFIle(string path)
        {
            moonPDFPanel.OpenFile(path);

            if (moonPDFPanel.TotalPages > 1)
                moonPDFPanel.RotateLeft();      //returns to 0 and triggers pdf to be shown in correct orientation
        }

        #region  SelectedChartListItem
        private GeoTagPDFInfo _SelectedChartListItem;
        public GeoTagPDFInfo SelectedChartListItem
        {
            get
            {
                return _SelectedChartListItem;
            }
            set
            {
                if (object.Equals(_SelectedChartListItem, value))
                {
                    return;
                }

                _SelectedChartListItem = value;
                RaisePropertyChanged("SelectedChartListItem");

                // A null selection, as when the list is cleared, only raises the change; the
                // displayed document and the map marker are left as they are.
                if (value != null)
                {
                    // With local charts on, an entry may still hold a web address, so its prefix
                    // picks the loader. With them off, every entry is treated as a web address.
                    if (UseLocalCharts)
                    {
                        var p = SelectedChartListItem.URL;

                        //  web address or local file
                        if (p.ToLower().StartsWith("http"))
                        {
                            DisplayPDFFromWeb(p);
                        }
                        else
                        {
                            DisplayPDFFromFIle(p);
                        }
                    }
                    else
                    {
                        //  get ChartPDFURL from SelectedChartListItem
                        var url = System.Web.HttpUtility.UrlPathEncode(SelectedChartListItem.URL);

                        DisplayPDFFromWeb(url);
                    }

                    // The overlay is refreshed after each new selection, so the map marker follows
                    // the displayed chart. The old marker is removed when the new chart is not an
                    // approach chart.
                    MapOverlayBtnClicked();
                }

            }
        }

        #endregion ; SelectedChartListItem
        #region  ChartPDFPath
        private string _ChartPDFPath = "";
        public string ChartPDFPath
        {
            get
            {
                return _ChartPDFPath;
            }
            set
            {
                if (string.Equals(_ChartPDFPath, value))
                {
                    return;
                }

                _ChartPDFPath = value;
                RaisePropertyChanged("ChartPDFPath");
            }
        }

        #endregion  //       ChartPDFPath

        #region ICAO
        string _ICAO;
        public string ICAO
        {
            get
            {
                return this._ICAO;
            }
            set
            {
                if (string.Equals(this._ICAO, value))
                {
                    return;
                }
                this._ICAO = value;
                this.RaisePropertyChanged("ICAO");

                // Clearing the code empties the chart info list but leaves airport and
                // ChartListSource as they were.
                if (string.IsNullOrEmpty(_ICAO))
                {
                    PDFInfoList.Clear();
                }
                else
                {
                    // Looking up the airport runs the airport setter, which writes IcaoCode back
                    // into ICAO. The equality guard above ends that round trip when the codes
                    // already match.
                    airport= DataMgr.GetAirport(_ICAO);
                }
            }
        }
        #endregion

        #region airport
        Airport _airport;
        public Airport airport
        {
            get
            {
                return _airport;
            }
            set
            {
                // Reference comparison: a different Airport object for the same code still counts
                // as a change and reloads everything.
                if ((object)value == (object)_airport)
                {
                    return;
                }

                _airport = value;
                RaisePropertyChanged("airport");

                // ICAO must be set before LoadChartList runs, because LoadChartList returns early
                // while ICAO is empty. This also keeps ICAO in step when the airport comes from
                // the waypoint keyboard rather than from a typed code.
                ICAO = value.IcaoCode;

                //  get the PDF files for this airport
                //  online OR local depends on toggle switch
                PDFInfoList = airport.LoadPDFInfoList(this.UseLocalCharts);

                // Rebuilds the list for the chart type already chosen, so switching airports keeps
                // the APPR, DGM or other view that was open.
                LoadChartList();


            }
        }
        /// <summary>
        /// Rebuilds ChartListSource from PDFInfoList for SelectedChartType and shows the first
        /// match. It is called by the airport setter, the five chart type buttons and the local
        /// button.
        /// </summary>
        private void LoadChartList()
        {
            //  clear the current list, depending on chart type [APPR, DGM, SID, STAR, INFO]
            ChartListSource.Clear();
            this.RaisePropertyChanged("ChartListSource");

            // Until a type button has been pressed, SelectedChartType is null, so choosing an
            // airport leaves the list empty until a type is picked.
            if (string.IsNullOrEmpty(ICAO) || string.IsNullOrEmpty(SelectedChartType))
            {
                return;
            }

            airport.LoadPDFInfoList(this.UseLocalCharts);

            // An airport with no chart entries at all raises this message box every time the list
            // is rebuilt, including on each type button press.
            if (PDFInfoList.Count < 1)
            {
                ChartListText = "Airport not found";
                RaisePropertyChanged("ChartListText");
                MessageBox.Show("No " + (UseLocalCharts ? "local " : "") + "charts found for " + ICAO + ".  See User's Guide for how to set up and use local folders.");
                _ChartPDFURL = "";
                return;
            }

            // The type must match exactly. Example: with SelectedChartType APPR, entries typed
            // APPR are kept and DGM or SID entries are dropped.
            List<GeoTagPDFInfo> items = PDFInfoList.Where(c => c.Type == SelectedChartType).ToList();

            foreach (var i in items)
            {
                ChartListSource.Add(i);
            }

            RaisePropertyChanged("ChartListSource");

            //  select first item in ChartList to display it
            if (ChartListSource.Count > 0)
            {
                // Setting the first item opens it. If it equals the item already selected, as when
                // the same type button is pressed again over the same list, the setter returns
                // early and nothing is reloaded.
                SelectedChartListItem = ChartListSource.First();
            }
            else
            {
                // With no chart of this type, the panel is given null to open, while
                // SelectedChartListItem keeps its old value.
                moonPDFPanel.Open(null);
            }
        }

        #endregion

        #region BrowseSubmitCommand
        VMCommand _BrowseSubmitCommand;
        public VMCommand BrowseSubmitCommand
        {
            get
            {
                return this._BrowseSubmitCommand;
            }
            set
            {
                if (object.Equals(this._BrowseSubmitCommand, value))
                {
                    return;
                }
                this._BrowseSubmitCommand = value;
                this.RaisePropertyChanged("BrowseSubmitCommand");
            }
        }

        #endregion; BrowseGoCommand
        #region BrowsePrevCommand
        VMCommand _BrowsePrevCommand;
        public VMCommand BrowsePrevCommand
        {
            get
            {
                return this._BrowsePrevCommand;
            }
            set
            {
                if (object.Equals(this._BrowsePrevCommand, value))
                {
                    return;
                }
                this._BrowsePrevCommand = value;
                this.RaisePropertyChanged("BrowsePrevCommand");
            }
        }

        #endregion; BrowsePrevCommand
        #region BrowseNextCommand
        VMCommand _BrowseNextCommand;
        public VMCommand BrowseNextCommand
        {
            get
            {
                return this._BrowseNextCommand;
            }
            set
            {
                if (object.Equals(this._BrowseNextCommand, value))
                {
                    return;
                }
                this._BrowseNextCommand = value;
                this.RaisePropertyChanged("BrowseNextCommand");
            }
        }

        #endregion
        #region BrowseURL
        string _BrowseURL = string.Empty;
        public string BrowseURL
        {
            get
            {
                return this._BrowseURL;
            }
            set
            {
                if (string.Equals(this._BrowseURL, value))
                {
                    return;
                }
                this._BrowseURL = value;
                this.RaisePropertyChanged("BrowseURL");
            }
        }
        #endregion  //  BrowseURL

        /// <summary>
        /// Unencoded addresses of successfully displayed web PDFs, in load order. BrowseIndex
        /// points at the one on display, and the Prev and Next commands move through the list.
        /// </summary>
        List<string> BrowseHistory = new List<string>();
        /// <summary>
        /// called when URL [Go] button is clicked
        /// </summary>
        public void BrowseSubmitClicked()
        {
            // Checks the text as typed, before any encoding, so an address containing spaces is
            // refused here even though DisplayPDFFromWeb would encode them.
            if (!Uri.IsWellFormedUriString(BrowseURL, UriKind.Absolute) || !BrowseURL.ToUpper().EndsWith("PDF"))
            {
                MessageBox.Show("The address you entered is not valid. It must be a PDF file. Also, be sure you include http:// or else https://");
                return;
            }
            DisplayPDFFromWeb(BrowseURL);

        }
        public bool CanBrowseSubmit()
        {
            return !string.IsNullOrEmpty(BrowseURL);
        }
        public void BrowsePrevClicked()
        {
            // CanBrowsePrev keeps BrowseIndex above 0 before this runs, so the decrement stays in
            // range. The loaded address already matches the entry at the new index, so it is not
            // appended again.
            BrowseIndex--;
            BrowseURL = BrowseHistory[BrowseIndex];
            DisplayPDFFromWeb(BrowseURL);
        }
        public bool CanBrowsePrev()
        {
            // Example: with three entries and index 2, Prev is enabled and Next is disabled; at
            // index 0, Prev is disabled.
            return BrowseHistory.Count > 0 && BrowseIndex > 0;
        }
        public void BrowseNextClicked()
        {
            // CanBrowseNext ensures a later entry exists, so the increment stays in range and the
            // history is not extended.
            BrowseIndex++;
            BrowseURL = BrowseHistory[BrowseIndex];
            DisplayPDFFromWeb(BrowseURL);

        }
        public bool CanBrowseNext()
        {
            return BrowseHistory.Count > 0 && BrowseIndex < (BrowseHistory.Count - 1);
        }

        /// <summary>
        /// Starts at 0 with an empty history. The first successful load appends because the check
        /// index &gt;= Count holds at 0 &gt;= 0, and the index then stays 0.
        /// </summary>
        private int BrowseIndex = 0;
        private void NavigateWebBrowserToDocObjUrl(string url, System.Windows.Controls.WebBrowser browser)
        {
            browser.Navigate(url);
        }

        #region  SelectedType        
        private string _SelectedType;
        /// <summary>
        /// Chart type filter. In this class it is set only by the five type buttons, to APPR, INFO,
        /// DGM, SID or STAR. The setter does not reload anything, so each button calls
        /// LoadChartList afterwards.
        /// </summary>
        public string SelectedChartType
        {
            get
            {
                return _SelectedType;
            }
            set
            {
                if (string.Equals(_SelectedType, value))
                {
                    return;
                }

                _SelectedType = value;
                RaisePropertyChanged("SelectedChartType");
            }
        }

        #endregion
        #region button clicks: APPR, INFO, DGM, SID, STAR
        #region APPRBtnClickedCommand 
        VMCommand _APPRCommand;
        public VMCommand APPRBtnClickedCommand
        {
            get
            {
                return this._APPRCommand;
            }
            set
            {
                if (object.Equals(this._APPRCommand, value))
                {
                    return;
                }
                this._APPRCommand = value;
                this.RaisePropertyChanged("APPRBtnClickedCommand");
            }
        }

        private void ApprBtnClicked()
        {
            SelectedChartType = "APPR";
            LoadChartList();
        }

        /// <summary>
        /// The type buttons stay disabled until an airport code is set, since LoadChartList needs
        /// one.
        /// </summary>
        private bool CanClickApprBtn()
        {
            return !string.IsNullOrEmpty(ICAO);
        }

        #endregion
        #region INFOBtnClickedCommand 
        VMCommand _INFOCommand;
        public VMCommand INFOBtnClickedCommand
        {
            get
            {
                return this._INFOCommand;
            }
            set
            {
                if (object.Equals(this._INFOCommand, value))
                {
                    return;
                }
                this._INFOCommand = value;
                this.RaisePropertyChanged("INFOBtnClickedCommand");
            }
        }

        private void INFOBtnClicked()
        {
            SelectedChartType = "INFO";
            LoadChartList();
        }

        private bool CanClickINFOBtn()
        {
            return !string.IsNullOrEmpty(ICAO);
        }

        #endregion
        #region DGMBtnClickedCommand 
        VMCommand _DGMCommand;
        public VMCommand DGMBtnClickedCommand
        {
            get
            {
                return this._DGMCommand;
            }
            set
            {
                if (object.Equals(this._DGMCommand, value))
                {
                    return;
                }
                this._DGMCommand = value;
                this.RaisePropertyChanged("DGMBtnClickedCommand");
            }
        }

        private void DGMBtnClicked()
        {
            SelectedChartType = "DGM";
            LoadChartList();
        }

        private bool CanClickDGMBtn()
        {
            return !string.IsNullOrEmpty(ICAO);
        }

        #endregion
        #region SIDBtnClickedCommand 
        VMCommand _SIDCommand;
        public VMCommand SIDBtnClickedCommand
        {
            get
            {
                return this._SIDCommand;
            }
            set
            {
                if (object.Equals(this._SIDCommand, value))
                {
                    return;
                }
                this._SIDCommand = value;
                this.RaisePropertyChanged("SIDBtnClickedCommand");
            }
        }

        private void SIDBtnClicked()
        {
            SelectedChartType = "SID";
            LoadChartList();
        }

        private bool CanClickSIDBtn()
        {
            return !string.IsNullOrEmpty(ICAO);
        }

        #endregion
        #region STARBtnClickedCommand 
        VMCommand _STARCommand;
        public VMCommand STARBtnClickedCommand
        {
            get
            {
                return this._STARCommand;
            }
            set
            {
                if (object.Equals(this._STARCommand, value))
                {
                    return;
                }
                this._STARCommand = value;
                this.RaisePropertyChanged("STARBtnClickedCommand");
            }
        }

        private void STARBtnClicked()
        {
            SelectedChartType = "STAR";
            LoadChartList();
        }

        private bool CanClickSTARBtn()
        {
            return !string.IsNullOrEmpty(ICAO);
        }


        #endregion
        #endregion  //   button clicks: APPR, INFO, DGM, SID, STAR

        #region PDFControls
        #region ZoomInCommand 
        VMCommand _ZoomInCommand;
        public VMCommand ZoomInCommand
        {
            get
            {
                return this._ZoomInCommand;
            }
            set
            {
                if (object.Equals(this._ZoomInCommand, value))
                {
                    return;
                }
                this._ZoomInCommand = value;
                this.RaisePropertyChanged("ZoomInCommand");
            }
        }
        #endregion
        #region ZoomOutCommand 
        VMCommand _ZoomOutCommand;
        public VMCommand ZoomOutCommand
        {
            get
            {
                return this._ZoomOutCommand;
            }
            set
            {
                if (object.Equals(this._ZoomOutCommand, value))
                {
                    return;
                }
                this._ZoomOutCommand = value;
                this.RaisePropertyChanged("ZoomOutCommand");
            }
        }
        #endregion
        #region RotateCommand 
        VMCommand _RotateCommand;
        public VMCommand RotateCommand
        {
            get
            {
                return this._RotateCommand;
            }
            set
            {
                if (object.Equals(this._RotateCommand, value))
                {
                    return;
                }
                this._RotateCommand = value;
                this.RaisePropertyChanged("RotateCommand");
            }
        }
        #endregion
        private void ZoomIn()
        {
            moonPDFPanel.ZoomIn();
        }

        private bool CanZoomIn()
        {
            // Zooming requires the panel view as well as the viewer to be set.
            return aptProcedures != null && moonPDFPanel != null;
        }

        private void ZoomOut()
        {
            moonPDFPanel.ZoomOut();
        }

        private bool CanZoomOut()
        {
            return aptProcedures != null && moonPDFPanel != null;
        }

        private void Rotate()
        {
            moonPDFPanel.RotateRight();
       }

        /// <summary>
        /// Rotation is enabled once a document with at least one page is open.
        /// </summary>
        private bool CanRotate()
        {
            return moonPDFPanel != null && moonPDFPanel.TotalPages > 0;
        }

        #endregion //   PDFControls

        #region btnLocalServer
        private bool _UseLocalCharts;
        /// <summary>
        /// Chooses between local folder charts and online charts for later loads. In local mode, an
        /// entry whose address does not start with http goes to the file loader.
        /// </summary>
        public bool UseLocalCharts
        {
            get
            {
                return _UseLocalCharts;
            }
            set
            {
                if (value == _UseLocalCharts)
                {
                    return;
                }

                _UseLocalCharts = value;
                RaisePropertyChanged("UseLocalCharts");

                // With no airport there is nothing to reload. The chart list itself is rebuilt
                // only by LoadChartList, for example through LocalBtnClicked.
                if (airport == null)
                {
                    return;
                }
                airport.LoadPDFInfoList(this.UseLocalCharts);
            }
        }
        #endregion  //  btnLocalServer

        #region btnICAO
        VMCommand _ICAOBtnClickedCommand;
        public VMCommand ICAOBtnClickedCommand
        {
            get
            {
                return this._ICAOBtnClickedCommand;
            }
            set
            {
                if (object.Equals(this._ICAOBtnClickedCommand, value))
                {
                    return;
                }
                this._ICAOBtnClickedCommand = value;
                this.RaisePropertyChanged("ICAOBtnClickedCommand");
            }
        }

        /// <summary>
        /// Created on the first ICAO button press and reused afterwards. A Height of 0 is the
        /// closed state that ICAOBtnClicked tests.
        /// </summary>
        WptKeyboard wptKeyboard = null;
        ControlFlyIn wptKeyboardFlyIn;

        /// <summary>
        /// Toggles the waypoint keyboard used to pick an airport. The first call builds it with
        /// zero height and wires its Back and Accept buttons once, so later calls add no duplicate
        /// handlers and the first click opens it.
        /// </summary>
        private void ICAOBtnClicked()
        {
            GeoPoint flw3FromPos = null;

            //  create FLW form
            if (wptKeyboard == null)
            {
                wptKeyboard = new WptKeyboard();
                wptKeyboardFlyIn = new ControlFlyIn();

                wptKeyboard.Height = 0;
                wptKeyboard.Width = 450;
                wptKeyboard.Margin = new System.Windows.Thickness(580,80, 0, 80);


                wptKeyboardFlyIn = new ControlFlyIn();
                wptKeyboard.HorizontalAlignment = HorizontalAlignment.Left;
                wptKeyboard.VerticalAlignment = VerticalAlignment.Top;

                wptKeyboard.btnBack.Click += onWptKeyboardBackBtnClicked;
                wptKeyboard.btnAccept.Click += onWptKeyboardAcceptBtnClicked;

                mainWindow.gridMain.Children.Add(wptKeyboard);
            }

            // open the keyboard if it is closed
            if (wptKeyboard.Height == 0)
            {
                // The keyboard's reference position is the last flight plan waypoint when there is
                // a route, else the user aircraft position when it is known and not empty, else
                // the center of the main map.
                if (DataMgr.GPSFltPlan.route.Count() > 0)
                {
                    flw3FromPos = DataMgr.GPSFltPlan.route.Last().Position;
                }
                else if (DataMgr.userAcft != null && !DataMgr.userAcft.Position.IsEmpty)
                {
                    //  use current user acft position
                    flw3FromPos = DataMgr.userAcft.Position;
                }
                else
                {
                    flw3FromPos = new GeoPoint(mainWindow.MainMap.Position.Lat, mainWindow.MainMap.Position.Lng);
                }

                //  set FLW3 positon and open it
                wptKeyboard.selectedWpt = null;
                // Because selectedWpt is reset just above, pressing Accept without choosing a new
                // waypoint leaves the airport unchanged.
                wptKeyboard.Position = flw3FromPos;
                wptKeyboard.txtValue.Clear();
                wptKeyboard.txtValue.Focus();

                // positions the Waypoint control over the flight plan control
                wptKeyboardFlyIn.FlyIn(mainWindow, wptKeyboard, FlyInFromLocation.Right,370,150,false);
            }
            else
            {
                // close FLW3
                wptKeyboardFlyIn.FlyOut();
            }
        }

        private bool CanClickICAOBtn()
        {
            return true;
        }

        private void onWptKeyboardBackBtnClicked(object sender, RoutedEventArgs e)
        {
            wptKeyboardFlyIn.FlyOut();

        }
        private void onWptKeyboardAcceptBtnClicked(object sender, RoutedEventArgs e)
        {
            // Only an airport waypoint changes the selection: its Tag is cast to Airport, and
            // assigning it runs the airport setter, which sets ICAO and reloads the charts. Any
            // other waypoint type just closes the keyboard.
            var wpt = wptKeyboard.selectedWpt;

            if (wpt != null && wpt.Type == P2ADataLinq.P2AEnums.WptType.Airport)
            {
                airport = (Airport)wpt.Tag;
            }

            wptKeyboardFlyIn.FlyOut();
        }

        #endregion

        #region btnLocal
        VMCommand _LocalBtnClickedCommand;
        public VMCommand LocalBtnClickedCommand
        {
            get
            {
                return this._LocalBtnClickedCommand;
            }
            set
            {
                if (object.Equals(this._LocalBtnClickedCommand, value))
                {
                    return;
                }
                this._LocalBtnClickedCommand = value;
                this.RaisePropertyChanged("LocalBtnClickedCommand");
            }
        }

        /// <summary>
        /// Re-reads the chart info for the current toggle position and rebuilds the list; with no
        /// airport it does nothing.
        /// </summary>
        private void LocalBtnClicked()
        {
            if (airport != null)
            {
                //  get the PDF files for this airport
                //  online OR local depends on toggle switch
                PDFInfoList = airport.LoadPDFInfoList(this.UseLocalCharts);

                LoadChartList();
            }
        }

        private bool CanClickLocalBtn()
        {
            return !string.IsNullOrEmpty(ICAO);
        }


        #endregion

        #region btnBrowse
        VMCommand _BrowseBtnClickedCommand;
        public VMCommand BrowseBtnClickedCommand
        {
            get
            {
                return this._BrowseBtnClickedCommand;
            }
            set
            {
                if (object.Equals(this._BrowseBtnClickedCommand, value))
                {
                    return;
                }
                this._BrowseBtnClickedCommand = value;
                this.RaisePropertyChanged("BrowseBtnClickedCommand");
            }
        }

        bool _BrowseBtnChecked = false;
        /// <summary>
        /// State of the browse toggle, which BrowseBtnClicked reads to show or collapse
        /// panelBrowse.
        /// </summary>
        public bool BrowseBtnChecked
        {
            get
            {
                return _BrowseBtnChecked;
            }
            set
            {
                if (_BrowseBtnChecked == value)
                {
                    return;
                }

                _BrowseBtnChecked = value;
                RaisePropertyChanged("BrowseBtnChecked");
            }
        }

        private void BrowseBtnClicked()
        {
            if (BrowseBtnChecked)
            {
                aptProcedures.panelBrowse.Visibility = Visibility.Visible;
            }
            else
            {
                aptProcedures.panelBrowse.Visibility = Visibility.Collapsed;
            }
        }

        private bool CanClickBrowseBtn()
        {
            return true;
        }


        #endregion

        #region MapOverlay

        VMCommand _MapOverlayBtnClickedCommand;
        public VMCommand MapOverlayBtnClickedCommand
        {
            get
            {
                return this._MapOverlayBtnClickedCommand;
            }
            set
            {
                if (object.Equals(this._MapOverlayBtnClickedCommand, value))
                {
                    return;
                }
                this._MapOverlayBtnClickedCommand = value;
                this.RaisePropertyChanged("MapOverlayBtnClickedCommand");
            }
        }

        bool _MapOverlayBtnChecked = false;
        /// <summary>
        /// State of the overlay toggle. While it is false, MapOverlayBtnClicked only removes the
        /// marker.
        /// </summary>
        public bool MapOverlayBtnChecked
        {
            get
            {
                return _MapOverlayBtnChecked;
            }
            set
            {
                if (_MapOverlayBtnChecked == value)
                {
                    return;
                }

                _MapOverlayBtnChecked = value;
                RaisePropertyChanged("MapOverlayBtnChecked");
            }
        }

        /// <summary>
        /// Marker of the approach chart currently overlaid on the main map, or null. The reference
        /// is kept after removal, and removing an item that is not in the collection again has no
        /// effect.
        /// </summary>
        internal GMapMarker ApprChartMarker;
        /// <summary>
        /// Rebuilds the overlay. The previous marker is always taken off first, so at most one
        /// chart marker from here is on the map. A new one is added only when the overlay is
        /// checked and the selected chart is an APPR chart with georeference data and a file on
        /// disk. It also runs after every chart selection.
        /// </summary>
        private void MapOverlayBtnClicked()
        {
            //  remove old marker
            if (ApprChartMarker != null)
            {
                mainWindow.MainMap.Markers.Remove(ApprChartMarker);
            }

            //  add new chart marker
            if (MapOverlayBtnChecked)
            {
                try
                {
                    var geoTagPDFInfo = this.SelectedChartListItem;
                    if (geoTagPDFInfo != null && geoTagPDFInfo.Type == "APPR")
                    {
                        // create marker with Appr Chart
                        var geoPDF = new GeoRefPDF( geoTagPDFInfo, this.UseLocalCharts);

                        // A chart without a georeference point gets a warning and no marker; the
                        // old marker has already been removed at this point.
                        if (geoPDF == null || geoPDF.PointLatLon.IsEmpty)
                        {
                            MessageBox.Show(mainWindow, "Geo Position data missing.  Chart cannot be overlayed.", "Missing Position Data", MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }


                        //  select file path source, local charts or temp charts folder
                        string filePath = "";

                        // Local charts are read straight from their path. Online charts are looked
                        // up by file name under TempFiles\Charts in the Helper.ExecutablePath
                        // folder, so the overlay needs that file to exist there.
                        if (this.UseLocalCharts)
                        {
                            filePath = geoTagPDFInfo.URL;
                        }
                        else
                        {
                            filePath = Path.Combine(P2ADataLinq.Helper.ExecutablePath, "TempFiles\\Charts\\" + geoTagPDFInfo.FileName);
                        }

                        log.Info("Chart FilePath: " + filePath);

                        if (File.Exists(filePath) && geoPDF != null)
                        {
                            ApprChartMarker = geoPDF.GetMapMarker(mainWindow.MainMap, filePath, 0.7);
                        }
                        else
                        {
                            // With no file there is no marker, and ApprChartMarker is set to null
                            // so later removals skip it.
                            ApprChartMarker = null;
                        }

                        if (ApprChartMarker != null)
                        {
                            log.Info("Chart Marker Created.");
                            mainWindow.MainMap.Markers.Add(ApprChartMarker);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Overlay failures are only logged, so the chart stays displayed even when the
                    // marker cannot be built.
                    log.Error("Error in Chart Overlay: " + ex.ToString());
                }
            }
            else if (ApprChartMarker != null)
            {
                //	remove old marker
                mainWindow.MainMap.Markers.Remove(ApprChartMarker);
            }

            // sync main window charts button
            mainWindow.btnCharts.IsChecked = aptProcedures.btnMapOverlay.IsChecked;
        }

        /// <summary>
        /// Takes the marker off the map without changing MapOverlayBtnChecked or the reference. The
        /// next overlay refresh builds a fresh marker again if the toggle is still checked.
        /// </summary>
        public void HideMapOverlay()
        {
            //  remove old marker
            if (ApprChartMarker != null)
            {
                mainWindow.MainMap.Markers.Remove(ApprChartMarker);
            }
        }

        /// <summary>
        /// The overlay is offered only for approach charts, matching the type check in
        /// MapOverlayBtnClicked.
        /// </summary>
        private bool CanClickMapOverlayBtn()
        {
            return SelectedChartListItem != null && SelectedChartListItem.Type == "APPR";
        }



        #endregion

        /// <summary>
        /// NLog logger for this class; the overlay code logs chart file paths, marker creation and
        /// errors through it.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
    }
    #endregion
}
