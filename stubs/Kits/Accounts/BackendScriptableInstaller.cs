// Stand-in for the studio account kit's backend installer settings; no backend is reached, so only the settings exist.
using System;
using UnityEngine;

namespace TalreLin.AccountServices.Installers
{
    public class BackendScriptableInstaller : ScriptableObject
    {
        [Serializable]
        public class Settings
        {
            public bool isDev;
        }
    }
}
