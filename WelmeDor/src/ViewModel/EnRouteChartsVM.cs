/*
 * Backs an en route chart panel. Two commands pick a high or low altitude chart type and show that
 * type's index image in the panel's web browser. They then fetch a listing page, parse its table
 * of chart names, release dates and zip links with HtmlAgilityPack, and fill ChartList. A chart's
 * zip is downloaded only when its .htm file is not already under TempFiles\Charts beside the
 * executable; the matching entry is extracted and read into its GeoTagPDFInfo. Setting
 * SelectedChartListIndex navigates the browser to that chart's local file, so enrouteCharts must
 * be set before any command runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.IO.Compression;
using System.IO;
using P2ADataLinq;
using HtmlAgilityPack;

namespace WelmeDor.ViewModel
    {
    class EnRouteChartsVM : VMBase
    {
        private WelmeDor.Panels.EnRouteCharts _enrouteCharts;
        private MainWindow _mainWindow;

        public WelmeDor.Panels.EnRouteCharts enrouteCharts
        {
            get { return _enrouteCharts; }
            set
            {
                if (object.Equals(_enrouteCharts, value)) return;
                _enrouteCharts = value;
                this.RaisePropertyChanged("enrouteCharts");
            }
        }

        public MainWindow mainWindow
        {
            get { return _mainWindow; }
            set
            {
                if (object.Equals(_mainWindow, value)) return;
                _mainWindow = value;
                this.RaisePropertyChanged("mainWindow");
            }
        }

        /// <summary>
        /// Filled in place by LoadChartNames; the setter raises a change only when a different
        /// collection is assigned.
        /// </summary>
        private ObservableCollection<P2ADataLinq.GeoTagPDFInfo> _ChartList = new ObservableCollection<GeoTagPDFInfo>();
        public ObservableCollection<P2ADataLinq.GeoTagPDFInfo> ChartList
        {
            get { return _ChartList; }
            set
            {
                if (object.Equals(ChartList, value)) return;
                _ChartList = value;
                this.RaisePropertyChanged("ChartList");
            }
        }

        public string EnrouteHiUS = "https://www.faa.gov/air_traffic/flight_info/aeronav/digital_products/ifr/assets/img/High_Index_US.gif";
        public string EnrouteLoUS = "https://www.faa.gov/air_traffic/flight_info/aeronav/digital_products/ifr/assets/img/Low_Index_US.jpg";
        public string DownloadURL = "https://www.faa.gov/air_traffic/flight_info/aeronav/digital_products/ifr/#highAlt";
        /// <summary>
        /// Set to "HiUS" or "LoUS" by the two commands; DisplayChartIndex and LoadChartNames pick
        /// their image and table by this value.
        /// </summary>
        public string SelectedChartType;
        /// <summary>
        /// Starts as "none", which matches neither type, so the first click of either button always
        /// loads. It is updated only at the end of a load that found its table.
        /// </summary>
        private string LoadedChartType = "none";
        /// <summary>
        /// Both can-execute checks return true, so the buttons are always enabled.
        /// </summary>
        public EnRouteChartsVM()
        {
            HiUSBtnClickedCommand = new VMCommand(HiUSBtnClicked, CanClickHiUSBtn);
            LoUSBtnClickedCommand = new VMCommand(LoUSBtnClicked, CanClickLoUSBtn);
        }

        private int _SelectedChartListIndex;
        /// <summary>
        /// Every change, including the reset to -1 inside LoadChartNames, calls
        /// DisplaySelectedChart, which ignores indexes outside the list.
        /// </summary>
        public int SelectedChartListIndex
        {
            get { return _SelectedChartListIndex; }
            set
            {
                if (value != _SelectedChartListIndex)
                {
                    _SelectedChartListIndex = value;
                    this.RaisePropertyChanged("SelectedChartListIndex");
                    DisplaySelectedChart();
                }
            }
        }

        public void DisplayChartIndex()
        {
            string s = "";
            switch (SelectedChartType)
            {
                case "HiUS":
                    s = EnrouteHiUS;
                    break;
                case "LoUS":
                    s = EnrouteLoUS;
                    break;
                default:
                    break;
            }
            enrouteCharts.webBrowser.Navigate(new Uri(s));
        }

        private VMCommand _HiUSBtnClickedCommand;
        public VMCommand HiUSBtnClickedCommand
        {
            get { return _HiUSBtnClickedCommand; }
            set
            {
                if (object.Equals(_HiUSBtnClickedCommand, value)) return;
                _HiUSBtnClickedCommand = value;
                this.RaisePropertyChanged("HiUSBtnClickedCommand");
            }
        }

        /// <summary>
        /// The index image is requested first, then the list loads. A repeat click on the same type
        /// only re-navigates to the image, because LoadChartNames returns early.
        /// </summary>
        void HiUSBtnClicked()
        {
            SelectedChartType = "HiUS";
            DisplayChartIndex();
            LoadChartNames();
        }
        bool CanClickHiUSBtn()
        {
            return true;
        }

        private VMCommand _LoUSBtnClickedCommand;
        public VMCommand LoUSBtnClickedCommand
        {
            get { return _LoUSBtnClickedCommand; }
            set
            {
                if (object.Equals(_LoUSBtnClickedCommand, value)) return;
                _LoUSBtnClickedCommand = value;
                this.RaisePropertyChanged("LoUSBtnClickedCommand");
            }
        }

        void LoUSBtnClicked()
        {
            SelectedChartType = "LoUS";
            DisplayChartIndex();
            LoadChartNames();
        }
        bool CanClickLoUSBtn()
        {
            return true;
        }

        /// <summary>
        /// Runs its downloads synchronously with WebClient on the calling thread: the listing page
        /// first, then one zip per chart lacking a local .htm file.
        /// </summary>
        void LoadChartNames()
        {
            // get URLs and names
            if (SelectedChartType == LoadedChartType)
            {
                // Clicking the same type again leaves the list and the current selection
                // untouched.
                return;
            }

            using (WebClient client = new WebClient ())
            {
                string s = client.DownloadString(DownloadURL);

                HtmlAgilityPack.HtmlDocument htmlDoc = new HtmlDocument();

                htmlDoc.LoadHtml(s);
                // Only tables inside the element with id "lowsHighsAreas" are searched, and the
                // first whose text contains the type's phrase is used.
                HtmlNode DocumentNode = htmlDoc.GetElementbyId("lowsHighsAreas");

                var tables = DocumentNode.SelectNodes(".//table");
                HtmlNode table = null;
                switch (SelectedChartType)
                {
                    case "HiUS":
                        table = tables.Where(t => t.InnerText.Contains("Enroute High Altitude")).FirstOrDefault();
                        break;
                    case "LoUS":
                        table = tables.Where(t => t.InnerText.Contains("Enroute Low Altitude")).FirstOrDefault();
                        break;
                    default:
                        break;
                }
                if (table == null)
                {
                    // With no matching table, the list and LoadedChartType stay unchanged, so the
                    // next click on this type tries the download again.
                    return;
                }
                // The td cells are read as consecutive triples per chart: name, release date
                // (whose cfoutput element holds the link), then next release date. For example,
                // six cells give two charts, read at index 0 and then at 3.
                var v = table.Descendants("td");
                // The list is emptied before refilling, so switching the chart type replaces the
                // list rather than appending to it. Nothing is selected in the emptied list.
                ChartList.Clear();
                SelectedChartListIndex = -1;
                int index = 0;
                while (index < v.Count())
                {
                    GeoTagPDFInfo info = new GeoTagPDFInfo();
                    var t = v.ElementAt(index);
                    info.Name = t.InnerText;

                    t = v.ElementAt(index + 1);
                    info.ReleaseDate = t.InnerText;
                    var t2 = t.Descendants("cfoutput").ElementAt(0);
                    // The first anchor's href is taken as the zip URL; "not found" is the value
                    // when the attribute is absent.
                    info.URL = t2.Descendants("a").ElementAt(0).GetAttributeValue("href", "not found");


                    t = v.ElementAt(index + 2);
                    info.NextReleaseDate = t.InnerText;

                    index += 3;

                    // The entry is already in the list before FileName and its geo data are set.
                    ChartList.Add(info);
                    // For example, a URL ending in "/ENR_H01.zip" gives FileName "ENR_H01.htm".
                    // Every ".zip" in the name is replaced, not only the extension.
                    info.FileName = info.URL.Substring(info.URL.LastIndexOf("/") + 1).Replace(".zip", ".htm");
                    var path = System.IO.Path.Combine(P2ADataLinq.Helper.ExecutablePath, "TempFiles\\Charts\\" + info.FileName);
                    // A chart whose .htm file already exists is not downloaded again, but is still
                    // passed to ReadGeoTIF_HTM.
                    if (!(File.Exists(path)))
                    {
                        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                        // The whole archive is held in memory rather than saved to disk.
                        using (var ms = new MemoryStream(client.DownloadData(info.URL)))
                        {
                            using (ZipArchive archive = new ZipArchive(ms))
                            {
                                // Each archive entry's name is lowercased and compared with the
                                // lowercased FileName. The match is extracted over any existing file at path.
                                var entry = archive.Entries.Where(e => e.Name.ToLower() == info.FileName.ToLower()).FirstOrDefault();
                                if (entry != null)
                                {
                                    entry.ExtractToFile(path, true);
                                }
                            }
                        }
                    }
                    // Checked again because the archive may hold no matching entry, in which case
                    // no file was written and the chart keeps only its table data.
                    if (File.Exists(path))
                    {
                        info.ReadGeoTIF_HTM(path);
                    }
                }

                // Raised explicitly after the loop, in addition to the collection's own
                // notifications for each add.
                RaisePropertyChanged("ChartList");
                if (ChartList.Count() > 0)
                {
                    // The index was reset to -1 with the list, so this always shows the first chart.
                    SelectedChartListIndex = 0;
                }
            }
            // Reached only when the listing table was found, so a failed lookup does not mark the
            // type as loaded.
            LoadedChartType = SelectedChartType;
        }

        private void DisplaySelectedChart()
        {
            // Rejects the -1 reset and any index past the end, so a cleared or shrunken list never
            // navigates.
            if (ChartList.Count > 0 && SelectedChartListIndex > -1 && SelectedChartListIndex < ChartList.Count)
            {
                GeoTagPDFInfo chart = ChartList[SelectedChartListIndex];
                // Shown in the panel's browser from the file LoadChartNames extracted.
                enrouteCharts.webBrowser.Navigate(new Uri(System.IO.Path.Combine(P2ADataLinq.Helper.ExecutablePath, "TempFiles\\Charts\\" + chart.FileName)));
            }
        }
    }
    }
