/*
 * Picks a path inside a directory for saving a file without replacing an existing one. The
 * requested name is used as is when free; otherwise a two-digit sequence number is put before the
 * extension, and once ten or more matching files exist the least recently written one is reused.
 * The directory is listed once, and the path is joined with a backslash.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace WinFormMap
{
    static class FileHelpers
    {       
        /// <summary>
        /// FilePath = path to directory
        /// </summary>
        public static string GetNewFileName(string FilePath, string BaseName, string Ext)
        {
            System.IO.DirectoryInfo objD = new System.IO.DirectoryInfo(FilePath);
            objD.Refresh();
            // grab extension
            if (String.IsNullOrEmpty(Ext))
            {
                // With no extension given, it is taken from the base name from its first dot
                // onward, so "log.txt" gives ".txt". A base name with no dot returns "", which
                // callers must treat as no path.
                if(BaseName.IndexOf(".")>-1)
                {
                    Ext = BaseName.Substring(BaseName.IndexOf("."));
                }
                else
                {
                    return "";
                }                
            }
            // From here Ext always starts with a dot, so "txt" becomes ".txt".
            if (Ext.First() != '.')
                Ext = "." + Ext;
            var objF = objD.GetFiles().ToList();

            // strip the extension from the base name
            if(BaseName.IndexOf(".")>-1)
            {
                BaseName = BaseName.Substring(0,BaseName.IndexOf("."));
            }
        
            // if it doesn't exist as-is, return full path now
            if(objF.Where(f=> f.Name==BaseName + Ext).FirstOrDefault()==null)
            {
                // The existence test is an exact, case-sensitive match on BaseName + Ext, while
                // the returned path lowercases the extension.
                return FilePath + @"\" + BaseName + Ext.ToLower();
            }

            // find files that match the naming convention
            objF = objF
                .Where(f =>
                    {
                        // Candidates are the base name alone, or the base name plus two
                        // characters, with the same extension. For "log" and ".txt", "log.txt" and
                        // "log03.txt" qualify, while "log123.txt" is too long.
                        if (f.Name.StartsWith(BaseName) && f.Name.Length <= BaseName.Length + 2 + Ext.Length && f.Name.Length>BaseName.Length)
                        {
                            if(f.Name.Substring(BaseName.Length,1)=="." || Microsoft.VisualBasic.Information.IsNumeric(f.Name.Substring(BaseName.Length, 2)))
                            {
                                return f.Extension == Ext;
                            }
                        }
                        return false;
                    }
                )
                .OrderBy(p => p.Name)
                .ToList();

            if (objF.Count > 0)
            {
                // Fewer than ten matches: the loop looks for the first position i whose file does
                // not carry sequence number i, and tries that number.
                if (objF.Count < 10)
                {
                    for (int i = 0; i <= objF.Count - 1; i++)
                    {
                        string strFN = objF[i].Name;
                        int LIptr = BaseName.LastIndexOf("0");
                        if (LIptr == -1)
                            strFN.LastIndexOf("0");
                        else
                            strFN.LastIndexOf("0", LIptr);

                        // strSeqNo is the text between the base name and the first dot: "" for
                        // "log.txt", "03" for "log03.txt".
                        string strSeqNo = strFN.Substring(0,strFN.IndexOf(".")).Substring(BaseName.Length);

                        // if we don't have the number in place in the list, use that number
                        if (Microsoft.VisualBasic.Information.IsNumeric(strSeqNo) && Microsoft.VisualBasic.Conversion.Val(strSeqNo) != i)
                        {
                            string testname = BaseName + i.ToString().PadLeft(2, '0');

                            // If that number is already taken by a later file, the search moves
                            // on.
                            if (System.IO.File.Exists(FilePath + @"\" + testname + Ext))
                                continue;

                            BaseName = testname;
                            break;
                        }
                        else
                        {
                            // Only the unnumbered file exists, for example just "log.txt", so
                            // "log00" is chosen.
                            if (objF.Count == 1)
                            {
                                BaseName = BaseName + "00";
                                break;
                            }
                        }
                    }
                    // If the base name still does not end in a digit, the match count is appended
                    // as two digits, so three matches give "log03".
                    if (!Microsoft.VisualBasic.Information.IsNumeric(BaseName.Last()))
                        BaseName = BaseName + objF.Count.ToString().PadLeft(2, '0');
                }
                else // too many files have same name... start overwriting the LRU
                {
                    // Ten or more matches: the file with the oldest LastWriteTime supplies the
                    // name, and the caller overwrites it.
                    objF = objF.OrderBy(p => p.LastWriteTime).ToList();
                    BaseName = objF.First().Name.Substring(0, objF.First().Name.IndexOf("."));
                }
            }
            // Ext begins with a dot here, so the conditional adds no separator.
            return FilePath + @"\" + BaseName + (string.IsNullOrEmpty(Ext) ? "" : (Ext.First() == '.' ? "" : ".")) + Ext.ToLower();
        }      
    }
}
