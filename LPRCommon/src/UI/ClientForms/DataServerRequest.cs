/*
 * The client forms' way of calling the data server's /client/<command> handlers: a multipart POST
 * carrying the user's name and password, any further form fields and, when given, one object
 * serialised to XML as a file part (the way the main form sends VOIs, users and templates). The
 * replies the forms read are XML documents.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using LPRCommon.Config;
using LPRCommon.Database;

namespace LPRCommon.UI.ClientForms
{
    public static class DataServerRequest
    {
        public static string Url(DataServerConnectionConfig conf, string command)
        {
            string url = "http://" + conf.Server;
            if (conf.Port != 80 && conf.Port != 0)
            {
                url += ":" + conf.Port.ToString();
            }
            return url + "/client/" + command;
        }

        /// <summary>
        /// Posts the request and waits for the reply. Network failures throw; HTTP error codes are
        /// left for the caller to read from the reply.
        /// </summary>
        public static HttpResponseMessage Post(DataServerConnectionConfig conf, UserDetails user, string command,
            IDictionary<string, string> fields = null, string partName = null, object xmlObject = null)
        {
            MultipartFormDataContent formData = new MultipartFormDataContent();
            formData.Add(new StringContent(user.Username), "Username");
            formData.Add(new StringContent(user.Password), "Password");
            if (fields != null)
            {
                foreach (KeyValuePair<string, string> f in fields)
                {
                    formData.Add(new StringContent(f.Value), f.Key);
                }
            }
            if (xmlObject != null)
            {
                MemoryStream mem = new MemoryStream();
                XmlTextWriter writer = new XmlTextWriter(mem, Encoding.Unicode);
                writer.Formatting = Formatting.Indented;
                new XmlSerializer(xmlObject.GetType()).Serialize(writer, xmlObject);
                writer.Flush();
                ByteArrayContent part = new ByteArrayContent(mem.ToArray());
                part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("app/xml");
                part.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
                part.Headers.ContentDisposition.Name = partName;
                part.Headers.ContentDisposition.FileName = partName + ".xml";
                formData.Add(part);
            }

            HttpClient client = new HttpClient(new HttpClientHandler());
            client.Timeout = new System.TimeSpan(0, 3, 0);
            HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, Url(conf, command));
            msg.Headers.ExpectContinue = false;
            msg.Content = formData;
            HttpResponseMessage reply = client.SendAsync(msg).Result;
            reply.Content.LoadIntoBufferAsync().Wait();
            return reply;
        }

        public static T ReadXml<T>(HttpResponseMessage reply)
        {
            using (Stream input = reply.Content.ReadAsStreamAsync().Result)
            {
                XmlReader reader = new XmlTextReader(input);
                T result = (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                reader.Close();
                return result;
            }
        }

        /// <summary>
        /// The message the main form shows for the data server's refusal codes, or null for success.
        /// </summary>
        public static string ErrorMessage(HttpResponseMessage reply)
        {
            switch (reply.StatusCode)
            {
                case System.Net.HttpStatusCode.OK:
                    return null;
                case System.Net.HttpStatusCode.Unauthorized:
                    return "Username/Password are incorrect.";
                case System.Net.HttpStatusCode.Forbidden:
                    return "The user does not have permission for the operation.";
                case System.Net.HttpStatusCode.ServiceUnavailable:
                    return "The Data Server is not licenced and is not accepting connections.";
                default:
                    return "The Data Server could not carry out the request (" + (int)reply.StatusCode + ").";
            }
        }
    }
}
