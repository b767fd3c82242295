using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using brameRen.Camera.ViewModels;
using brameRen.Client.Common.LayoutManagers;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Capturing;
using brameRen.Common.Contracts;
using brameRen.Common.Core;
using brameRen.Common.Model;
using brameRen.Web;
using brameRen.WebProtocol;
using Caliburn.Micro;
using LogoFX.Client.Mvvm.ViewModel.Services;
using Moq;
using Xunit;
using static System.ComponentModel.CollectionViewExtensions;

namespace brameRen.Tests.Capture
{
    [Collection("UIServicesContext")]
    public class CaptureTests
    {
        internal static void UseServices(ISelectionSynchService selection = null)
        {
            var services = new Mock<IUiServices>();
            services.Setup(s => s.GetService<ILayoutAgent>()).Returns(new LayoutAgent(new WindowResolutionProvider()));
            services.Setup(s => s.GetService<IEventAggregator>()).Returns(new EventAggregator());
            services.Setup(s => s.GetService<ISelectionSynchService>()).Returns(selection ?? new SelectionSynchService());
            UIServicesContext.Current = services.Object;
        }

        private static IiXFlightService Flight(uint ledCount, int? deviation)
        {
            var navigation = new FlightNavigationData();
            navigation.Update(new IxFlightProtocol.NavigationData { AircraftDeviation = deviation });
            var setup = new IxFlightProtocol.FlightDeviationSetup { LedCount = ledCount, AllowedHorizontalDeviation = 100, DistanceUnits = DistanceUnits.Meters };
            var flight = new Mock<IiXFlightService>();
            flight.Setup(f => f.Client).Returns(new FlightDeviationSetup(setup, navigation));
            return flight.Object;
        }

        private static string Lit(System.Collections.Generic.IEnumerable<LineDeviationLedViewModel> row) =>
            string.Concat(row.Select(l => l.IsSelected ? "1" : "0"));

        // 10 LEDs: 5 per row; a deviation of 100 (the allowed one) lights a whole row. The left row
        // lights from the centre end for a deviation to the right (positive), the right row from its start.
        [Theory]
        [InlineData(10u, -40, "00000", "11000")]
        [InlineData(10u, 40, "00011", "00000")]
        [InlineData(10u, 500, "11111", "00000")]
        [InlineData(10u, -500, "00000", "11111")]
        [InlineData(10u, null, "00000", "00000")]
        [InlineData(1u, -40, "", "")]
        public void LedRowsLightFromTheDeviation(uint ledCount, int? deviation, string left, string right)
        {
            var creator = new Mock<IViewModelCreatorService>();
            creator.Setup(c => c.CreateViewModel<LineDeviationLedViewModel>()).Returns(() => new LineDeviationLedViewModel());
            var flight = Flight(ledCount, null);
            var leds = new LineDeviationViewModel(flight, null, creator.Object);

            ((FlightNavigationData)flight.Client.NavigationData).Update(new IxFlightProtocol.NavigationData { AircraftDeviation = deviation });

            Assert.Equal(left, Lit(leds.LeftLeds));
            Assert.Equal(right, Lit(leds.RightLeds));
        }

        [Fact]
        public void IxFlightServicePublishesTheClientFromThePeersMessages()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = (ushort)((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            IWebProtocol connected = null;
            var appCore = new Mock<IAppCore>();
            appCore.Setup(a => a.IxFlightClient).Returns(() => connected);
            var service = new IxFlightService(appCore.Object);
            var creator = new Mock<IViewModelCreatorService>();
            creator.Setup(c => c.CreateViewModel<LineDeviationLedViewModel>()).Returns(() => new LineDeviationLedViewModel());
            var leds = new LineDeviationViewModel(service, null, creator.Object);
            using (var server = new WebServer("127.0.0.1", port, (l, s, e) => { }))
            {
                server.ClientConnected += (s, e) => { connected = e.Protocol; appCore.Raise(a => a.PropertyChanged += null, new PropertyChangedEventArgs(nameof(IAppCore.IxFlightClient))); };
                server.ClientDisconnected += (s, e) => { connected = null; appCore.Raise(a => a.PropertyChanged += null, new PropertyChangedEventArgs(nameof(IAppCore.IxFlightClient))); };
                using (var peer = new TcpClient("127.0.0.1", port))
                {
                    var writer = new StreamWriter(peer.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
                    Assert.True(SpinWait.SpinUntil(() => connected != null, 5000));
                    writer.WriteLine("{\"MessageType\":1,\"Id\":1,\"Data\":{\"LedCount\":10,\"DistanceUnits\":1,\"ProjectName\":\"P\",\"AllowedHorizontalDeviation\":50}}");
                    writer.WriteLine("{\"MessageType\":2,\"Id\":2,\"Data\":{\"AircraftDeviation\":-12,\"AircraftGroundTrack\":90}}");

                    Assert.True(SpinWait.SpinUntil(() => service.Client?.NavigationData.AircraftDeviation == -12, 5000));
                    Assert.Equal(10u, service.Client.LedCount);
                    Assert.Equal(50u, service.Client.AllowedHorizontalDeviation);
                    Assert.Equal(90u, service.Client.NavigationData.AircraftGroundTrack);

                    // Back on the line every light goes off; a second setup brings its own navigation data.
                    writer.WriteLine("{\"MessageType\":2,\"Id\":3,\"Data\":{\"AircraftDeviation\":-20}}");
                    Assert.True(SpinWait.SpinUntil(() => Lit(leds.RightLeds) == "11000", 5000));
                    writer.WriteLine("{\"MessageType\":2,\"Id\":4,\"Data\":{\"AircraftDeviation\":0}}");
                    Assert.True(SpinWait.SpinUntil(() => Lit(leds.LeftLeds) + Lit(leds.RightLeds) == "0000000000", 5000));
                    var first = service.Client;
                    writer.WriteLine("{\"MessageType\":1,\"Id\":5,\"Data\":{\"LedCount\":4,\"DistanceUnits\":1,\"ProjectName\":\"P\",\"AllowedHorizontalDeviation\":50}}");
                    writer.WriteLine("{\"MessageType\":2,\"Id\":6,\"Data\":{\"AircraftDeviation\":-10}}");
                    Assert.True(SpinWait.SpinUntil(() => leds.CurrentDeviation == -10, 5000));
                    Assert.NotSame(first.NavigationData, service.Client.NavigationData);
                    Assert.Equal("0000", Lit(leds.LeftLeds) + Lit(leds.RightLeds));
                }
                Assert.True(SpinWait.SpinUntil(() => service.Client == null, 5000));
            }
        }

        [Fact]
        public void CaptureDataFollowsTheSelectedCameraByHashCode()
        {
            var selection = new SelectionSynchService();
            UseServices(selection);
            var first = new Mock<IXCamera>().Object;
            var second = new Mock<IXCamera>().Object;
            var appCore = new Mock<IAppCore>();
            appCore.Setup(a => a.Cameras).Returns(new ObservableCollection<IXCamera> { first, second });
            selection.SelectedCamera = second;

            var creator = new Mock<IViewModelCreatorService>();
            creator.Setup(c => c.CreateViewModel<IProcessingDataViewModel>()).Returns(new Mock<IProcessingDataViewModel>().Object);

            var captureData = new CaptureDataViewModel(appCore.Object, creator.Object, null);
            ScreenExtensions.TryActivateAsync(captureData).Wait();
            Assert.Same(second, captureData.ActiveCamera.Model.Target);

            selection.SelectedCamera = first;
            Assert.Same(first, captureData.ActiveCamera.Model.Target);
            selection.SelectedCamera = new Mock<IXCamera>().Object;
            Assert.Null(captureData.ActiveCamera);
        }
    }
}
