/*
 * On Start, initializes GameBootstrap with the serialized audio mixer, then loads the first scene
 * through G.SceneLoader.
 */
using LORMEVIA.Core;
using LORMEVIA.Core.Bootstrap;
using UnityEngine;
using UnityEngine.Audio;

namespace LORMEVIA.Entry
{
    public class EntryGamePoint : MonoBehaviour
    {
        [SerializeField] AudioMixer audioMixer;
        [SerializeField] private string _firstSceneToLoad = "EntryMainMenuScene";

        private void Start()
        {
            var bootstrap = new GameBootstrap();
            bootstrap.Initialize(audioMixer);

            Debug.Log("[EntryGamePoint] GameBootstrap инициализирован, сервисы зарегистрированы.");

            // G.SceneLoader throws unless a container holding a SceneLoader was set before this
            // line.
            G.SceneLoader.Load(_firstSceneToLoad);
        }
    }
}
