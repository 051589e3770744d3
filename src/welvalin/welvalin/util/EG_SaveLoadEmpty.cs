/*
 * Saves and loads one object as a JSON string run through CryptoString, in a small binary file
 * under Application.dataPath. Save writes a 0 byte and four Int32 values. Next come either record
 * byte 6 with an Int32 and the length-prefixed string, or record byte 10 alone when Encrypt
 * returned null. It finishes with byte 11. Load checks the first byte, skips the 16 integer bytes
 * and reads that record back. IsLoaded stays false because nothing in the class sets its flag.
 */
using UnityEngine;
using System.IO;
using System;

namespace welvalin.welvalin.util
{
    public class EG_SaveLoadEmpty : ISave
    {
        private bool gameLoaded = false;

        public bool IsLoaded()
        {
            return this.gameLoaded;
        }

        public void Init()
        {

        }

        public void Destroy()
        {

        }

        public void Reset()
        {

        }
        public void UpdateCacheResume()
        {

        }

        public void SetUserId(int id)
        {

        }

        public void Load(string filename, Action<byte[]> onLoadedcallback)
        {

        }

        public void Save(string stringToPass, string filename)
        {
            string encriptedString = CryptoString.Encrypt(stringToPass);
            // OpenOrCreate opens an existing file at position 0, so the writes below go over its
            // start.
            FileStream file = File.Open(Application.dataPath + "/" + filename, FileMode.OpenOrCreate);
            BinaryWriter writer = new BinaryWriter(file);
            writer.Write((byte)0);
            writer.Write(1);
            writer.Write(-1);
            writer.Write(1);
            writer.Write(0);
            if (encriptedString != null)
            {
                writer.Write((byte)6);
                writer.Write(1);
                writer.Write(encriptedString);
            }
            else
            {
                writer.Write((byte)10);
            }
            writer.Write((byte)11);
            writer.Flush();
            file.Close();
        }

        /// <summary>
        /// Returns default(T), which is null for reference types, when the file does not exist.
        /// </summary>
        public T Load<T>(string filename)
        {
            if (File.Exists(Application.dataPath + "/" + filename))
            {
                FileStream file = File.Open(Application.dataPath + "/" + filename, FileMode.Open);
                string encriptedString = "";
                try
                {
                    BinaryReader reader = new BinaryReader(file);
                    // A first byte other than 0, or a record byte other than 6 or 10, throws into
                    // the catch below.
                    if (reader.ReadByte() != 0)
                        throw new InvalidDataException();
                    // Skips the four Int32 values that Save wrote, 4 × 4 = 16 bytes.
                    reader.ReadBytes(16);
                    byte record = reader.ReadByte();
                    if (record == 6)
                    {
                        reader.ReadInt32();
                        encriptedString = reader.ReadString();
                    }
                    else if (record == 10)
                    {
                        encriptedString = null;
                    }
                    else
                    {
                        throw new InvalidDataException();
                    }
                    file.Close();
                }
                catch
                {
                    Debug.LogErrorFormat("File cannot be loaded {0}", filename);
                    file.Close();
                }

                return JsonUtility.FromJson<T>(CryptoString.Decrypt(encriptedString));
            }

            return default(T);
        }

        public void Delete(string filename)
        {
            // File.Delete does not throw when the file itself is absent.
            File.Delete(Application.dataPath + "/" + filename);
        }
    }
}
