/*
 * Implements ISave on local disk: one object is binary-serialized to a file under
 * Application.persistentDataPath. Initialize reports success at once. LoadFile reads and
 * deserializes the file into the cached data field and then passes that field to the callback in
 * the same call. SaveFile caches the object and writes it out; DeleteData resets the cache and
 * removes the file.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System;

namespace ValriRix
{
    public class PCSave : ISave
    {
        /// <summary>
        /// The leading slash matters, because paths are built by plain string concatenation with
        /// persistentDataPath.
        /// </summary>
        public static string savegamefile = "/gamedata.dat";
        /// <summary>
        /// Shared cache: the callback of LoadFile(Action) receives whatever it holds, so with no
        /// file it gets the previous value, null at first.
        /// </summary>
        private object data;

        public override void Initialize(Action<bool> on_initialized)
        {
            on_initialized(true);
        }

        public override void LoadFile(Action<object> on_loaded)
        {
            // Calls the private string overload, which fills data, not the public override.
            LoadFile(savegamefile);
            on_loaded(data);
        }

        public override void SaveFile(object data)
        {
            this.data = data;
            SaveGame(this.data, savegamefile);
        }

        public override void DeleteData()
        {
            data = new object();
            DeleteGame(savegamefile);
        }

        //Metodos PCSave

        bool FileExists(string filename)
        {
            Debug.Log("File Exists: " + filename);
            if (File.Exists(Application.persistentDataPath + filename))
            {
                return true;
            }
            return false;
        }

        void LoadFile(string filename)
        {
            Debug.Log("LoadFile: " + Application.persistentDataPath + filename);
            if (File.Exists(Application.persistentDataPath + filename))
            {

                FileStream fs = File.Open(Application.persistentDataPath + filename, FileMode.Open);
                byte[] buffer = new byte[fs.Length];
                fs.Read(buffer, 0, (int)fs.Length);
                fs.Close();
                // Only deserialization is guarded; on failure the cache becomes null and the
                // callback gets null.
                try
                {
                    Debug.Log("LoadFile Done");
                    data = ByteArrayToObject(buffer);
                }
                catch
                {
                    Debug.LogError("File data corrupted");
                    data = null;
                }
            }
            else
            {
                // The cache is left as it was.
                Debug.LogError("File does not exists");
            }
        }

        void DeleteGame(string filename)
        {
            if (File.Exists(Application.persistentDataPath + filename))
            {
                File.Delete(Application.persistentDataPath + filename);
                Debug.Log("Data deleted successfully: " + Application.persistentDataPath + filename);
            }
        }

        byte[] ObjectToByteArray(System.Object obj)
        {
            // A null object yields a null array instead of a serialized one.
            if (obj == null)
                return null;
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            bf.Serialize(ms, obj);
            ms.Close();
            return ms.GetBuffer();
        }

        System.Object ByteArrayToObject(byte[] arrBytes)
        {
            MemoryStream memStream = new MemoryStream(arrBytes);
            BinaryFormatter binForm = new BinaryFormatter();
            // Throws on bytes that are not a valid serialized object; LoadFile catches this.
            System.Object obj = binForm.Deserialize(memStream);

            return obj;
        }

        public void SaveGame(System.Object objeto, string filename)
        {

            Debug.Log("Saving Data on : " + Application.persistentDataPath + filename);
            FileStream fs = File.Open(Application.persistentDataPath + filename, FileMode.OpenOrCreate);

            byte[] data = ObjectToByteArray(objeto);

            fs.Write(data, 0, data.Length);
            fs.Close();
        }
    }
}
