/*
 * Gzip-compresses a file into a sibling file named with an added extension, and decompresses a
 * gzip file to a chosen path, streaming the bytes through GZipStream.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace P2ADataLinq
{
    internal class GZipFileUtil
    {
        /// <summary>
        /// Extension added to compressed output; Compress also checks for it so that a file already
        /// carrying it is not compressed again.
        /// </summary>
        private static readonly string CompressedExtension = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110766);

        public GZipFileUtil()
        {
        }

        public static void Decompress(string sourcePath, string destinationPath)
        {
            FileInfo sourceFile = new FileInfo(sourcePath);
            using (FileStream input = sourceFile.OpenRead())
            using (FileStream output = File.Create(destinationPath))
            using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
            {
                gzip.CopyTo(output);
            }
        }

        public static void Compress(string path)
        {
            FileInfo fileInfo = new FileInfo(path);
            using (FileStream input = fileInfo.OpenRead())
            {
                // Hidden files, and files already ending in CompressedExtension, are skipped
                // silently and nothing is written.
                if ((File.GetAttributes(fileInfo.FullName) & FileAttributes.Hidden) != FileAttributes.Hidden & fileInfo.Extension != CompressedExtension)
                {
                    // File.Create overwrites any earlier compressed copy, and the source file
                    // stays in place.
                    using (FileStream output = File.Create(path + CompressedExtension))
                    using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
                    {
                        input.CopyTo(gzip);
                    }
                }
            }
        }
    }
}
