using System;
using System.IO;
using System.Windows.Forms;
using P2ADataLinq.Data;
using WinFormMap;

namespace WinFormMapExample
{
    /// <summary>
    /// Opens one airport of the database given on the command line in a MapControl and shows its
    /// runway and taxi paths, runway names and gates.
    /// </summary>
    static class Program
    {
        /// <summary>Arguments: the base database (…/P2ADataLinq/P2ABaseDB2016R5.S3DB, the state database beside it) and an ICAO code.</summary>
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: WinFormMapExample <folder>/P2ADataLinq/P2ABaseDB2016R5.S3DB <ICAO>");
                return 2;
            }
            DataMgr.Init(Path.GetDirectoryName(Path.GetFullPath(args[0])) + Path.DirectorySeparatorChar);
            var apt = DataMgr.GetBaseAirport(args[1]);
            if (apt == null)
            {
                Console.Error.WriteLine("no airport " + args[1] + " in " + args[0]);
                return 1;
            }

            var map = new MapControl { Dock = DockStyle.Fill };
            var form = new Form { Text = "WinFormMap: " + apt.IcaoCode, Width = 1000, Height = 700 };
            form.Controls.Add(map);
            form.Shown += (s, e) =>
            {
                map.CurAirport = apt;
                map.Position = apt.Position.GMapPos;
                map.Zoom = 16;
                map.ShowAllTaxiways();
                map.DisplayRunwayNames();
                map.ShowAllGates();
            };
            Application.Run(form);
            return 0;
        }
    }
}
