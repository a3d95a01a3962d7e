// Stand-in for the Azure Service Bus client (WindowsAzure.ServiceBus, Microsoft.ServiceBus.Messaging): not served
// by NuGet here. Holds what the CLE upload and CLE VOI lookup (011) call. A topic client is built from a
// connection string (which must name an Endpoint), but the service cannot be reached: Send throws WebException.
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;

namespace Microsoft.ServiceBus
{
    /// <summary>Reads the Endpoint=...;Key=... pairs of a Service Bus connection string.</summary>
    internal static class ConnectionString
    {
        internal static Uri Endpoint(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString)) throw new ArgumentNullException(nameof(connectionString));
            foreach (string part in connectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim().Equals("Endpoint", StringComparison.OrdinalIgnoreCase))
                    return new Uri(part.Substring(eq + 1).Trim());
            }
            throw new ArgumentException("The connection string names no Endpoint.", nameof(connectionString));
        }
    }
}

namespace Microsoft.ServiceBus.Messaging
{
    public class BrokeredMessage
    {
        readonly object body;
        readonly XmlObjectSerializer serializer;

        public BrokeredMessage(object serializableObject, XmlObjectSerializer serializer)
        {
            body = serializableObject;
            this.serializer = serializer;
        }

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
    }

    public class TopicClient
    {
        readonly Uri endpoint;
        readonly string path;

        TopicClient(Uri endpoint, string path)
        {
            this.endpoint = endpoint;
            this.path = path;
        }

        public static TopicClient CreateFromConnectionString(string connectionString, string path)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentNullException(nameof(path));
            return new TopicClient(ConnectionString.Endpoint(connectionString), path);
        }

        public bool IsClosed { get; private set; }

        /// <summary>No Service Bus is reachable from this build: always throws.</summary>
        public void Send(BrokeredMessage message)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            if (IsClosed) throw new ObjectDisposedException(nameof(TopicClient));
            throw new WebException("Service Bus " + endpoint + path + " cannot be reached (stand-in client).",
                WebExceptionStatus.ConnectFailure);
        }

        public void Close() { IsClosed = true; }
    }
}
