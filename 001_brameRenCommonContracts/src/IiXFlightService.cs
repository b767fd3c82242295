/*
 * Service exposing the flight setup, with property change notification.
 */
using System.ComponentModel;

namespace brameRen.Common.Contracts
{
    public interface IiXFlightService : INotifyPropertyChanged
    {
        IFlightDeviationSetup Client { get; }
    }
}
