/*
 * Subscribing helpers for Rx sequences: one logs errors through log4net when the caller gives no
 * handler, the other starts the subscription on the task pool.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace VellaLix.Service.RestAPI.Rx
{
    public static class RxExtensions
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("RxExtensions");

        /// <summary>Subscribes; an error with no handler of its own is logged instead of thrown.</summary>
        public static IDisposable XySubscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError = null)
        {
            return source.Subscribe(onNext, onError ?? (e => log.Error("XySubscribe: " + e)));
        }

        public static IObservable<T> SubscribeOnTaskPool<T>(this IObservable<T> source)
        {
            // Only the subscribe call moves to the pool; results still arrive on whatever thread
            // the source raises them.
            return source.SubscribeOn(TaskPoolScheduler.Default);
        }
    }
}
