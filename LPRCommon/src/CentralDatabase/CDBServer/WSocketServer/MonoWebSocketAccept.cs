/*
 * Mono's HttpListener (6.8) reports no request as a WebSocket request and has no
 * AcceptWebSocketAsync. Under Mono the upgrade is answered here instead: the 101 reply is written
 * to the connection's own stream, and Mono's managed WebSocket.CreateFromStream runs the protocol
 * on that stream. On .NET Framework the listener's own accept is used and nothing here runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;

namespace LPRCommon.CentralDatabase.CDBServer.WSocketServer
{
    public static class MonoWebSocketAccept
    {
        /// <summary>
        /// The Mono.Runtime type exists only when running under Mono, so this check is false on
        /// .NET Framework.
        /// </summary>
        public static bool IsNeeded { get { return Type.GetType("Mono.Runtime") != null; } }

        /// <summary>
        /// True only under Mono, when the Upgrade header equals "websocket" (case ignored) and a
        /// Sec-WebSocket-Key header is present. The Connection and Sec-WebSocket-Version headers
        /// are not examined.
        /// </summary>
        public static bool IsUpgradeRequest(HttpListenerContext context)
        {
            return IsNeeded && "websocket".Equals(context.Request.Headers["Upgrade"], StringComparison.OrdinalIgnoreCase)
                && context.Request.Headers["Sec-WebSocket-Key"] != null;
        }

        /// <summary>
        /// Performs the handshake by hand. It takes the raw connection stream, writes the 101 reply
        /// and wraps the same stream in a server-side WebSocket. Call it only after
        /// IsUpgradeRequest returns true, because the private fields it reads exist only in Mono's
        /// HttpListener.
        /// </summary>
        public static WebSocketContext Accept(HttpListenerContext context)
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // Reads Mono's private connection object ("cnc") and then its private "stream" field.
            // If either field is absent, GetField returns null and the next call throws.
            object connection = typeof(HttpListenerContext).GetField("cnc", flags).GetValue(context);
            Stream stream = (Stream)connection.GetType().GetField("stream", flags).GetValue(connection);

            string key = context.Request.Headers["Sec-WebSocket-Key"];
            string accept;
            using (SHA1 sha1 = SHA1.Create())
            {
                // Sec-WebSocket-Accept is computed as the handshake defines it: the client key
                // plus the fixed WebSocket GUID, hashed with SHA-1 and Base64-encoded. The key is
                // used exactly as sent, with no trimming.
                accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            }
            // The reply goes straight onto the connection stream, so HttpListenerResponse is never
            // used and adds no headers of its own. The blank line ends the header block.
            byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
            stream.Write(reply, 0, reply.Length);
            // Flushing makes sure the client receives the 101 reply before any WebSocket frames
            // are written to the same stream.
            stream.Flush();

            // CreateFromStream is found by reflection and called as server-side (true), with no
            // subprotocol (null) and a 30-second keep-alive interval. If the method is not found,
            // create is null and Invoke throws.
            MethodInfo create = typeof(WebSocket).GetMethod("CreateFromStream", new[] { typeof(Stream), typeof(bool), typeof(string), typeof(TimeSpan) });
            WebSocket socket = (WebSocket)create.Invoke(null, new object[] { stream, true, null, TimeSpan.FromSeconds(30) });
            return new StreamWebSocketContext(context, socket);
        }

        /// <summary>
        /// Presents a listener request plus an already-created socket as a WebSocketContext, so
        /// callers get the same shape that the listener's own accept returns. Each property is read
        /// from the request when asked for.
        /// </summary>
        private class StreamWebSocketContext : WebSocketContext
        {
            private readonly HttpListenerRequest Request;
            private readonly WebSocket Socket;

            public StreamWebSocketContext(HttpListenerContext context, WebSocket socket)
            {
                Request = context.Request;
                Socket = socket;
            }

            public override CookieCollection CookieCollection { get { return Request.Cookies; } }
            public override NameValueCollection Headers { get { return Request.Headers; } }
            public override bool IsAuthenticated { get { return Request.IsAuthenticated; } }
            public override bool IsLocal { get { return Request.IsLocal; } }
            public override bool IsSecureConnection { get { return Request.IsSecureConnection; } }
            public override string Origin { get { return Request.Headers["Origin"]; } }
            public override Uri RequestUri { get { return Request.Url; } }
            public override string SecWebSocketKey { get { return Request.Headers["Sec-WebSocket-Key"]; } }
            /// <summary>
            /// Empty, matching the null subprotocol passed to CreateFromStream.
            /// </summary>
            public override IEnumerable<string> SecWebSocketProtocols { get { return new string[0]; } }
            public override string SecWebSocketVersion { get { return Request.Headers["Sec-WebSocket-Version"]; } }
            /// <summary>
            /// No principal is exposed through this context.
            /// </summary>
            public override IPrincipal User { get { return null; } }
            public override WebSocket WebSocket { get { return Socket; } }
        }
    }
}
