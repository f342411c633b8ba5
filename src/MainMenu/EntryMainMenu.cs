/*
 * Connects the main-menu buttons to their handlers in Awake and detaches the same handlers in
 * OnDestroy. Start loads the gameplay scene by name. Settings and Back swap which of the two
 * screen objects is active. Exit logs a message and quits.
 */
using static LORMEVIA.Core.G;
using UnityEngine;
using UnityEngine.UI;

namespace LORMEVIA.MainMenu
{
    // Главное меню: старт игры, экран настроек и выход.
    // Обработчики кнопок подписываются в коде.
    public class EntryMainMenu : MonoBehaviour
    {
        [SerializeField] private Button _startButton;
        [SerializeField] private Button _settingsButton;
        [SerializeField] private Button _exitButton;

        [Header("Экран настроек")]
        [SerializeField] private GameObject _mainMenuScreen;
        [SerializeField] private GameObject _settingsScreen;
        [SerializeField] private Button _settingsBackButton;

        private void Awake()
        {
            // All four buttons and both screen objects must be assigned. These calls and the ones
            // in OnDestroy use the fields without null checks.
            _startButton.onClick.AddListener(OnStartClicked);
            _settingsButton.onClick.AddListener(OnSettingsClicked);
            _exitButton.onClick.AddListener(OnExitClicked);
            _settingsBackButton.onClick.AddListener(OnSettingsBackClicked);

            // Only the settings screen is forced off here. The main screen keeps whatever active
            // state the scene gave it.
            _settingsScreen.SetActive(false);
        }

        private void OnDestroy()
        {
            // The same method groups produce delegates equal to those added in Awake, so
            // RemoveListener finds and removes them.
            _startButton.onClick.RemoveListener(OnStartClicked);
            _settingsButton.onClick.RemoveListener(OnSettingsClicked);
            _exitButton.onClick.RemoveListener(OnExitClicked);
            _settingsBackButton.onClick.RemoveListener(OnSettingsBackClicked);
        }

        /// <summary>Кнопка «Старт»: запускает основную сцену.</summary>
        private void OnStartClicked()
        {
            // The string must match the gameplay scene's name exactly. Renaming the scene breaks
            // the Start button.
            SceneLoader.Load("EntryGameplayScene");
        }

        private void OnSettingsClicked()
        {
            // The two screens are toggled as a pair, so exactly one of them is visible after
            // either handler runs.
            _mainMenuScreen.SetActive(false);
            _settingsScreen.SetActive(true);
        }

        private void OnSettingsBackClicked()
        {
            _settingsScreen.SetActive(false);
            _mainMenuScreen.SetActive(true);
        }

        private void OnExitClicked()
        {
            Debug.Log("[EntryMainMenu] Выход из игры.");
            // Application.Quit does nothing inside the Unity editor, so there the log line is the
            // only visible result.
            Application.Quit();
        }
    }
}
