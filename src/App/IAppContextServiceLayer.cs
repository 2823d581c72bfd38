/*
 * Describes the service layer the app runs under: its selected profile, flags for rate-app, parent
 * gate and parent zone options, and its ServiceLayer kind.
 */
using System;
using Kahoot.Profiles;
using UniRx;
using UnityEngine;

namespace TalreLin.Geometry.App
{
    public interface IAppContextServiceLayer {
        IProfile SelectedProfile { get; }

        bool IsRequestRateAppEnabled { get; }
        bool HasExternalServiceOptionButton { get; }
        bool UsesExternalParentGate { get; }
        bool ShowParentZoneButton { get; }

        ServiceLayer Type { get; }
        void GoToParentArea();

        IObservable<Unit> RequestRateApp();
    }
    public enum ServiceLayer {
        TalreLin,
        Kahoot,
        Default
    }
}
