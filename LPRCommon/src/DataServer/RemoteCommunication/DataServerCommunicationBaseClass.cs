/*
 * Frames objects as JSON text for exchange over a TcpClient and reads them back. A packet is a
 * 30-character header holding a zero-padded ten-digit total length, then the payload, then a
 * 2-character trailer. SendNetworkPacket builds and writes one; GetNetworkPacket and
 * ReceiveJSONNetworkPacket peek at the header, read exactly that many bytes, and strip header and
 * trailer by position. Both readers return null instead of waiting when no data is ready or the
 * header or body cannot be read in full.
 */
using System.Text;
using System.Net.Sockets;
using LPRCommon.Security;
using LPRCommon.Utility.SystemTools;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility;
using System;
using Newtonsoft.Json;

namespace LPRCommon.DataServer.RemoteCommunication
{
  public class DataServerCommunicationBaseClass
  {
    /// <summary>
    /// Wraps a payload string in the fixed-position packet text, and its string constructor unwraps
    /// one.
    /// </summary>
    public class JSONNetworkPacket
    {
      private static bool EncryptionEnabled = false;

      private static String PasswordKey = "YOUR_PASSWORD_KEY";

      protected String InternalPayload = null;

      public String Payload
      {
        set
        {
          InternalPayload = value;
        }
        get
        {
          return InternalPayload;
        }
      }

      protected StringEncryptionClass StringEncryptor = new StringEncryptionClass(PasswordKey);

      public JSONNetworkPacket()
      {

      }

      public JSONNetworkPacket(String data)
      {
        // Expects a whole packet: drops the 30 header characters and the final 2. Example: a
        // 34-character packet yields a 2-character payload.
        InternalPayload = data.Substring(30, data.Length - 32);
      }

      // This method encapsulates the Payload in the JSON packet
      public String JSONPacket()
      {
        // The prefix is 8 characters and the text before the payload 12 more, so with the ten
        // digits the payload always starts at offset 30. The length counts everything: for payload
        // "{}" it is 8 + 10 + 12 + 2 + 2 = 34, written "0000000034". The payload goes in
        // unescaped, since readers locate it by position rather than by parsing.
        String data = InternalPayload;
        String ret = "{ size:\"";
        String fin = "\", payload=\"" + data + "\"}";
        return ret + (ret.Length + fin.Length + 10).ToString("0000000000") + fin;
      }
    }

    protected void SendNetworkPacket(Object obj, TcpClient Connection)
    {
      // Convert the Object to JSON
      String msg = JsonConvert.SerializeObject(obj).ToString();

      JSONNetworkPacket packet = new JSONNetworkPacket();
      packet.Payload = msg;

      String pkt = packet.JSONPacket();

      // ASCII gives one byte per character, so the byte count matches the length field; non-ASCII
      // characters become '?'.
      Byte[] sendBytes = Encoding.ASCII.GetBytes(pkt);
      Connection.GetStream().Write(sendBytes, 0, sendBytes.Length);
    }


    /// <summary>
    /// Deserializes one packet into T, or returns null when nothing is available, the header is
    /// short or has no number, or the body arrives incomplete.
    /// </summary>
    protected T GetNetworkPacket<T>(TcpClient connection ) where T : class
    {
      int size = 0;
      T ret = null;

      // Check if you have any data ready
      if (connection.Available > 0)
      {
        // Read the first 30 bytes to get the size
        Byte[] buff = new Byte[30];
        // Peek leaves the header in the socket buffer, so the following read of size bytes takes
        // header, payload and trailer together.
        int read = connection.Client.Receive(buff, 30, SocketFlags.Peek);

        if (read == 30)
        {
          String hdr = Encoding.ASCII.GetString(buff);

          Int32 packetSize;

          // Characters 8 to 17 of the header are the ten-digit length.
          if (int.TryParse(hdr.Substring(8, 10), out packetSize))
          {
            size = packetSize;

            buff = new Byte[size];
            int ilen = connection.Client.Receive(buff, size, SocketFlags.None);
            // Receive may return fewer bytes than asked, so reading continues until size bytes
            // have arrived or a read returns 0.
            while (ilen < size)
            {
              int iNextRead = connection.Client.Receive(buff, ilen, size - ilen, SocketFlags.None);
              if (iNextRead <= 0)
              {
                break;
              }
              ilen += iNextRead;
            }
            if (ilen == packetSize)
            {
              JSONNetworkPacket packet = new JSONNetworkPacket(Encoding.ASCII.GetString(buff));

              ret = JsonConvert.DeserializeObject<T>(packet.Payload);
            }
          }
        }
      }
      return ret;
    }

    /// <summary>
    /// Same framing as GetNetworkPacket but returns the raw payload string without deserializing,
    /// and only peeks once more than 30 bytes are available.
    /// </summary>
    protected String ReceiveJSONNetworkPacket(TcpClient connection)
    {
      String msg = null;
      // Check if you have any data ready
      if (connection.Available > 30)
      {
        // Read the first 30 bytes to get the size
        Byte[] buff = new Byte[30];
        int read = connection.Client.Receive(buff, 30, SocketFlags.Peek);

        if (read == 30)
        {
          String hdr = System.Text.Encoding.ASCII.GetString(buff);

          Int32 packetSize;

          if (Int32.TryParse(hdr.Substring(8, 10), out packetSize))
          {
            // Header is 30 bytes

            // get the rest from the network buffer
            buff = new Byte[packetSize];
            read = connection.Client.Receive(buff, packetSize, SocketFlags.None);
            while (read < packetSize)
            {
              int nextRead = connection.Client.Receive(buff, read, packetSize - read, SocketFlags.None);
              if (nextRead <= 0)
              {
                // A read that returns 0 or less ends with null.
                return msg;
              }
              read += nextRead;
            }

            // Convert the bytes to a string
            hdr = System.Text.Encoding.ASCII.GetString(buff);

            // First 30 characters are    { size:"0000000155", payload=" and
            // the last 2 charassrters are "} - remove these 
            // to JSONify this string request
            msg = hdr.Substring(30, hdr.Length - 32);
          }
        }
      }
      return msg;

    }



  }

}
