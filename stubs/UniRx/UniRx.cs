// Stand-in for the UniRx library: the names the game takes from `using UniRx;`, over System.Reactive.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public readonly struct Unit
    {
        public static Unit Default => default;

        public override string ToString() => "()";
    }

    // Subscribe(onNext[, onError]) comes from System.Reactive's System.ObservableExtensions (the game files import System);
    // a copy here would make those calls ambiguous.
    public static class Observable
    {
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => System.Reactive.Linq.Observable.Create(subscribe);

        /// <summary>Completes at once, on subscription, without a value.</summary>
        public static IObservable<T> Empty<T>() => System.Reactive.Linq.Observable.Empty<T>();

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => System.Reactive.Linq.Observable.Select(source, selector);
    }

    public static class Disposable
    {
        public static IDisposable Create(Action disposeAction) => System.Reactive.Disposables.Disposable.Create(disposeAction);
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes the subscription when the component's GameObject is destroyed, or at once when the component is gone.</summary>
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (gameObjectComponent == null)
            {
                disposable.Dispose();
                return disposable;
            }
            var trigger = gameObjectComponent.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null) trigger = gameObjectComponent.gameObject.AddComponent<ObservableDestroyTrigger>();
            trigger.m_Disposables.Add(disposable);
            return disposable;
        }
    }

    /// <summary>Disposes what was added to its GameObject when the object is destroyed.</summary>
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        internal readonly List<IDisposable> m_Disposables = new List<IDisposable>();

        void OnDestroy()
        {
            foreach (IDisposable d in m_Disposables.ToArray()) d.Dispose();
            m_Disposables.Clear();
        }
    }
}
