/*
 * Shows and hides one screen object with an open button and a close button, and starts the screen
 * hidden in Awake. Awake needs all three fields assigned. OnDestroy checks the buttons for null
 * before detaching.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORMEVIA.UI
{
    public class ScreenOpenCloseController : MonoBehaviour
    {
        [SerializeField] private Button openButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private GameObject screen; // экран, который открываем/закрываем

        private void Awake()
        {
            openButton.onClick.AddListener(OpenScreen);
            closeButton.onClick.AddListener(CloseScreen);
            screen.SetActive(false); // стартуем с закрытого экрана
        }

        private void OnDestroy()
        {
            if (openButton != null)
                openButton.onClick.RemoveListener(OpenScreen);

            if (closeButton != null)
                closeButton.onClick.RemoveListener(CloseScreen);
        }

        private void OpenScreen()
        {
            // Repeated clicks are harmless, because activating an already active object changes
            // nothing.
            screen.SetActive(true);
        }

        private void CloseScreen()
        {
            screen.SetActive(false);
        }
    }
}
