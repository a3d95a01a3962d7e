using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace LPRCommon
{
    /// <summary>
    /// Deep copies: [Serializable] objects through a BinaryFormatter round trip, other
    /// (XML-serialisable settings) objects through an XmlSerializer round trip. Null copies to default.
    /// </summary>
    public static class ObjectCopier
    {
        public static T Clone<T>(this T source)
        {
            if (ReferenceEquals(source, null))
                return default(T);
            using (MemoryStream stream = new MemoryStream())
            {
                if (typeof(T).IsSerializable)
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(stream, source);
                    stream.Position = 0;
                    return (T)formatter.Deserialize(stream);
                }
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(stream, source);
                stream.Position = 0;
                return (T)serializer.Deserialize(stream);
            }
        }
    }
}
