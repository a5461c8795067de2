/*
 * Wraps one blocking TCP connection with a single timeout in milliseconds, 10000 unless the
 * constructor sets another, applied to sends and reads. Connect must run before Send or Read,
 * which use networkStream directly; Disconnect and Dispose release the stream and client, null
 * both fields, and may be called repeatedly.
 */
using _torveRen.Common.Xml;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace _torveRen.Common.Network
{
    public class Tcp : IDisposable
    {
        #region Properts
        public TcpClient tcpClient;
        public NetworkStream networkStream;
        private readonly int timeout = 10000;
        #endregion

        public Tcp()
        {
        }

        public Tcp(int timeout)
        {
            this.timeout = timeout;
        }

        public void Connect(string server, int port)
        {
            // server must be a literal IP address; IPAddress.Parse throws FormatException for a
            // host name.
            var serverAddress = new IPEndPoint(IPAddress.Parse(server), port);
            tcpClient = new TcpClient
            {
                SendTimeout = timeout,
                ReceiveTimeout = timeout
            };
            tcpClient.Connect(serverAddress);
            networkStream = tcpClient.GetStream();
            networkStream.WriteTimeout = timeout;
            networkStream.ReadTimeout = timeout;
        }

        public bool IsConnected()
        {
            return tcpClient is { Connected: true };
        }

        public void Disconnect()
        {
            if (networkStream != null)
            {
                networkStream.Close();
                networkStream.Dispose();
                networkStream = null;
            }
            if (tcpClient != null)
            {
                tcpClient.Close();
                tcpClient = null;
            }
        }

        public void Send(string data, bool isXml = true)
        {
            data = isXml ? XmlParser.SanitizeString(data) : data;
            // ASCII encoding turns each non-ASCII character into '?'.
            var stm = Encoding.ASCII.GetBytes(data);
            networkStream.Write(stm, 0, stm.Length);
            networkStream.Flush();
        }

        public string Read()
        {
            var bytes = new byte[4096];
            // A single Read returns whatever has arrived, up to 4096 bytes, so one call may hold
            // part of a message or several; a count of 0 after the peer closes gives an empty
            // string.
            var count = networkStream.Read(bytes, 0, 4096);
            return new ASCIIEncoding().GetString(bytes, 0, count);
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}
