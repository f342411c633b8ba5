/*
 * Loads a scene by name through Unity's SceneManager, replacing the scenes currently loaded.
 */
using UnityEngine.SceneManagement;

namespace LORMEVIA.Core.SceneManagement
{
    public sealed class SceneLoader
    {
        public void Load(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
        }
    }
}
