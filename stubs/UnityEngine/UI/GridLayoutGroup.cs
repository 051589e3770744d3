// Stand-in for Unity UI's LayoutGroup and GridLayoutGroup: layout settings kept, children are not arranged.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        private int count = 2;

        public int constraintCount
        {
            get { return count; }
            set { count = value < 1 ? 1 : value; }
        }
    }
}
