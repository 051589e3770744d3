// Stand-in for Unity's RectTransform: a Transform with 2D layout values (anchored position, size), no layout is computed.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        protected RectTransform()
        {
        }

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
