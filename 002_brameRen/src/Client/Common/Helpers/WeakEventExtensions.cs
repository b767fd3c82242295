using System;
using System.ComponentModel;
using brameRen.Common.Utils;

namespace brameRen.Client.Common.Helpers
{
    /// <summary>
    /// Extension forms of WeakEventHandler: the publisher holds the subscriber only weakly.
    /// </summary>
    public static class WeakEventExtensions
    {
        public static void WeakPropertyChanged<TPublisher, TSubscriber>(this TPublisher publisher, TSubscriber subscriber,
            Action<TPublisher, TSubscriber, PropertyChangedEventArgs> handler)
            where TPublisher : INotifyPropertyChanged where TSubscriber : class =>
            WeakEventHandler.PropertyChanged(publisher, subscriber, handler);

        public static void WeakCurrentChanged<TSubscriber>(this ICollectionView view, TSubscriber subscriber,
            Action<ICollectionView, TSubscriber, EventArgs> handler) where TSubscriber : class =>
            WeakEventHandler.CurrentChanged(view, subscriber, handler);
    }
}
