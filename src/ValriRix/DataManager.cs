/*
 * Loads a save-data prefab from Resources (a custom path first, then a default), clones it as a
 * persistent object and drives the PCSave controller through a callback chain: Initialize, then
 * OnInitialized, then the Load coroutine, then OnFileLoaded, which hands the stored object to the
 * clone's IData. IsInitialized turns true once a load attempt has finished, even with no data,
 * while IsLoaded needs data. Save writes only when IData reports changes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ValriRix
{
    public class DataManager : Singleton<DataManager> {

        /// <summary>
        /// Static, so only the first instance to wake loads resources; it is set even when loading
        /// fails, so there is no retry.
        /// </summary>
        private static bool saveDataLoaded = false;

        private bool m_isInitialized = false;
        private bool m_isLoaded = false;

        public GameObject m_data;

        private PCSave m_save_controller;

        public bool IsInitialized()
        {
            return m_isInitialized;
        }

        public bool IsLoaded()
        {
            return m_isLoaded;
        }

        void Awake()
        {
            if (!saveDataLoaded)
            {
                Debug.Log("Loading SaveData Custom from Resources/ZALRITRO/SaveDataCustom");
                m_data = Resources.Load("ZALRITRO/SaveDataCustom") as GameObject;

                if (m_data == null)
                {
                    Debug.LogError("No SaveData Custom Found");
                    Debug.LogError("Loading Default SaveData from Resources/SaveDataDefinition inside the ZALRITRO");
                    m_data = Resources.Load("SaveDataDefinition") as GameObject;
                }

                // Save, Load and DeleteData all need m_save_controller, which is created only on
                // this branch through Initialize.
                if (m_data != null && m_data.GetComponent<IData>() != null)
                {
                    // Replaces the prefab reference with the live clone, so later
                    // GetComponent<IData> calls reach the persistent instance.
                    m_data = Instantiate(m_data);
                    DontDestroyOnLoad(m_data);
                    Initialize();
                }
                else
                {
                    Debug.LogError("SaveDataDefinition not initialized");
                }

                saveDataLoaded = true;
            }
        }

        private DataManager ()
        {
            
        }

        public void init()
        {
            Debug.Log("Initializating DataManager");
        }

        void Initialize()
        {
            m_save_controller = new PCSave();
            // PCSave calls back at once with true, so OnInitialized, and with it the load, starts
            // inside this call.
            m_save_controller.Initialize(OnInitialized);
        }

        void OnInitialized(bool success)
        {
            Debug.Log("Initialized : " + success);
            StartCoroutine(Load());
        }

        //Guardado del juego
        public void Save()
        {
            Debug.Log("Trying to save");
            if (m_data.GetComponent<IData>().IsDirty())
            {
                Debug.Log("Data dirty, saving to disk");
                m_data.GetComponent<IData>().Save(m_save_controller);
            }
        }

        //Carga del juego
        public IEnumerator Load()
        {
            Debug.Log("Loading Data");
            // PCSave reads the file and calls OnFileLoaded before returning, so the load completes
            // in the coroutine's first step.
            m_save_controller.LoadFile(OnFileLoaded);
            yield return null;
        }

        //Delete Save Game
        public void DeleteData()
        {
            m_save_controller.DeleteData();
        }

        /// <summary>
        /// data is null when PCSave found no file or could not deserialize it, leaving IsLoaded
        /// false.
        /// </summary>
        void OnFileLoaded(object data)
        {
            if (data != null)
            {
                Debug.Log("Data loaded successfully");
                m_data.GetComponent<IData>().Load(data);
                m_isLoaded = true;
            }

            m_isInitialized = true;
        }

    }
}
