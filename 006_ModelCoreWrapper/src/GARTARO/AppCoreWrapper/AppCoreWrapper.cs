/*
 * Declares one part of a partial class, whose parameterless constructor does nothing.
 */
using System.Security.Cryptography;

using P1.ModelCore;
using ModelCoreWrapper;


namespace GARTARO.AppCoreWrapper
{
    public partial class AppCoreWrapper
    {
        public AppCoreWrapper() 
        {
        }
    }
}
