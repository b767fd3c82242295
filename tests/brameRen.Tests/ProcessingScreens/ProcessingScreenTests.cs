using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using brameRen.Client.Common.DataServices;
using brameRen.Client.Common.Models;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Core;
using brameRen.Common.Processing;
using brameRen.Processing.ViewModels;
using Caliburn.Micro;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.ViewModel.Services;
using Moq;
using Xunit;

namespace brameRen.Tests.ProcessingScreens
{
    [Collection(nameof(ProcessingServiceTests))]
    public class ProcessingScreenTests
    {
        [Fact]
        public async Task TheQueuePageListsOwnerGroupsAndKeepsOneExpanded()
        {
            var service = new ProcessingService();
            var factory = new Mock<IDataModelsFactory>();
            factory.SetupGet(f => f.OfflineProcessingModels).Returns(new IOfflineProcessingModel[0]);
            factory.SetupGet(f => f.ProcessingStatusModel).Returns(new ProcessingStatusModel(new ActionCommand(service.ClearDoneJobs)));
            var page = new ProcessingStatusViewModel(factory.Object, service);
            await ScreenExtensions.TryActivateAsync(page);
            OwnerInfo first = new OwnerInfo { Name = "A", Id = Guid.NewGuid().ToString() }, second = new OwnerInfo { Name = "B", Id = Guid.NewGuid().ToString() };
            service.PauseProcessing();
            try
            {
                BatchProcessor.Instance.EnqueueFromQueue(new[] { ProcessingServiceTests.Export(first, "a"), ProcessingServiceTests.Export(second, "b") });
                var items = page.Items;
                Func<System.Collections.Generic.List<OwnerInfoWithJobsViewModel>> mine = () => items.Cast<OwnerInfoWithJobsViewModel>().Where(o => o.Model == first || o.Model == second).ToList();
                Assert.True(SpinWait.SpinUntil(() => { try { return mine().Count == 2; } catch (InvalidOperationException) { return false; } }, 5000)); // the groups arrive later
                var owners = mine();

                owners[0].IsExpanded = true;
                owners[1].IsExpanded = true;
                Assert.False(owners[0].IsExpanded);
                var task = owners[1].Items.Cast<ProcessingTaskWrapperViewModel>().Single();
                owners[1].SelectedItem = task;
                Assert.Same(task.SubViewModel, page.SelectedItem);
                Assert.True(((ProcessingTaskViewModel)task.SubViewModel).CanPause);
            }
            finally
            {
                foreach (var job in BatchProcessor.Instance.Jobs.Where(j => j.OwnerInfo == first || j.OwnerInfo == second)) service.Cancel(job);
                service.StartProcessing();
            }
        }
    
        [Fact]
        public async Task TheProcessingScreenHasThePreferencesTabFirstAndOneTabPerRecipe()
        {
            var service = new ProcessingService();
            var recipe = new Mock<IProcessingRecipe>();
            recipe.SetupGet(r => r.Name).Returns("Recipe 1");
            var offline = new Mock<IOfflineProcessingModel>();
            offline.SetupGet(m => m.Recipe).Returns(recipe.Object);
            var factory = new Mock<IDataModelsFactory>();
            factory.SetupGet(f => f.OfflineProcessingModels).Returns(new System.Collections.ObjectModel.ObservableCollection<IOfflineProcessingModel> { offline.Object });
            factory.SetupGet(f => f.ProcessingPreferencesModel).Returns(new ProcessingPreferencesModel());
            var services = new Mock<IUiServices>();
            services.Setup(s => s.GetService<IDataModelsFactory>()).Returns(factory.Object);
            UIServicesContext.Current = services.Object;
            var creator = new Mock<IViewModelCreatorService>();
            var preferences = new ProcessingPreferencesViewModel(service, creator.Object);
            creator.Setup(c => c.CreateViewModel<IProcessingPreferencesViewModel>()).Returns(preferences);
            var screen = new ProcessingViewModel(new Mock<IAppCore>().Object, service, creator.Object);

            await ScreenExtensions.TryActivateAsync(screen);
            Assert.Same(preferences, screen.Items[0]);
            Assert.Equal("Recipe 1", ((OfflineProcessingViewModel)screen.Items[1]).DisplayName);
            Assert.Same(screen.Items[1], screen.ActiveItem);

            screen.StopProcessingCommand.Execute(null);
            Assert.True(service.IsCurrentlyPaused);
            screen.StartProcessingCommand.Execute(null);
            Assert.False(service.IsCurrentlyPaused);
            Assert.Same(preferences, screen.ActiveItem);
        }

        static IProcessingRecipe Recipe(string id)
        {
            var recipe = new Mock<IProcessingRecipe>();
            recipe.SetupGet(r => r.Id).Returns(id);
            recipe.SetupProperty(r => r.Name, "Recipe");
            recipe.SetupProperty(r => r.RgbWatchFolder);
            return recipe.Object;
        }

        [Fact]
        public async Task AnAddedRecipeGetsATabThatNamesItAndSetsItsWatchFolder()
        {
            var recipes = new BindingList<IProcessingRecipe> { Recipe("NoRecipe") };
            var appCore = new Mock<IAppCore>();
            appCore.SetupGet(a => a.ProcessResipes).Returns(recipes);
            appCore.Setup(a => a.AddNewRecipe()).Callback(() => recipes.Add(Recipe(SerialNumberAnalyzer.RecipePrefix + "1")));
            var service = new ProcessingService();
            var services = new Mock<IUiServices>();
            services.Setup(s => s.GetService<IDataModelsFactory>()).Returns(new DataModelsFactoryFactory(appCore.Object, service));
            UIServicesContext.Current = services.Object;
            var creator = new Mock<IViewModelCreatorService>();
            creator.Setup(c => c.CreateViewModel<IProcessingPreferencesViewModel>()).Returns(new ProcessingPreferencesViewModel(service, creator.Object));
            var screen = new ProcessingViewModel(appCore.Object, service, creator.Object);
            await ScreenExtensions.TryActivateAsync(screen);

            screen.AddNewItemCommand.Execute(null);
            var tab = (OfflineProcessingViewModel)screen.ActiveItem;
            tab.Name.Value = "Night";
            tab.RgbWatchFolder.Value = @"D:\rgb";

            Assert.Equal(2, screen.Items.Count); // the queue page and the new recipe; the "no recipe" entry has no tab
            Assert.Same(recipes[1], tab.Model.Recipe);
            Assert.Equal("Night", recipes[1].Name);
            Assert.Equal(@"D:\rgb", recipes[1].RgbWatchFolder);
        }
    }
}
