using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using brameRen.WebProtocol;

namespace brameRen.Web
{
    public enum LogLevel
    {
        Debug,
        Error
    }

    /// <summary>
    /// Listens on ip:port over plain TCP and serves each peer as the Device end of the IXFlight
    /// link, with the line framing described on WebProtocol.
    /// </summary>
    public class WebServer : IDisposable
    {
        public class OnClientEventArgs : EventArgs
        {
            public OnClientEventArgs(IWebProtocol protocol) { Protocol = protocol; }
            public IWebProtocol Protocol { get; }
        }

        public event EventHandler<OnClientEventArgs> ClientConnected;
        public event EventHandler<OnClientEventArgs> ClientDisconnected;

        private readonly Action<LogLevel, string, Exception> _log;
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private readonly TcpListener _listener;
        private volatile bool _disposed;

        public WebServer(string ip, ushort port, Action<LogLevel, string, Exception> log)
        {
            _log = log;
            try
            {
                _listener = new TcpListener(IPAddress.Parse(ip), port);
                _listener.Start();
            }
            catch (Exception e) when (e is SocketException || e is FormatException)
            {
                _log(LogLevel.Error, $"Cannot listen on {ip}:{port}.", e);
                return;
            }
            _log(LogLevel.Debug, $"Listening on {ip}:{port}.", null);
            new Thread(AcceptLoop) { IsBackground = true, Name = "WebServer accept" }.Start();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    if (!_disposed)
                        _log(LogLevel.Error, "Accepting connections failed.", e);
                    return;
                }
                lock (_clients)
                {
                    if (_disposed)
                    {
                        client.Close();
                        return;
                    }
                    _clients.Add(client);
                }
                new Thread(() => Serve(client)) { IsBackground = true, Name = "WebServer client" }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            var protocol = new IxFlightProtocolImpl(ProtocolMode.Device);
            var peer = client.Client.RemoteEndPoint;
            var stream = client.GetStream();
            var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
            protocol.Bind(frame =>
            {
                try { writer.WriteLine(frame); }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    _log(LogLevel.Error, $"Sending to {peer} failed.", e);
                    client.Close();
                }
            });
            try
            {
                _log(LogLevel.Debug, $"{peer} connected.", null);
                ClientConnected?.Invoke(this, new OnClientEventArgs(protocol));
                var reader = new StreamReader(stream, new UTF8Encoding(false));
                for (string frame; (frame = reader.ReadLine()) != null;)
                {
                    try { protocol.Receive(frame); }
                    catch (Exception e) { _log(LogLevel.Error, $"Handling a message from {peer} failed.", e); }
                }
            }
            catch (Exception e)
            {
                _log(e is IOException || e is ObjectDisposedException ? LogLevel.Debug : LogLevel.Error, $"Connection to {peer} ended.", e);
            }
            finally
            {
                lock (_clients)
                    _clients.Remove(client);
                client.Close();
                _log(LogLevel.Debug, $"{peer} disconnected.", null);
                ClientDisconnected?.Invoke(this, new OnClientEventArgs(protocol));
            }
        }

        public void Dispose()
        {
            _disposed = true;
            _listener?.Stop();
            lock (_clients)
            {
                _clients.ForEach(c => c.Close());
                _clients.Clear();
            }
        }
    }
}
