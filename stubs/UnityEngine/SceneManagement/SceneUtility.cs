// Stand-in for Unity's SceneUtility: the path of a scene in the build list, by build index, whether loaded or not.
namespace UnityEngine.SceneManagement
{
    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            return SceneManager.PathOf(buildIndex);
        }
    }
}
