// Stand-in for UnityEngine.SceneManagement: scenes are the roots that the Player registered for each name.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new SceneLoad();
            op.Begin(sceneName);
            return op;
        }

        sealed class SceneLoad : AsyncOperation
        {
            internal void Begin(string sceneName)
            {
                GameObject runner = new GameObject("SceneLoader", typeof(Runner));
                Object.DontDestroyOnLoad(runner);
                Runner r = runner.GetComponent<Runner>();
                r.StartCoroutine(r.Load(this, sceneName));
            }
        }

        sealed class Runner : MonoBehaviour
        {
            internal System.Collections.IEnumerator Load(AsyncOperation op, string sceneName)
            {
                // Progress steps through fixed values here, while Unity reports the actual loading
                // progress up to 0.9 before activation.
                op.progress = 0.5f;
                yield return null;
                while (!op.allowSceneActivation)
                {
                    op.progress = 0.9f;
                    yield return null;
                }
                Engine.LoadScene(sceneName);
                op.progress = 1f;
                op.isDone = true;
                Destroy(gameObject);
            }
        }
    }
}
