using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using brameRen.Client.Common.Models;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Core;
using brameRen.Common.Processing;
using LogoFX.Client.Mvvm.Commanding;

namespace brameRen.Client.Common.DataServices
{
    /// <summary>
    /// Builds the processing screens' models once: one offline model per recipe of the core, kept in
    /// step as recipes are added and removed.
    /// </summary>
    public class DataModelsFactoryFactory : IDataModelsFactory
    {
        private readonly BindingList<IProcessingRecipe> _recipes;
        private readonly ObservableCollection<IOfflineProcessingModel> _offlineModels = new ObservableCollection<IOfflineProcessingModel>();

        public DataModelsFactoryFactory(IAppCore appCore, IProcessingService processingService)
        {
            ProcessingStatusModel = new ProcessingStatusModel(new ActionCommand(processingService.ClearDoneJobs));
            _recipes = appCore.ProcessResipes;
            if (_recipes == null) return;
            _recipes.ListChanged += (s, e) => Sync();
            Sync();
        }

        public IEnumerable<IOfflineProcessingModel> OfflineProcessingModels => _offlineModels;

        public ProcessingPreferencesModel ProcessingPreferencesModel { get; } = new ProcessingPreferencesModel();

        public ProcessingStatusModel ProcessingStatusModel { get; }

        private void Sync()
        {
            var recipes = _recipes.ToList();
            foreach (var gone in _offlineModels.Where(m => !recipes.Contains(m.Recipe)).ToList())
            {
                _offlineModels.Remove(gone);
                (gone as OfflineProcessingModel)?.Dispose();
            }
            foreach (var recipe in recipes.Where(r => _offlineModels.All(m => m.Recipe != r)))
                _offlineModels.Add(new OfflineProcessingModel(recipe));
        }
    }
}
