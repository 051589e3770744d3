// Stand-in for Rewired's InputManager component: the scene object that carries Rewired's setup (holds nothing here).
using UnityEngine;

namespace Rewired
{
    public class InputManager : MonoBehaviour
    {
    }
}
