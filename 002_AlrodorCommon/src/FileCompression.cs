/*
 * Gzip-compresses one file into another and expands it back. Data is streamed through a
 * 1,000,000-byte buffer, so a whole file is never held in memory. Each method opens the source for
 * reading and creates or overwrites the target. The nested using blocks then dispose the streams
 * innermost first.
 */
using System.IO;
using System.Windows.Forms;
using System.IO.Compression;
namespace Alrodor.Common
{
    public class FileCompression
    {

        public static void CompressFile(string fileToCompress, string outputFileName)
        {
            using ( FileStream fs = new FileStream(fileToCompress, FileMode.Open, FileAccess.Read))
            {
                using (FileStream fcs = new FileStream(outputFileName, FileMode.Create, FileAccess.ReadWrite))
                {
                    using (GZipStream gzip = new GZipStream(fcs, CompressionMode.Compress))
                    {
                        const int bufferSize = 1000000;
                        try
                        {
                            var buffer = new byte[bufferSize];
                            // Read returns how many bytes it filled, which can be fewer than the
                            // buffer size; only that many bytes are written, and 0 ends the loop.
                            // A 2,500,000-byte file is copied as 1,000,000, 1,000,000 and 500,000
                            // bytes.
                            int read = 0;

                            while ((read = fs.Read(buffer, 0, buffer.Length)) > 0) gzip.Write(buffer, 0, read);
                        }
                        finally
                        {
                            // Closing the gzip stream first lets it write its final block and
                            // footer into the output file before that file is closed.
                            gzip.Close();
                        }
                    }

                    fs.Close();
                    fcs.Close();
                }
            }

        }

        public static void DecompressFile(string compressedFileName, string outputFileName)
        {
            using (FileStream fs = new FileStream(outputFileName, FileMode.Create, FileAccess.ReadWrite))
            {
                using (FileStream fcs = new FileStream(compressedFileName, FileMode.Open, FileAccess.Read))
                {
                    using (GZipStream gzip = new GZipStream(fcs, CompressionMode.Decompress))
                    {
                        const int bufferSize = 1000000;
                        try
                        {
                            var buffer = new byte[bufferSize];

                            int read = 0;

                            while ((read = gzip.Read(buffer, 0, buffer.Length)) > 0) fs.Write(buffer, 0, read);
                        }
                        finally
                        {
                            gzip.Close();
                        }
                    }

                    fcs.Close();
                    fs.Close();
                }
            }
        }




    }


}
