// Stand-in for the studio cloud-storage kit's utilities: UTF-8 text encoding and the observer-list unsubscriber.
using System;
using System.Collections.Generic;
using System.Text;

namespace Kahoot.CloudStorage.Utilities
{
    public static class EncodingUtility
    {
        public static byte[] GetBytes(string s) => Encoding.UTF8.GetBytes(s);

        public static string GetString(byte[] data) => Encoding.UTF8.GetString(data);
    }

    /// <summary>Disposing it removes the observer from the list it was subscribed to.</summary>
    public class Unsubscriber<T> : IDisposable
    {
        readonly List<IObserver<T>> m_Observers;
        readonly IObserver<T> m_Observer;

        public Unsubscriber(List<IObserver<T>> observers, IObserver<T> observer)
        {
            m_Observers = observers;
            m_Observer = observer;
        }

        public void Dispose()
        {
            m_Observers.Remove(m_Observer);
        }
    }
}
