/*
 * Contract for storing strings under file names and loading them back by name.
 */
using System;

namespace welvalin.welvalin.util {
    public interface ISave {
        bool IsLoaded();
        void Init();
        void SetUserId(int id);
        void Save(String stringToPass, String filename);
        T Load<T>(String filename);
        /// <summary>
        /// Delivers the loaded bytes through a callback instead of a return value.
        /// </summary>
        void Load(String filename, Action<byte[]> onLoaded);
        void Delete(String filename);
        void Reset();
        void UpdateCacheResume();
        void Destroy();
    }
}
