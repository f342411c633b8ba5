/*
 * Runs the in-game pause menu as a small state machine. Show activates at most one of four screens
 * (pause, settings and two confirmations) and hides the rest. Each button handler only names the
 * screen to show, and Show(null) means back to play. When freezeGameWhilePaused is set, Show also
 * sets Time.timeScale to 0 while any screen is visible and to 1 otherwise. Both confirmed actions,
 * and OnDestroy when freezing is on, restore timeScale to 1 before leaving.
 */
using static LORMEVIA.Core.G;
using UnityEngine;
using UnityEngine.UI;

namespace LORMEVIA.UI
{
    public class PauseMenuController : MonoBehaviour
    {
        [Header("Пауза")]
        [SerializeField] private Button openPauseButton;
        [SerializeField] private GameObject pauseScreen;
        [SerializeField] private Button returnToGameButton;
        [SerializeField] private Button settingsButton;
        [SerializeField] private Button mainMenuButton;
        [SerializeField] private Button exitButton;

        [Header("Настройки")]
        [SerializeField] private GameObject settingsScreen;
        [SerializeField] private Button settingsBackButton;

        [Header("Подтверждение: выйти в главное меню")]
        [SerializeField] private GameObject mainMenuConfirmScreen;
        [SerializeField] private Button mainMenuConfirmYesButton;
        [SerializeField] private Button mainMenuConfirmNoButton;

        [Header("Подтверждение: выйти из игры")]
        [SerializeField] private GameObject exitConfirmScreen;
        [SerializeField] private Button exitConfirmYesButton;
        [SerializeField] private Button exitConfirmNoButton;

        [Header("Поведение")]
        [Tooltip("Пока открыт любой из экранов паузы, время в игре стоит (Time.timeScale = 0).")]
        [SerializeField] private bool freezeGameWhilePaused = true;

        [Tooltip("Сцена, которая загружается по «Да». EntryGameScene заново запускает игру с нуля, прогресс сбрасывается.")]
        [SerializeField] private string mainMenuSceneName = "EntryGameScene";

        private void Awake()
        {
            // Bind and Unbind skip unassigned buttons, so any button may be left empty. The four
            // screen objects are used unconditionally by Show and must be assigned.
            Bind(openPauseButton, OnOpenPauseClicked);
            Bind(returnToGameButton, OnReturnToGameClicked);
            Bind(settingsButton, OnSettingsClicked);
            Bind(settingsBackButton, OnSettingsBackClicked);
            Bind(mainMenuButton, OnMainMenuClicked);
            Bind(mainMenuConfirmNoButton, OnConfirmNoClicked);
            Bind(mainMenuConfirmYesButton, OnMainMenuConfirmed);
            Bind(exitButton, OnExitClicked);
            Bind(exitConfirmNoButton, OnConfirmNoClicked);
            Bind(exitConfirmYesButton, OnExitConfirmed);

            // На случай, если иерархия настроена неаккуратно — стартуем из чистого состояния.
            Show(null);
        }

        private void OnDestroy()
        {
            // Each method group becomes a delegate equal to the one added in Awake, so
            // RemoveListener finds it. The shared No handler is removed from both buttons.
            Unbind(openPauseButton, OnOpenPauseClicked);
            Unbind(returnToGameButton, OnReturnToGameClicked);
            Unbind(settingsButton, OnSettingsClicked);
            Unbind(settingsBackButton, OnSettingsBackClicked);
            Unbind(mainMenuButton, OnMainMenuClicked);
            Unbind(mainMenuConfirmNoButton, OnConfirmNoClicked);
            Unbind(mainMenuConfirmYesButton, OnMainMenuConfirmed);
            Unbind(exitButton, OnExitClicked);
            Unbind(exitConfirmNoButton, OnConfirmNoClicked);
            Unbind(exitConfirmYesButton, OnExitConfirmed);

            // Чтобы не оставить игру замороженной, если меню уничтожили в паузе
            // (например, при смене сцены).
            if (freezeGameWhilePaused)
                Time.timeScale = 1f;
        }

        private void OnOpenPauseClicked() => Show(pauseScreen);
        private void OnReturnToGameClicked() => Show(null);
        private void OnSettingsClicked() => Show(settingsScreen);
        /// <summary>
        /// Opening from play and going Back from settings both show the pause screen. With freezing
        /// enabled, that keeps or sets timeScale to 0.
        /// </summary>
        private void OnSettingsBackClicked() => Show(pauseScreen);
        private void OnMainMenuClicked() => Show(mainMenuConfirmScreen);
        private void OnExitClicked() => Show(exitConfirmScreen);

        // «Нет» — один и тот же обработчик для обоих подтверждений:
        // в обоих случаях нужно вернуться на экран паузы.
        private void OnConfirmNoClicked() => Show(pauseScreen);

        private void OnMainMenuConfirmed()
        {
            Time.timeScale = 1f; // пойдём в другую сцену — игру размораживаем до выгрузки
            SceneLoader.Load(mainMenuSceneName);
        }

        private void OnExitConfirmed()
        {
            // Reset before quitting, as in the main-menu path. In the editor Quit does nothing, so
            // without this line play mode would stay frozen.
            Time.timeScale = 1f;
            Application.Quit();
        }

        // Единственный источник истины: какой экран сейчас виден.
        private void Show(GameObject screenToShow)
        {
            // Each screen is compared against the argument, so null, or an object that is none of
            // the four, hides all of them.
            pauseScreen.SetActive(screenToShow == pauseScreen);
            settingsScreen.SetActive(screenToShow == settingsScreen);
            mainMenuConfirmScreen.SetActive(screenToShow == mainMenuConfirmScreen);
            exitConfirmScreen.SetActive(screenToShow == exitConfirmScreen);

            // This class writes only 0 and 1, so any other timeScale set elsewhere is replaced
            // whenever a screen changes.
            if (freezeGameWhilePaused)
                Time.timeScale = screenToShow != null ? 0f : 1f;
        }

        /// <summary>
        /// Adds the listener only when the button is assigned, which lets optional buttons stay
        /// empty in the inspector.
        /// </summary>
        private static void Bind(Button button, UnityEngine.Events.UnityAction action)
        {
            if (button != null) button.onClick.AddListener(action);
        }

        private static void Unbind(Button button, UnityEngine.Events.UnityAction action)
        {
            if (button != null) button.onClick.RemoveListener(action);
        }
    }
}
