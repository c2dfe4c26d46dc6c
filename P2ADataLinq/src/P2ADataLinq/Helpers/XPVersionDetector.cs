/*
 * Finds running simulator processes by name and labels each one with a version read from a
 * DataRefs.txt file under its executable's folder. DetectAllRunningXPlanes gathers the processes
 * and resolves each executable's directory. It then asks ReadVersionFromDataRefsFile for a label
 * and keeps only processes that yield a non-empty label. DetectFirstRunningXPlane wraps that scan
 * and never returns null. XPInstance carries the process id, root folder and label back to
 * callers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NLog;


namespace P2ADataLinq.Helpers
{
    /// <summary>
    /// Plain holder for one detected process: its id, the directory of its executable and its
    /// version label.
    /// </summary>
    public  class XPInstance
    {
        private int processId;
        private string versionString;
        private string rootPath;
        public int ProcessId
        {
            get { return processId; }
            set { processId = value; }
        }
        public string RootPath
        {
            get { return rootPath; }
            set { rootPath = value; }
        }
        public string VersionString
        {
            get { return versionString; }
            set { versionString = value; }
        }

    }
    public class XPVersionDetector
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        public static List<XPInstance> DetectAllRunningXPlanes()
        {
            List<XPInstance> results = new List<XPInstance>();

            // Results for all four process names are concatenated, so the early return happens
            // only when none of them is running.
            List<Process> xpProcesses = Process.GetProcessesByName("X-Plane").ToList();
            xpProcesses.AddRange(Process.GetProcessesByName("test01"));
            xpProcesses.AddRange(Process.GetProcessesByName("X-Plane x64"));
            xpProcesses.AddRange(Process.GetProcessesByName("Microsoft.FlightSimulator"));

            if (xpProcesses.Count == 0)
            {
                logger.Info("No X-Plane processes detected");
                return results;
            }

            foreach (Process process in xpProcesses)
            {
                // Any exception while reading one process's module or file is logged with its id,
                // and that process is skipped so the loop still checks the rest.
                try
                {
                    if (!string.IsNullOrEmpty(process.MainModule.FileName))
                    {
                        if (File.Exists(process.MainModule.FileName))
                        {
                            string xplanePath = Path.GetDirectoryName(process.MainModule.FileName);
                            if (!string.IsNullOrEmpty(xplanePath))
                            {
                                // The file is expected at <executable
                                // directory>\Resources\plugins\DataRefs.txt.
                                string versionFilePath = Path.Combine(xplanePath, "Resources", "plugins", "DataRefs.txt");
                                if (!string.IsNullOrEmpty(versionFilePath))
                                {
                                    var version = ReadVersionFromDataRefsFile(versionFilePath);
                                    // An empty label, as returned when the file is missing, leaves
                                    // this process out of the results.
                                    if (!string.IsNullOrEmpty(version))
                                    {
                                        results.Add(new XPInstance { ProcessId = process.Id, RootPath = xplanePath, VersionString = version  });
                                    } 
                                }
                            }
                        }
                    }
                
                }
                catch ( Exception ex)
                {
                    logger.Error(string.Format("Error reading X-plane process {0} : {1}", process.Id, ex.Message));
                }
              
            }
            return results;
        }
        
        /// <summary>
        /// Returns "" when the file is missing; otherwise it returns a label derived from the
        /// file's first line.
        /// </summary>
        private static string ReadVersionFromDataRefsFile(string vpath)
        {
            if(!File.Exists(vpath))
            {
                return ""; 
            }
            // FileShare.ReadWrite lets the file open even while another process has it open for
            // writing.
            using (var fileStream = new FileStream(vpath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))   
            {
                using (var reader = new StreamReader(fileStream, Encoding.UTF8))
                {
                    string firstLine = reader.ReadLine(); // Read just the first line
                    // This check must precede the broader "XP" test, because any line containing
                    // this text also contains "XP" and would otherwise be labeled XP12. A line
                    // containing both "XP" and "MSFS" is labeled XP12.
                    if(firstLine.Contains( "XP1130OF2" ))
                    {
                        return "XP11";
                    }
                    if (firstLine.Contains("XP" ))
                    {
                        return "XP12";
                    }
                    
                    if (firstLine.Contains("MSFS"))
                    {
                        return "MSFS";
                    }

                    // An unmatched first line is returned verbatim, so VersionString can hold
                    // arbitrary text.
                    return firstLine;

                }
            }
        }

        /// <summary>
        /// When nothing is detected, this returns a placeholder with an empty VersionString,
        /// ProcessId 0 and a null RootPath, so callers test VersionString rather than null.
        /// </summary>
        public static XPInstance DetectFirstRunningXPlane()
        {
            List<XPInstance> instances = DetectAllRunningXPlanes();

            if (instances.Count == 0)
            {
                return new XPInstance() { VersionString = ""};
            }

            return instances.FirstOrDefault();
        }
    }
}
