/*
 * Plays one-shot clips through a single AudioSource for two event moments: a strategy being
 * selected and the last second of the selection.
 */
using UnityEngine;
using LORMEVIA.AudioSystem;

namespace LORMEVIA.Gameplay.Events
{
    public class GameEventAudio : MonoBehaviour
    {
        [Header("Audio Clips")] [SerializeField]
        private AudioClip strategySelectedClip;

        [SerializeField] private AudioClip selectionLastSecondClip;

        [Header("Audio Source")] [SerializeField]
        private AudioSource audioSource;

        public void PlayStrategySelected()
        {
            Play(strategySelectedClip);
        }

        public void PlaySelectionLastSecond()
        {
            Play(selectionLastSecondClip);
        }

        private void Play(AudioClip clip)
        {
            // An unassigned clip or source makes the call silent instead of throwing.
            if (clip == null || audioSource == null)
                return;
            audioSource.PlayOneShot(clip);
        }
    }
}
