using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using brameRen.Client.Common.Models;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Core;
using LogoFX.Client.Mvvm.Commanding;

namespace brameRen.Client.Common.DataServices
{
    /// <summary>
    /// The processing data models: one offline model per recipe of the app core (not its "no
    /// recipe" entry), following its recipe list; the queue's "clear done" goes to the processing
    /// service.
    /// </summary>
    public class DataModelsFactoryFactory : IDataModelsFactory
    {
        private readonly IAppCore _appCore;
        private readonly ObservableCollection<IOfflineProcessingModel> _offlineProcessingModels = new ObservableCollection<IOfflineProcessingModel>();

        public DataModelsFactoryFactory(IAppCore appCore, IProcessingService processingService)
        {
            _appCore = appCore;
            ProcessingStatusModel = new ProcessingStatusModel(new ActionCommand(processingService.ClearDoneJobs));
            appCore.ProcessResipes.ListChanged += (s, e) => SyncRecipes();
            SyncRecipes();
        }

        public IEnumerable<IOfflineProcessingModel> OfflineProcessingModels => _offlineProcessingModels;
        public ProcessingPreferencesModel ProcessingPreferencesModel { get; } = new ProcessingPreferencesModel();
        public ProcessingStatusModel ProcessingStatusModel { get; }

        private void SyncRecipes()
        {
            var recipes = _appCore.ProcessResipes.ToList();
            foreach (var model in _offlineProcessingModels.Where(m => !recipes.Contains(m.Recipe)).ToList())
            {
                _offlineProcessingModels.Remove(model);
                (model as IDisposable)?.Dispose();
            }
            foreach (var recipe in recipes.Where(r => SerialNumberAnalyzer.IsRecipeSerial(r.Id) && _offlineProcessingModels.All(m => m.Recipe != r)))
                _offlineProcessingModels.Add(new OfflineProcessingModel(recipe));
        }
    }
}
