using System.Collections.Generic;
using brameRen.Common.Capturing;
using brameRen.Common.Model;
using Moq;
using Xunit;

namespace brameRen.Tests.Common
{
    public class DataServiceTests
    {
        [Fact]
        public void AddingAndRemovingCamerasRaisesCollectionAndCountChanges()
        {
            var service = new DataService();
            var changes = new List<string>();
            service.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            service.CamerasNotification.CollectionChanged += (s, e) => changes.Add(e.Action.ToString());
            var camera = new Mock<IXCamera>().Object;

            service.AddCamera(camera);
            Assert.Equal(1, service.CameraCount);
            Assert.True(service.RemoveCamera(camera));
            Assert.False(service.RemoveCamera(camera));

            Assert.Equal(0, service.CameraCount);
            Assert.Equal(new[] { "CameraCount", "Add", "CameraCount", "Remove" }, changes);
        }
    }
}
