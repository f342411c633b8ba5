/*
 * Switches the view between the gameplay screen and the evolution tree panel. In exclusive mode,
 * opening the tree moves the toggle button into the tree panel, along with the settings button and
 * resource panel if enabled, so they stay visible while the gameplay screen is disabled. Closing
 * the tree puts them back. Awake records their original parents and sibling indices before
 * anything moves. A static instance lets event selection hide both screens and later restore
 * whichever was showing. Spawn-area visuals are hidden through CanvasGroup alpha and raycast flags
 * rather than deactivation.
 */
using LORMEVIA.AudioSystem;
using UnityEngine;
using UnityEngine.UI;

namespace LORMEVIA.Gameplay.Evolution
{
    public class EvolutionTreePanelToggle : MonoBehaviour
    {
        [SerializeField] private Button _toggleButton;
        [SerializeField] private GameObject _treePanel;
        [SerializeField] private GameObject _gameplayScreen;
        [SerializeField] private bool _useExclusiveScreenNavigation = true;
        [Header("Визуальное скрытие сфер и организмов")]
        [SerializeField] private CanvasGroup _spawnAreaVisuals;
        [SerializeField] private bool _hideSpawnAreaWhileTreeOpen = true;
        [Header("Кнопка настроек на экране дерева")]
        [SerializeField] private GameObject _settingsButton;
        [SerializeField] private bool _keepSettingsButtonVisibleOnTree = true;
        [Header("Панель ресурсов на экране дерева")]
        [SerializeField] private GameObject _resourcePanel;
        [SerializeField] private bool _keepResourcePanelVisibleOnTree = true;
        /// <summary>
        /// Set by the most recent Awake and cleared in OnDestroy only if it still points to this
        /// component.
        /// </summary>
        private static EvolutionTreePanelToggle _instance;
        private bool _eventSelectionOpen;
        private bool _treeWasActiveBeforeEvent;
        private Transform _gameplayButtonParent;
        private Transform _settingsButtonOriginalParent;
        private int _settingsButtonOriginalSiblingIndex;
        private Transform _resourcePanelOriginalParent;
        private int _resourcePanelOriginalSiblingIndex;

        private void Awake()
        {
            _instance = this;

            // Without an assigned gameplay screen, the toggle button's parent is used as that
            // screen.
            if (_gameplayScreen == null && _toggleButton != null && _toggleButton.transform.parent != null)
                _gameplayScreen = _toggleButton.transform.parent.gameObject;

            if (_toggleButton != null)
                _gameplayButtonParent = _toggleButton.transform.parent;

            if (_settingsButton != null)
            {
                _settingsButtonOriginalParent = _settingsButton.transform.parent;
                _settingsButtonOriginalSiblingIndex = _settingsButton.transform.GetSiblingIndex();
            }

            if (_resourcePanel != null)
            {
                _resourcePanelOriginalParent = _resourcePanel.transform.parent;
                _resourcePanelOriginalSiblingIndex = _resourcePanel.transform.GetSiblingIndex();
            }

            if (_toggleButton != null)
                _toggleButton.onClick.AddListener(OnToggleClicked);

            if (_treePanel != null)
                _treePanel.SetActive(false);

            if (_useExclusiveScreenNavigation && _gameplayScreen != null)
                _gameplayScreen.SetActive(true);

            SetSpawnLayerVisible(true);
        }

        private void OnDestroy()
        {
            if (_toggleButton != null)
                _toggleButton.onClick.RemoveListener(OnToggleClicked);
            if (_instance == this)
                _instance = null;
        }

        private void OnToggleClicked()
        {
            // Clicks are ignored while event selection has both screens hidden.
            if (_eventSelectionOpen || _treePanel == null)
                return;

            bool wasClosed = !_treePanel.activeSelf;
            // Non-exclusive mode only flips the panel: nothing is reparented and the spawn layer
            // is not hidden.
            if (!_useExclusiveScreenNavigation)
            {
                _treePanel.SetActive(wasClosed);
                if (wasClosed)
                    GameAudioService.Instance?.PlayOpenTree();

                return;
            }

            if (_gameplayScreen == null || _gameplayButtonParent == null)
            {
                Debug.LogWarning(
                    $"{nameof(EvolutionTreePanelToggle)}: кнопка дерева должна находиться внутри Screen_Game, " +
                    "а Gameplay Screen должен быть назначен в Inspector.",
                    this);
                return;
            }

            if (wasClosed)
            {
                // worldPositionStays true keeps the button where it was on screen, and moving it
                // to the last sibling draws it above the tree contents.
                _toggleButton.transform.SetParent(_treePanel.transform, true);
                _toggleButton.transform.SetAsLastSibling();

                if (_keepSettingsButtonVisibleOnTree && _settingsButton != null)
                {
                    _settingsButton.transform.SetParent(_treePanel.transform, true);
                    _settingsButton.transform.SetAsLastSibling();
                }
                
                if (_keepResourcePanelVisibleOnTree && _resourcePanel != null)
                {
                    _resourcePanel.transform.SetParent(_treePanel.transform, true);
                    _resourcePanel.transform.SetAsLastSibling();
                }

                // The gameplay screen is disabled only after the shared controls have left it,
                // otherwise they would be hidden with it.
                _gameplayScreen.SetActive(false);
                _treePanel.SetActive(true);
                SetSpawnLayerVisible(false);
                GameAudioService.Instance?.PlayOpenTree();
            }
            else
            {
                // The button returns to the parent captured in Awake. Its sibling index is not
                // restored here, unlike the settings button and resource panel.
                _toggleButton.transform.SetParent(_gameplayButtonParent, true);
                RestoreSettingsButtonParent();
                RestoreResourcePanelParent();
                _treePanel.SetActive(false);
                _gameplayScreen.SetActive(true);
                SetSpawnLayerVisible(true);
            }
        }


        /// <summary>
        /// Does nothing when no instance exists or exclusive navigation is off.
        /// </summary>
        public static void SetEventSelectionOpen(bool isOpen)
        {
            if (_instance != null && _instance._useExclusiveScreenNavigation)
                _instance.SetEventScreenState(isOpen);
        }

        private void SetEventScreenState(bool isOpen)
        {
            if (isOpen)
            {
                // A repeated open is ignored so the saved tree state is not overwritten by the
                // already-hidden state.
                if (_eventSelectionOpen)
                    return;

                _treeWasActiveBeforeEvent = _treePanel != null && _treePanel.activeSelf;
                _eventSelectionOpen = true;

                if (_gameplayScreen != null)
                    _gameplayScreen.SetActive(false);
                if (_treePanel != null)
                    _treePanel.SetActive(false);
                SetSpawnLayerVisible(false);
            }
            else
            {
                if (!_eventSelectionOpen)
                    return;

                _eventSelectionOpen = false;
                if (_gameplayScreen != null)
                    _gameplayScreen.SetActive(!_treeWasActiveBeforeEvent);
                if (_treePanel != null)
                    _treePanel.SetActive(_treeWasActiveBeforeEvent);
                SetSpawnLayerVisible(!_treeWasActiveBeforeEvent);
            }
        }


        private void SetSpawnLayerVisible(bool isVisible)
        {
            if (_spawnAreaVisuals == null)
                return;

            // With hiding disabled, the layer stays shown whatever isVisible is; otherwise false
            // gives alpha 0 and blocks no input.
            bool showSpawnLayer = !_hideSpawnAreaWhileTreeOpen || isVisible;
            _spawnAreaVisuals.alpha = showSpawnLayer ? 1f : 0f;
            _spawnAreaVisuals.interactable = showSpawnLayer;
            _spawnAreaVisuals.blocksRaycasts = showSpawnLayer;
        }

        private void RestoreSettingsButtonParent()
        {
            if (_settingsButton == null || _settingsButtonOriginalParent == null)
                return;

            var button = _settingsButton.transform;
            button.SetParent(_settingsButtonOriginalParent, true);

            // The index is clamped because the parent's children may have changed; an original
            // index 5 under a parent that now has 3 children becomes 2.
            int siblingIndex = Mathf.Clamp(
                _settingsButtonOriginalSiblingIndex,
                0,
                _settingsButtonOriginalParent.childCount - 1);
            button.SetSiblingIndex(siblingIndex);
        }
        
        private void RestoreResourcePanelParent()
        {
            if (_resourcePanel == null || _resourcePanelOriginalParent == null)
                return;

            var panel = _resourcePanel.transform;
            panel.SetParent(_resourcePanelOriginalParent, true);

            int siblingIndex = Mathf.Clamp(
                _resourcePanelOriginalSiblingIndex,
                0,
                _resourcePanelOriginalParent.childCount - 1);
            panel.SetSiblingIndex(siblingIndex);
        }
    }
}
