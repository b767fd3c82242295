using System.Security.Cryptography;

using P1.ModelCore;
using com.velrirex.zipwrapper;
using ModelCoreWrapper;
using ApplicationMessages;

using CharterModule;

namespace GARTARO.AppCoreWrapper
{
    public partial class AppCoreWrapper
    {
        /// <summary>
        /// Creates the wrapper with no setup of its own, so nothing is initialized here.
        /// </summary>
        public AppCoreWrapper() 
        {
        }
    }
}
