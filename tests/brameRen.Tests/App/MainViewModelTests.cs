using brameRen.Capture.ViewModels;
using brameRen.Client.Common.Notifications;
using brameRen.Common.Capturing;
using brameRen.Processing.ViewModels;
using brameRen.Settings.ViewModels;
using brameRen.Shell.ViewModels;
using Caliburn.Micro;
using LogoFX.Client.Mvvm.ViewModel.Services;
using Moq;
using Xunit;

namespace brameRen.Tests.App
{
    public class MainViewModelTests
    {
        private class Page : Screen, IMainScreenContent
        {
            IMainViewModel IMainScreenContent.Parent => Parent as IMainViewModel;
        }

        private class CapturePage : Page, ICaptureViewModel { }

        private class ProcessingPage : Page, IProcessingViewModel { }

        private class SettingsPage : Page, ISettingsViewModel
        {
            public ICameraPropertyProvider Camera;
            public void ActivateCamera(ICameraPropertyProvider cameraPropertyProvider) => Camera = cameraPropertyProvider;
        }

        private readonly CapturePage _capture = new CapturePage();
        private readonly SettingsPage _settings = new SettingsPage();
        private readonly MainViewModel _main;

        public MainViewModelTests()
        {
            var creator = new Mock<IViewModelCreatorService>();
            creator.Setup(c => c.CreateViewModel<ICaptureViewModel>()).Returns(_capture);
            creator.Setup(c => c.CreateViewModel<ISettingsViewModel>()).Returns(_settings);
            creator.Setup(c => c.CreateViewModel<IProcessingViewModel>()).Returns(new ProcessingPage());
            _main = new MainViewModel(creator.Object, null);
            ScreenExtensions.TryActivateAsync(_main).Wait();
        }

        [Fact]
        public void ScreensSwitchByNameAndALeftScreenIsOnlyDeactivated()
        {
            Assert.Same(_capture, _main.ActiveItem);

            _main.ActivateScreenCommand.Execute(MainViewModel.SettingsScreen);
            _main.ActivateScreenCommand.Execute(MainViewModel.CaptureScreen);

            Assert.Same(_capture, _main.ActiveItem);
            Assert.False(_settings.IsActive);
            Assert.Contains(_settings, _main.Items);
        }

        [Fact]
        public void CameraSettingsNotificationOpensThatCamerasSettings()
        {
            var camera = Mock.Of<ICameraPropertyProvider>();

            _main.HandleAsync(new NavigateToCameraSettingsNotification(camera), default).Wait();

            Assert.Same(_settings, _main.ActiveItem);
            Assert.Same(camera, _settings.Camera);
        }
    }
}
