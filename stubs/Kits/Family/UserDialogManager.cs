// Stand-in for the studio family hub's dialog system: a modal the hub shows over the game; the rate-app request answers "not rated".
using System;

namespace Kahoot.Family.UserDialogSystem
{
    public interface IUIModal
    {
        bool IsShown { get; }
        void Show();
        void Close();
    }

    public class UserDialogManager : IUIModal
    {
        public bool IsShown { get; private set; }

        public void Show() => IsShown = true;

        public void Close() => IsShown = false;

        /// <summary>No store review can be asked for here: emits false (not rated), then completes.</summary>
        public IObservable<bool> RequestRateApp() => new NotRated();

        class NotRated : IObservable<bool>, IDisposable
        {
            public IDisposable Subscribe(IObserver<bool> observer)
            {
                observer.OnNext(false);
                observer.OnCompleted();
                return this;
            }

            public void Dispose()
            {
            }
        }
    }
}
