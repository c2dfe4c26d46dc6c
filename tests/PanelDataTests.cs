/*
 * Tests the library code behind two panels. The first imports one airport's gates from an X-Plane
 * apt.dat file, saves them to XML and loads them back, checking names, parking types and counts.
 * The second lists an airport's local chart PDFs from the charts folder and types each chart by
 * its subfolder.
 */
using System.ComponentModel;
using System.IO;
using System.Linq;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Helpers;
using P2ADataLinq.P2AEnums;
using Xunit;

namespace WelmeDor.Tests
{
    /// <summary>Panel jobs resting on library code: the data maintenance panel's gates (import from X-Plane,
    /// save, load) and the charts panel's local chart list.</summary>
    [Collection("Data")]
    public class PanelDataTests
    {
        private readonly DataFixture data;

        public PanelDataTests(DataFixture data) => this.data = data;

        [Fact]
        public void ImportsXPlaneGatesThenSavesAndLoadsThem()
        {
            data.AddApt(1031, "KGTE", 41.0, -74.0);
            DataMgr.LoadAirports();
            var xp = Path.Combine(data.Folder, "xpgates");
            Directory.CreateDirectory(xp);
            // The file holds two airports; only the three 1300 rows under KGTE belong to the
            // imported airport, so the KOTH gate must not appear.
            File.WriteAllLines(Path.Combine(xp, "apt.dat"), new[]
            {
                "I", "1100 Version", "",
                "1 100 0 0 KOTH Other Field",
                "1300 40.0 -75.0 90.0 gate jets Other 1",
                "1 100 0 0 KGTE Gate Field",
                "1300 41.0010 -74.0010 180.5 gate heavy|jets Gate A 1",
                "1300 41.0020 -74.0020 90 tie_down props GA 3",
                "1300 41.0030 -74.0030 0 misc jets|props Ramp 7",
                "99"
            });
            var worker = new BackgroundWorker { WorkerReportsProgress = true };

            Assert.True(GateDataMgr.ImportAptXPlaneGates(xp, worker, "KGTE"));
            var gates = DataMgr.GetGates("KGTE").OrderBy(g => g.Name).ToList();
            Assert.Equal(new[] { "GA 3", "Gate A 1", "Ramp 7" }, gates.Select(g => g.Name));
            // In name order, tie_down with props maps to Ramp_GA, gate with heavy|jets to
            // Gate_Heavy, and misc with jets|props to Ramp_Medium.
            Assert.Equal(new[] { ParkingAreaType.Ramp_GA, ParkingAreaType.Gate_Heavy, ParkingAreaType.Ramp_Medium }, gates.Select(g => g.Type).ToArray());
            Assert.Equal(41.001, gates[1].PositionLatitude.Value, 6);

            var file = Path.Combine(data.Folder, "KGTE-gates.xml");
            var apt = DataMgr.GetBaseAirport("KGTE");
            Assert.True(GateDataMgr.SaveAptGates(apt, file));
            Assert.True(GateDataMgr.ImportAptXPlaneGates(xp, worker, "KGTE") && GateDataMgr.LoadAptGates(apt, file));
            // Importing again and then loading the saved file still leaves three gates, so neither
            // step adds duplicates.
            Assert.Equal(3, DataMgr.GetGates("KGTE").Count);
            Assert.Equal("Gate A 1", apt.Gates.Single(g => g.Type == ParkingAreaType.Gate_Heavy).Name);
        }

        [Fact]
        public void ListsLocalChartsByTheirTypeFolder()
        {
            data.AddApt(1032, "KCHT", 42.0, -73.0);
            DataMgr.LoadAirports();
            AppSettings.LocalChartsRootFolder = Path.Combine(data.Folder, "My Charts");   // set in Settings, Folders
            string dir = Path.Combine(AppSettings.LocalChartsRootFolder, "KCHT");
            // The .txt file is not listed, and the PDF at the airport folder's root has no type
            // folder.
            foreach (var f in new[] { "APPR/ILS 4.pdf", "dgm/Diagram.pdf", "Notes.pdf", "APPR/readme.txt" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, f)));
                File.WriteAllText(Path.Combine(dir, f), "%PDF");
            }

            var charts = DataMgr.GetAirport("KCHT").LoadPDFInfoList(true).OrderBy(c => c.Name).ToList();
            // A chart's name is its file name without the extension; its type is the folder name
            // in upper case, so "dgm" becomes DGM, and a root-level file gets INFO.
            Assert.Equal(new[] { "Diagram:DGM", "ILS 4:APPR", "Notes:INFO" }, charts.Select(c => c.Name + ":" + c.Type).ToArray());
            // A local chart's URL is the full path of the file on disk.
            Assert.True(File.Exists(charts[1].URL));
        }
    }
}
