/*
 * Stream helpers: a buffered copy that reports how many bytes it moved, and a Base64 encoding of a
 * whole file with line breaks inserted.
 */
using System;
using System.Linq;
using System.IO;

namespace ZalreRo.Basicos
{
    public static class StreamExtensions
    {
        public static long CopyTo(this Stream from, Stream to)
        {
            byte[] buffer = new byte[2048];
            int bytesRead;
            long totalBytes = 0;
            // Copies in 2048-byte chunks until Read returns 0. Neither stream is rewound or
            // closed, so copying starts at the current position of from.
            while ((bytesRead = from.Read(buffer, 0, buffer.Length)) > 0)
            {
                to.Write(buffer, 0, bytesRead);
                totalBytes += bytesRead;
            }

            return totalBytes;
        }

        public static string ToBase64(this System.IO.FileInfo fi)
        {
            System.IO.FileStream fs = fi.OpenRead();
            byte[] bteFile = new byte[fs.Length];
            fs.Read(bteFile, 0, Convert.ToInt32(fs.Length));
            string base64 = Convert.ToBase64String(bteFile, System.Base64FormattingOptions.InsertLineBreaks);
            fs.Close();
            return base64;
        }
    }
}
