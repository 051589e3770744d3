// Stand-in for Unity's Light: light settings kept, nothing is lit.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }
}
