// Stand-in for the BufferInterface of Tattile's ntcpsdk.NET SDK (vendor assembly, not available here).
// It keeps only the members VRCLibraryNET calls. The codec is real but uses its own simple layout: a
// buffer is a run of records [int32 data code][int32 payload length][payload], little-endian. Buffers it
// writes read back through it; the camera's own wire layout is not reproduced. Every call returns 0 on
// success, 2 for a malformed buffer and 7 for a missing code (VRCLibrary.NET VRC.DeviceControllerReturnType).
using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace ntcpsdk.NET
{
    public static class BufferInterface
    {
        private const int NotFound = 7;
        private const int InvalidBuffer = 2;

        /// <summary>Finds the payload of the first record with the code; offset and length out.</summary>
        private static int Find(byte[] buffer, int code, out int offset, out int length)
        {
            offset = 0; length = 0;
            if (buffer == null) return InvalidBuffer;
            int pos = 0;
            while (pos + 8 <= buffer.Length)
            {
                int c = BitConverter.ToInt32(buffer, pos);
                int len = BitConverter.ToInt32(buffer, pos + 4);
                if (len < 0 || pos + 8 + len > buffer.Length) return InvalidBuffer;
                if (c == code) { offset = pos + 8; length = len; return 0; }
                pos += 8 + len;
            }
            return NotFound;
        }

        private static byte[] Payload(byte[] buffer, int code, out int ret)
        {
            int off, len;
            ret = Find(buffer, code, out off, out len);
            if (ret != 0) return null;
            byte[] data = new byte[len];
            Buffer.BlockCopy(buffer, off, data, 0, len);
            return data;
        }

        /// <summary>Appends one record at position length (a null buffer starts empty) and advances length.</summary>
        private static int Append(ref byte[] buffer, ref int length, int code, byte[] payload)
        {
            if (buffer == null) { buffer = new byte[0]; length = 0; }
            if (length < 0 || length > buffer.Length) return InvalidBuffer;
            payload = payload ?? new byte[0];
            byte[] grown = new byte[length + 8 + payload.Length];
            Buffer.BlockCopy(buffer, 0, grown, 0, length);
            Buffer.BlockCopy(BitConverter.GetBytes(code), 0, grown, length, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(payload.Length), 0, grown, length + 4, 4);
            Buffer.BlockCopy(payload, 0, grown, length + 8, payload.Length);
            buffer = grown;
            length = grown.Length;
            return 0;
        }

        public static int Interpreter_GetBuffer(ref byte[] value, int code, byte[] buffer)
        {
            int ret;
            byte[] data = Payload(buffer, code, out ret);
            if (ret == 0) value = data;
            return ret;
        }

        public static int Interpreter_GetString(ref string value, int code, byte[] buffer, Encoding encoding)
        {
            int ret;
            byte[] data = Payload(buffer, code, out ret);
            if (ret == 0) value = (encoding ?? Encoding.ASCII).GetString(data).TrimEnd('\0');
            return ret;
        }

        public static int Interpreter_GetInt32(ref int value, int code, byte[] buffer)
        {
            int ret;
            byte[] data = Payload(buffer, code, out ret);
            if (ret != 0) return ret;
            if (data.Length != 4) return InvalidBuffer;
            value = BitConverter.ToInt32(data, 0);
            return 0;
        }

        /// <summary>The payload is DateTime.ToBinary as int64.</summary>
        public static int Interpreter_GetDateTime(ref DateTime value, int code, byte[] buffer)
        {
            int ret;
            byte[] data = Payload(buffer, code, out ret);
            if (ret != 0) return ret;
            if (data.Length != 8) return InvalidBuffer;
            value = DateTime.FromBinary(BitConverter.ToInt64(data, 0));
            return 0;
        }

        /// <summary>The payload is an encoded image file (JPEG, PNG, BMP...).</summary>
        public static int Interpreter_GetImage(ref Bitmap value, int code, byte[] buffer)
        {
            int ret;
            byte[] data = Payload(buffer, code, out ret);
            if (ret != 0) return ret;
            try { value = new Bitmap(new MemoryStream(data)); }
            catch (ArgumentException) { return InvalidBuffer; }
            return 0;
        }

        /// <summary>The payload is [int32 width][int32 height][frame bytes].</summary>
        public static int Interpreter_GetImageBuffer(ref byte[] value, ref int width, ref int height, int code, byte[] buffer)
        {
            int ret;
            byte[] data = Payload(buffer, code, out ret);
            if (ret != 0) return ret;
            if (data.Length < 8) return InvalidBuffer;
            width = BitConverter.ToInt32(data, 0);
            height = BitConverter.ToInt32(data, 4);
            value = new byte[data.Length - 8];
            Buffer.BlockCopy(data, 8, value, 0, value.Length);
            return 0;
        }

        public static int Interpreter_SetInt32(ref byte[] buffer, ref int length, int value, int code)
        {
            return Append(ref buffer, ref length, code, BitConverter.GetBytes(value));
        }

        public static int Interpreter_SetBuffer(ref byte[] buffer, ref int length, byte[] value, int code)
        {
            return Append(ref buffer, ref length, code, value);
        }

        public static int Interpreter_SetDateTime(ref byte[] buffer, ref int length, DateTime value, int code)
        {
            return Append(ref buffer, ref length, code, BitConverter.GetBytes(value.ToBinary()));
        }
    }
}
