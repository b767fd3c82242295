using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using brameRen.Web;
using brameRen.WebProtocol;
using Newtonsoft.Json.Linq;
using Xunit;
using static brameRen.WebProtocol.IxFlightProtocol;

namespace brameRen.Tests.WebProtocol
{
    public class WebServerTests
    {
        private const int Timeout = 5000;

        // A Device-end server on 127.0.0.1 (a free port) with one raw TCP peer connected to it.
        private sealed class Link : IDisposable
        {
            public readonly WebServer Server;
            public readonly TcpClient Client;
            public readonly IWebProtocol Protocol;
            public readonly BlockingCollection<IWebProtocol> Disconnected = new BlockingCollection<IWebProtocol>();
            private readonly StreamReader _reader;
            private readonly StreamWriter _writer;

            public Link()
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = (ushort)((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                var connected = new BlockingCollection<IWebProtocol>();
                Server = new WebServer("127.0.0.1", port, (level, s, ex) => { });
                Server.ClientConnected += (s, e) => connected.Add(e.Protocol);
                Server.ClientDisconnected += (s, e) => Disconnected.Add(e.Protocol);
                Client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = Timeout };
                Assert.True(connected.TryTake(out Protocol, Timeout));
                _reader = new StreamReader(Client.GetStream(), Encoding.UTF8);
                _writer = new StreamWriter(Client.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
            }

            public void Write(string frame) => _writer.WriteLine(frame);
            public JObject Read() => JObject.Parse(_reader.ReadLine());

            public void Dispose()
            {
                Client.Close();
                Server.Dispose();
            }
        }

        [Fact]
        public void AConnectingPeerGetsTheIxFlightProtocol()
        {
            using (var link = new Link())
                Assert.Equal("IXFlight", link.Protocol.Name);
        }

        [Fact]
        public void TakenImageDataReachesTheRegisteredHandler()
        {
            using (var link = new Link())
            {
                var received = new BlockingCollection<TakenImageData>();
                link.Protocol.RegisterForMessage<WebServerTests, TakenImageData>(this, (owner, data) => received.Add(data));
                link.Write("{\"MessageType\":3,\"Id\":1,\"Data\":{\"LineNumber\":7,\"NumberInLine\":2,\"GpsEventId\":99,\"UtcMicroSeconds\":1500}}");

                Assert.True(received.TryTake(out var data, Timeout));
                Assert.Equal(7u, data.LineNumber);
                Assert.Equal(99ul, data.GpsEventId);
            }
        }

        [Fact]
        public void SavedImageDataSentByTheServerReachesThePeer()
        {
            using (var link = new Link())
            {
                link.Protocol.Send(new SavedImageData { ImageName = "CF000123.IIQ", GpsEventId = 5, Latitude = 48.1 });

                var frame = link.Read();
                Assert.Equal((int)IxFlightMessageId.SavedImageData, (int)frame["MessageType"]);
                Assert.Equal("CF000123.IIQ", (string)frame["Data"]["ImageName"]);
                Assert.Equal(48.1, (double)frame["Data"]["Latitude"]);
            }
        }

        [Fact]
        public void ADeviceMayNotRegisterForAnOutgoingType()
        {
            using (var link = new Link())
                Assert.Throws<ProtocolException>(() => link.Protocol.RegisterForMessage<WebServerTests, SavedImageData>(this, (o, d) => { }));
        }

        [Fact]
        public void ClosingThePeerRaisesClientDisconnected()
        {
            using (var link = new Link())
            {
                link.Client.Close();
                Assert.True(link.Disconnected.TryTake(out var protocol, Timeout));
                Assert.Same(link.Protocol, protocol);
            }
        }

        [Theory]
        [InlineData("not json", ProtocolErrorCode.Malformed, -1)]
        [InlineData("{\"MessageType\":42,\"Id\":3,\"Data\":{}}", ProtocolErrorCode.NotImplemented, 42)]
        public void ARefusedFrameIsAnsweredWithProtocolError(string frame, ProtocolErrorCode code, int messageType)
        {
            using (var link = new Link())
            {
                link.Write(frame);

                var reply = link.Read();
                Assert.Equal((int)IxFlightMessageId.ProtocolError, (int)reply["MessageType"]);
                Assert.Equal((int)code, (int)reply["Data"]["Code"]);
                Assert.Equal(messageType, (int)reply["Data"]["MessageType"]);
                Assert.Equal(-1, (int)reply["Data"]["Id"]);
            }
        }

        [Fact]
        public void DataThatDoesNotFitTheTypeIsMalformedAndTheLinkGoesOn()
        {
            using (var link = new Link())
            {
                var received = new BlockingCollection<TakenImageData>();
                link.Protocol.RegisterForMessage<WebServerTests, TakenImageData>(this, (owner, data) => received.Add(data));
                link.Write("{\"MessageType\":3,\"Id\":1,\"Data\":{\"LineNumber\":\"seven\"}}");
                Assert.Equal((int)ProtocolErrorCode.Malformed, (int)link.Read()["Data"]["Code"]);

                link.Write("{\"MessageType\":3,\"Id\":2,\"Data\":{\"LineNumber\":8}}");
                Assert.True(received.TryTake(out var data, Timeout));
                Assert.Equal(8u, data.LineNumber);
            }
        }
    }
}
