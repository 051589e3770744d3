// Stand-in for Unity's RectTransform: a Transform with 2D layout values (anchored position, size), no layout is computed.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
    }
}
