/*
 * Holds one serialized upgrade level for a weapon stat, set only through a constructor and read
 * through CurrentUpdate, so WeaponStateStorage replaces instances rather than changing them.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    //FF ************************************************************************ NAME SPACE

    //FF ************************************************************************ CLASS

    [System.Serializable]
    public class UpdateLevelStorage
    {
        //FF ************************************************************************ VARIABLES
        //DD INSPECTOR ***********************

        //private variables in inspector
        [SerializeField]
        private int currentUpdate = 0;


        //DD CLASS ***********************

        public UpdateLevelStorage()
        {
        }

        /// <summary>
        /// The parameterless constructor leaves the level at 0.
        /// </summary>
        public UpdateLevelStorage(int currentUpdate)
        {
            this.currentUpdate = currentUpdate;
        }


        public int CurrentUpdate
        {
            get { return currentUpdate; }
        }
    }
}
