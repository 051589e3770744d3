// Stand-in for Unity's Scene handle and LoadSceneMode.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private readonly int handle;
        readonly string sceneName;
        readonly int index;

        internal Scene(int handle, string name, int buildIndex)
        {
            this.handle = handle;
            sceneName = name;
            index = buildIndex;
        }

        public string name
        {
            get { return sceneName; }
        }

        public int buildIndex
        {
            get { return handle == 0 ? -1 : index; }
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s.handle == handle;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }
}
