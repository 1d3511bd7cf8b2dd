/*
 * Keeps one TCP connection to the monitor. Connect opens it within a timeout and sends this
 * client's Client_Info. It then starts a background thread that turns each incoming line into a
 * Request and raises OnResquest on that thread. Handlers reply through SendResponse. Connect and
 * SendResponse write through one shared StreamWriter under a lock, so lines written from different
 * threads are never mixed.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Serialization;

namespace LORVAVEX.PROCNASA.BusinessLayer
{
    /// <summary>
    /// Client of the ServerZero monitor over TCP. Each message is one line: the Base64 of its XML. After connecting the
    /// client sends its Client_Info; the server sends Request lines and the client answers each with a Response line.
    /// </summary>
    public class CLS_ServerZeroClient
    {
        public enum eRequestType { IsAlive, Monitor }

        public class Client_Info
        {
            public string Id { get; set; }
            public string Module { get; set; }
            public string Name { get; set; }
            public string Alias { get; set; }
            public string Description { get; set; }
            public bool Monitorable { get; set; }
        }

        public class Request
        {
            public string Id { get; set; }
            /// <summary>
            /// XmlSerializer uses the property name as the element name, so ResquestType, spelled
            /// as here, is part of the wire format. Renaming it breaks exchange with the server.
            /// </summary>
            public eRequestType ResquestType { get; set; }
        }

        public class Response
        {
            public Response() { }
            public Response(string id) { Id = id; }
            public string Id { get; set; }
            public bool OK { get; set; }
            public string Description { get; set; }
            public string Data { get; set; }
        }

        public delegate void RequestEventHandler(CLS_ServerZeroClient sender, Request e);
        public event RequestEventHandler OnResquest;

        readonly Client_Info m_Info;
        TcpClient m_Client;
        StreamWriter m_Writer;

        public CLS_ServerZeroClient(Client_Info info) { m_Info = info; }

        public void Connect(string hostName, int port, int timeout)
        {
            m_Client = new TcpClient();
            // The timeout is in milliseconds. A refused or failed connect that completes before
            // then surfaces from Wait as an AggregateException, not a SocketException.
            if (!m_Client.ConnectAsync(hostName, port).Wait(timeout)) throw new TimeoutException(string.Format("ServerZero {0}:{1} no responde.", hostName, port));
            var stream = m_Client.GetStream();
            // UTF8Encoding(false) writes no byte order mark, so the first line starts directly
            // with Base64. AutoFlush sends each line as soon as it is written.
            m_Writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };
            // Sent before the reader thread starts, so Client_Info is always the first line on the
            // connection.
            Send(m_Info);
            var reader = new StreamReader(stream, Encoding.UTF8);
            // IsBackground lets the process exit while this thread is still blocked in ReadLine.
            new Thread(() =>
            {
                try
                {
                    string line;
                    // ReadLine gives null when the server closes the connection, which ends the
                    // loop. Handlers run on this thread, so a slow handler holds up the next
                    // request.
                    while ((line = reader.ReadLine()) != null)
                        OnResquest?.Invoke(this, (Request)new XmlSerializer(typeof(Request)).Deserialize(new MemoryStream(Convert.FromBase64String(line))));
                }
                catch (IOException) { } catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        public void SendResponse(Response response) => Send(response);

        /// <summary>
        /// Closing the client makes the blocked ReadLine fail, and the reader thread's two catch
        /// clauses end it quietly.
        /// </summary>
        public void Disconnect() => m_Client?.Close();

        void Send(object message)
        {
            // Each message becomes XML and then Base64, so a line never contains a newline,
            // whatever text the XML holds.
            var ms = new MemoryStream();
            new XmlSerializer(message.GetType()).Serialize(ms, message);
            lock (this) m_Writer.WriteLine(Convert.ToBase64String(ms.ToArray()));
        }
    }
}
