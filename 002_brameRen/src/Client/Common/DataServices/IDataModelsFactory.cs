using System.Collections.Generic;
using brameRen.Client.Common.Models;

namespace brameRen.Client.Common.DataServices
{
    /// <summary>
    /// The data models of the processing screens.
    /// </summary>
    public interface IDataModelsFactory
    {
        /// <summary>
        /// One model per processing recipe; follows the recipes as they come and go.
        /// </summary>
        IEnumerable<IOfflineProcessingModel> OfflineProcessingModels { get; }
        ProcessingPreferencesModel ProcessingPreferencesModel { get; }
        ProcessingStatusModel ProcessingStatusModel { get; }
    }
}
