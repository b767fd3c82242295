using System.Collections.Generic;
using Xunit;

namespace brameRen.Tests.App
{
    public class SingleInstanceTests
    {
        private class TestApp : ISingleInstanceApp
        {
            public bool SignalExternalCommandLineArgs(IList<string> args) => true;
        }

        [Fact]
        public void LaterLaunchIsRefusedWhileTheFirstHoldsTheKey()
        {
            const string key = "{5E0C0C55-2C51-4B43-9C38-7D8C6D0E1A11}";
            Assert.True(SingleInstance<TestApp>.InitializeAsFirstInstance(key));
            try
            {
                Assert.False(SingleInstance<TestApp>.InitializeAsFirstInstance(key));
            }
            finally
            {
                SingleInstance<TestApp>.Cleanup();
            }
            Assert.True(SingleInstance<TestApp>.InitializeAsFirstInstance(key));
            SingleInstance<TestApp>.Cleanup();
        }
    }
}
