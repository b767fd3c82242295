/*
 * Subscribes a handler to a publisher's event while holding the subscriber only through a weak
 * reference, so the subscription does not keep the subscriber alive. Each public method passes
 * SetupObserver the event's delegate type and lambdas that add and remove it, for PropertyChanged,
 * PropertyDataChanged, CurrentChanged or CollectionChanged. SetupObserver wraps the caller's
 * handler: when the event fires, it passes the publisher and the live subscriber to that handler,
 * or unsubscribes itself once the subscriber has been collected. The subscriber reaches the
 * handler as an argument, so the handler need not capture it.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using LogoFX.Core;

namespace brameRen.Common.Utils
{
    public static class WeakEventHandler
    {
        public static void PropertyChanged<TPublusher, TSubscriber>(TPublusher publisher,
            TSubscriber subscriber,
            Action<TPublusher, TSubscriber, PropertyChangedEventArgs> subscriberHandler)
            where TPublusher : INotifyPropertyChanged
            where TSubscriber : class
        {
            SetupObserver<TPublusher, TSubscriber, PropertyChangedEventArgs, PropertyChangedEventHandler>(
                publisher, subscriber, subscriberHandler,
                h => new PropertyChangedEventHandler(h.Invoke), (p, h) => p.PropertyChanged += h,
                (p, h) => p.PropertyChanged -= h);
        }

        public static void PropertyDataChanged<TSubscriber, TEventData>(INotifyPropertyDataChanged<TEventData> publisher,
          TSubscriber subscriber,
          Action<INotifyPropertyDataChanged<TEventData>, TSubscriber, PropertyDataChangedEventArgs<TEventData>> subscriberHandler)
          where TSubscriber : class
        {
            SetupObserver<INotifyPropertyDataChanged<TEventData>, TSubscriber, PropertyDataChangedEventArgs<TEventData>, PropertyDataChangedEventHandler<TEventData>>(
                publisher, subscriber, subscriberHandler,
                h => new PropertyDataChangedEventHandler<TEventData>(h.Invoke), (p, h) => p.PropertyDataChanged += h,
                (p, h) => p.PropertyDataChanged -= h);
        }

        public static void CurrentChanged<TPublusher, TSubscriber>(TPublusher collectionView,
            TSubscriber subscriber,
            Action<TPublusher, TSubscriber, EventArgs> subscriberHandler)
            where TPublusher : class, System.ComponentModel.ICollectionView
            where TSubscriber : class
        {
            SetupObserver<TPublusher, TSubscriber, EventArgs, EventHandler>(
                collectionView, subscriber, subscriberHandler,
                h => new EventHandler(h.Invoke), (p, h) => p.CurrentChanged += h,
                (p, h) => p.CurrentChanged -= h);
        }

        public static void CollectionChanged<TPublusher, TSubscriber>(TPublusher collection,
            TSubscriber subscriber,
            Action<TPublusher, TSubscriber, NotifyCollectionChangedEventArgs> subscriberHandler)
            where TPublusher : class, INotifyCollectionChanged
            where TSubscriber : class
        {
            SetupObserver<TPublusher, TSubscriber, NotifyCollectionChangedEventArgs, NotifyCollectionChangedEventHandler>(
                collection, subscriber, subscriberHandler,
                h => new NotifyCollectionChangedEventHandler(h.Invoke), (p, h) => p.CollectionChanged += h,
                (p, h) => p.CollectionChanged -= h);
        }

        private static void SetupObserver<TPublusher, TSubscriber, TEventArgs, TEventHandler>(TPublusher publisher,
            TSubscriber subscriber, Action<TPublusher, TSubscriber, TEventArgs> subscriberHandler,
            Func<EventHandler<TEventArgs>, TEventHandler> createHandler, Action<TPublusher, TEventHandler> addHandlerAction,
            Action<TPublusher, TEventHandler> removeHandlerAction)
            where TSubscriber : class
        {
            // A null publisher or subscriber leaves nothing subscribed and raises no error.
            if (Equals(publisher, null) ||
                Equals(subscriber, null))
            {
                return;
            }

            LogoFX.Core.WeakReference<TSubscriber> subscriberWeakRef = LogoFX.Core.WeakReference<TSubscriber>.Create(subscriber);

            // The handler is declared before it is assigned, so the lambda can capture the
            // variable and pass this same delegate to removeHandlerAction.
            TEventHandler handler = default(TEventHandler);
            // createHandler turns the generic EventHandler<TEventArgs> lambda into the event's own
            // delegate type through its Invoke method.
            handler = createHandler((sender, e) =>
            {
                var subscriberLocal = subscriberWeakRef.Target;
                // The publisher is taken from sender rather than captured, so the cast depends on
                // the event being raised with the publisher as sender.
                TPublusher publusherLocal = (TPublusher) sender;

                if (!Equals(subscriberLocal, null))
                {
                    subscriberHandler(publusherLocal, subscriberLocal, e);
                }
                else
                {
                    // Cleanup is lazy: the handler stays attached until the publisher raises the
                    // event once after the subscriber has been collected.
                    removeHandlerAction(publusherLocal, handler);
                    handler = default(TEventHandler);
                }
            });

            addHandlerAction(publisher, handler);
        }
    }
}
