/*
 * Moves objects between HTTP peers in one of four encodings chosen by a format string: "none"
 * (indented XML), "xml-gzip", "binary" (BinaryFormatter) and "binary-gzip". SendResults serializes
 * into a memory buffer, gzip-compresses it for the gzip formats, writes it to an HttpListener
 * response and sets the status code. GetServerResponse applies the same choice in reverse to an
 * incoming stream, using Decompress for the gzip variants. Both sides must use the same exact,
 * case-sensitive format string. Each method catches every exception, logs it and signals failure
 * with false or default(T) instead of throwing.
 */
using LPRCommon.Utility.ErrorHandler;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace LPRCommon.Communication
{
    public class CompressedResultsHelperClass
    {
        /// <summary>
        /// Null or empty input throws ArgumentException. Data that is not valid gzip throws from
        /// CopyTo. Inside GetServerResponse both cases end in the catch and yield default(T).
        /// </summary>
        static byte[] Decompress(byte[] CompressedData)
        {
            if (CompressedData == null || CompressedData.Length == 0)
            {
                throw new ArgumentException("CompressedData parameter cannot be null or 0 length array.");
            }

            using (MemoryStream ms = new MemoryStream(CompressedData))
            {
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Decompress))
                {
                    // The decompressed size is not known in advance, so the bytes go into a
                    // growable MemoryStream that is returned as an array.
                    MemoryStream output = new MemoryStream();
                    zip.CopyTo(output);
                    return output.ToArray();
                }
            }
        }

        public static T GetServerResponse<T>(Stream inputstream, String format)
        {
            // This value stays default(T) when the format matches none of the four names. An
            // unknown format therefore returns null or zero with nothing logged.
            T ResultList = default(T);

            try
            {
                if (format == "none")
                {
                    // The XML is deserialized straight from the input stream, without buffering it
                    // first.
                    XmlReader xreader = new XmlTextReader(inputstream);
                    XmlSerializer SearchSerializer = new XmlSerializer(typeof(T));

                    ResultList = (T)SearchSerializer.Deserialize(xreader);
                    xreader.Close();

                }else if (format == "xml-gzip")
                {
                    MemoryStream memstream = new MemoryStream();
                    // The whole input is buffered first because Decompress works on a byte array.
                    inputstream.CopyTo(memstream);

                    MemoryStream xmlmemstream = new MemoryStream(Decompress(memstream.ToArray()));

                    XmlReader xreader = new XmlTextReader(xmlmemstream);
                    XmlSerializer SearchSerializer = new XmlSerializer(typeof(T));

                    ResultList = (T)SearchSerializer.Deserialize(xreader);
                    xreader.Close();
                }
                else if (format == "binary")
                {
                    // The NetworkTypeBinder attached as Binder maps the type names in the stream
                    // to types during deserialization.
                    BinaryFormatter binformatter = new BinaryFormatter() { Binder = new LPRCommon.Networking.NetworkTypeBinder() };

                    ResultList = (T)binformatter.Deserialize(inputstream);                    
                }
                else if (format == "binary-gzip")
                {
                    MemoryStream inputmemstream = new MemoryStream();
                    inputstream.CopyTo(inputmemstream);

                    MemoryStream binmemstream = new MemoryStream(Decompress(inputmemstream.ToArray()));

                    BinaryFormatter binformatter = new BinaryFormatter() { Binder = new LPRCommon.Networking.NetworkTypeBinder() };
                    ResultList = (T)binformatter.Deserialize(binmemstream);                    
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
                return default(T);
            }

            return ResultList;
        }
        
        public static bool SendResults<T>(T obj, HttpListenerContext context, String format)
        {
            try
            {
                long contentlength;
                // The status is set to 200 before any body is written. It is changed to 500 for an
                // unknown format or an exception.
                context.Response.StatusCode = 200;

                if (format == "none")
                {
                    MemoryStream memstream = new MemoryStream();
                    // Encoding.Unicode writes UTF-16 with a byte-order mark, which the
                    // XmlTextReader on the receiving side uses to detect the encoding.
                    XmlTextWriter xmlwriter = new XmlTextWriter(memstream, Encoding.Unicode);

                    // Specifies pretty printing of XML.
                    xmlwriter.Formatting = Formatting.Indented;

                    XmlSerializer SearchSerializer = new XmlSerializer(typeof(T));
                    SearchSerializer.Serialize(xmlwriter, obj);
                    
                    // Rewinds the stream so CopyTo sends the serialized XML from its first byte.
                    memstream.Position = 0;
                    
                    memstream.CopyTo(context.Response.OutputStream);
                    context.Response.OutputStream.Flush();                    
                    contentlength = memstream.Length;                    
                }
                else if (format == "xml-gzip")
                {
                    // Chunked transfer is turned off because ContentLength64 is set to the exact
                    // compressed length below.
                    context.Response.SendChunked = false;
                    MemoryStream memstream = new MemoryStream();
                    XmlTextWriter xmlwriter = new XmlTextWriter(memstream, Encoding.Unicode);

                    // Specifies pretty printing of XML.
                    xmlwriter.Formatting = Formatting.Indented;

                    XmlSerializer SearchSerializer = new XmlSerializer(typeof(T));
                    SearchSerializer.Serialize(xmlwriter, obj);

                    memstream.Position = 0;

                    contentlength = memstream.Length;

                    MemoryStream outstreamstream = new MemoryStream();
                    GZipStream gzs = new GZipStream(outstreamstream, CompressionMode.Compress);
                    // GetBuffer returns the internal buffer, which can be longer than the data.
                    // Passing memstream.Length limits the write to the serialized bytes.
                    gzs.Write(memstream.GetBuffer(), 0, (Int32)memstream.Length);
                    // Closing the GZipStream flushes the last block and the gzip footer. ToArray
                    // still works on the closed memory stream.
                    gzs.Close();

                    byte[] xmldata = outstreamstream.ToArray();
                    contentlength = xmldata.Length;

                    MemoryStream xmldatastream = new MemoryStream(xmldata);
                    context.Response.ContentLength64 = (Int64)xmldata.Length;
                    xmldatastream.CopyTo(context.Response.OutputStream);
                    xmldatastream.Close();
                    context.Response.OutputStream.Flush();
                } else if (format == "binary")
                {
                    MemoryStream memstream = new MemoryStream();

                    BinaryFormatter binformatter = new BinaryFormatter();
                    binformatter.Serialize(memstream, obj);

                    // After Serialize, the position equals the number of bytes written, so it
                    // gives the content length before the stream is rewound.
                    context.Response.ContentLength64 = memstream.Position;
                    context.Response.SendChunked = false;

                    memstream.Position = 0;
                    memstream.CopyTo(context.Response.OutputStream);
                    context.Response.OutputStream.Flush();

                    contentlength = memstream.Length;
                }
                else if (format == "binary-gzip")
                {
                    context.Response.SendChunked = false;
                    MemoryStream memstream = new MemoryStream();

                    BinaryFormatter binformatter = new BinaryFormatter();
                    binformatter.Serialize(memstream, obj);
                    memstream.Position = 0;                    
                    contentlength = memstream.Length;

                    MemoryStream outstreamstream = new MemoryStream();
                    GZipStream gzs = new GZipStream(outstreamstream, CompressionMode.Compress);                                 
                    gzs.Write(memstream.GetBuffer(), 0, (Int32)memstream.Length);
                    gzs.Close();

                    byte[] bindata = outstreamstream.ToArray();
                    contentlength = bindata.Length;

                    MemoryStream bindatastream = new MemoryStream(bindata);
                    context.Response.ContentLength64 = (Int64)bindata.Length;
                    bindatastream.CopyTo(context.Response.OutputStream);
                    bindatastream.Close();
                    context.Response.OutputStream.Flush();
                }
                else
                {
                    // For an unknown format nothing is written, and the caller gets false with
                    // status 500.
                    context.Response.StatusCode = 500;
                    return false;
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ReturnSearchResults:" + e.Message, e);
                context.Response.StatusCode = 500;
                return false;
            }

            return true;
        }
    }
}
