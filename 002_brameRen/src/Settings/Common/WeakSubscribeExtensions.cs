using System;
using System.ComponentModel;

namespace brameRen.Common.Utils
{
    public static class WeakSubscribeExtensions
    {
        /// <summary>
        /// WeakEventHandler.PropertyChanged in extension form: the publisher holds the subscriber weakly.
        /// </summary>
        public static void WeakSubscribe<TPublisher, TSubscriber>(this TPublisher publisher, TSubscriber subscriber,
            Action<TPublisher, TSubscriber, PropertyChangedEventArgs> handler)
            where TPublisher : INotifyPropertyChanged where TSubscriber : class =>
            WeakEventHandler.PropertyChanged(publisher, subscriber, handler);
    }
}
