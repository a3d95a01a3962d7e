/*
 * Parses a buffered multipart/form-data body into text fields and file parts. The constructor
 * copies the whole input stream into one byte array, and Parse then walks that array one boundary
 * at a time. A part's headers end at the first blank line, and its data ends where CRLF plus the
 * boundary next appears; AddPart then files the part by its Content-Disposition. File parts are
 * read-only MemoryStreams over that same array rather than copies of it. GetParameter looks a name
 * up in Parameters and gives null for a field that was not sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LPRCommon.Networking.HttpMultipartParser
{
    /// <summary>A form field of a multipart/form-data body.</summary>
    public class ParameterPart
    {
        public ParameterPart(string name, string data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; private set; }
        public string Data { get; private set; }
    }

    /// <summary>A file of a multipart/form-data body: the field name, the file name and its bytes.</summary>
    public class FilePart
    {
        public FilePart(string name, string fileName, string contentType, Stream data)
        {
            Name = name;
            FileName = fileName;
            ContentType = contentType;
            Data = data;
        }

        public string Name { get; private set; }
        public string FileName { get; private set; }
        public string ContentType { get; private set; }
        public Stream Data { get; private set; }
    }

    /// <summary>
    /// Reads a whole multipart/form-data body (RFC 7578) from a stream: the boundary is taken from the
    /// body's first line; parts with a filename go to Files, the others to Parameters (UTF-8 text).
    /// An empty or non-multipart body gives no parts.
    /// </summary>
    public class MultipartFormDataParser
    {
        /// <summary>
        /// The stream is read to its end but not disposed here, because the using block disposes
        /// only the copy, so the caller keeps ownership of it.
        /// </summary>
        public MultipartFormDataParser(Stream stream)
        {
            Parameters = new Dictionary<string, ParameterPart>();
            Files = new List<FilePart>();
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                body = ms.ToArray();
            }
            Parse(body);
        }

        /// <summary>
        /// Keyed by field name, so a later field with the same name replaces an earlier one.
        /// </summary>
        public Dictionary<string, ParameterPart> Parameters { get; private set; }
        /// <summary>
        /// Files are kept in body order, including any that share a field name.
        /// </summary>
        public List<FilePart> Files { get; private set; }

        public string GetParameter(string name)
        {
            ParameterPart part;
            return Parameters.TryGetValue(name, out part) ? part.Data : null;
        }

        private void Parse(byte[] body)
        {
            // The first line is the boundary line. A body with text before its first boundary, or
            // with a first line of just "--", gives no parts.
            int lineEnd = IndexOf(body, new byte[] { 13, 10 }, 0);
            if (lineEnd <= 2 || body[0] != '-' || body[1] != '-')
                return;
            // The delimiter starts with CRLF so the line break ending each part's data is not
            // counted as data. For "--abc\r\nContent-Disposition: form-data;
            // name=\"x\"\r\n\r\n5\r\n--abc--", lineEnd is 5, the delimiter is "\r\n--abc", the
            // data is "5", and the "--" after the delimiter stops the loop.
            byte[] delimiter = Encoding.ASCII.GetBytes("\r\n" + Encoding.ASCII.GetString(body, 0, lineEnd));
            int pos = lineEnd + 2;
            while (pos < body.Length)
            {
                int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), pos);
                if (headerEnd < 0)
                    return;
                string headers = Encoding.UTF8.GetString(body, pos, headerEnd - pos);
                int dataStart = headerEnd + 4;
                int dataEnd = IndexOf(body, delimiter, dataStart);
                // A part with no following delimiter is dropped, and parts read before it are
                // kept.
                if (dataEnd < 0)
                    return;
                AddPart(headers, body, dataStart, dataEnd - dataStart);
                pos = dataEnd + delimiter.Length;
                // A "--" right after the delimiter marks the closing boundary. Otherwise the CRLF
                // that ends the boundary line is skipped.
                if (pos + 1 < body.Length && body[pos] == '-' && body[pos + 1] == '-')
                    return;
                pos += 2;
            }
        }

        private void AddPart(string headers, byte[] body, int offset, int count)
        {
            string name = null, fileName = null, contentType = null;
            foreach (string header in headers.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = header.IndexOf(':');
                // Header lines without a colon are skipped, and header names are compared in lower
                // case.
                if (colon < 0)
                    continue;
                string key = header.Substring(0, colon).Trim().ToLowerInvariant();
                string value = header.Substring(colon + 1).Trim();
                if (key == "content-type")
                    contentType = value;
                else if (key == "content-disposition")
                {
                    name = HeaderValue(value, "name");
                    fileName = HeaderValue(value, "filename");
                }
            }
            // A part with no name in its Content-Disposition is not stored at all.
            if (name == null)
                return;
            // Any filename parameter makes a file part, even an empty filename="".
            if (fileName != null)
                Files.Add(new FilePart(name, fileName, contentType, new MemoryStream(body, offset, count, false)));
            else
                Parameters[name] = new ParameterPart(name, Encoding.UTF8.GetString(body, offset, count));
        }

        private static string HeaderValue(string header, string key)
        {
            foreach (string item in header.Split(';'))
            {
                // Splitting at the first '=' only keeps values that contain '=' whole. The exact
                // key match keeps "filename" from being taken for "name".
                string[] kv = item.Trim().Split(new[] { '=' }, 2);
                if (kv.Length == 2 && kv[0].Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                    return kv[1].Trim().Trim('"');
            }
            return null;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            // Plain byte-by-byte scan. When the pattern is longer than the data left after start,
            // the loop never runs and -1 is returned.
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }
    }
}
