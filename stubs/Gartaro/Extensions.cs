// Stand-in for the engine framework's event extensions (GARTARO.C1.Framework.Extensions; not served).
using System;

namespace GARTARO.C1.Framework.Extensions
{
    public static class EventExtensions
    {
        // Raises the event when it has subscribers.
        public static void RaiseEvent(this EventHandler handler, object sender, EventArgs args) => handler?.Invoke(sender, args);
    }
}
