/*
 * Base component whose Awake calls the virtual Init, so subclasses override Init.
 */
using UnityEngine;

namespace ValriRix
{
    public class IGameManager : MonoBehaviour
    {
        void Awake ()
        {
            Init();
        }

        public virtual void Init ()
        {
            Debug.Log("Override IGameManager Init function");
        }
    }
}
