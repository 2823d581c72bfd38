// Stand-in for the studio store kit's Android store selection: no store unless a caller overrides it, so nothing is ever bought.
using System;

namespace com.talrelin.store
{
    public enum AndroidStore
    {
        None,
        GooglePlay,
        Amazon
    }

    public static class ResourceBasedAndroidStoreService
    {
        static AndroidStore s_Store = AndroidStore.None;

        public static AndroidStore GetAndroidStore() => s_Store;

        /// <summary>Selects a store by its name, in any casing; an unknown name throws.</summary>
        public static void OverrideAndroidStore(string storeName)
        {
            s_Store = (AndroidStore)Enum.Parse(typeof(AndroidStore), storeName, true);
        }
    }
}
