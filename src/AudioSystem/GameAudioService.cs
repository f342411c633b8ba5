/*
 * Plays one-shot sound effects for game moments through a single AudioSource, and exposes itself
 * to the scene through the static Instance. Awake keeps the first instance and destroys the
 * GameObject of any later duplicate. If no source is assigned in the Inspector, Awake searches
 * every AudioSource, inactive ones included, for one routed to a mixer group named "SFX" or
 * "Sounds". Every public Play method leads to Play, which does nothing when the clip or the source
 * is missing. OnDestroy clears Instance only when it points to this object, so a destroyed
 * duplicate leaves the live instance in place.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace LORMEVIA.AudioSystem
{
    public sealed class GameAudioService : MonoBehaviour
    {
        public static GameAudioService Instance { get; private set; }

        [SerializeField] private AudioSource sfxSource;
        [SerializeField] private AudioClip newEvent;
        [SerializeField] private AudioClip chooseStrategy;
        [SerializeField] private AudioClip finalNode;
        [SerializeField] private AudioClip animateNode;
        [SerializeField] private AudioClip notEnough;
        [SerializeField] private AudioClip openTree;
        [SerializeField] private AudioClip energyClick;
        [SerializeField] private AudioClip energyOrganism;
        [SerializeField] private AudioClip uiSelect;
        [SerializeField] private AudioClip uiHover;
        [SerializeField] private AudioClip soundsTick;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                // Returning here keeps the duplicate from overwriting Instance and searching for a
                // source, because Destroy only takes effect at the end of the frame.
                return;
            }

            Instance = this;

            if (sfxSource == null)
            {
                sfxSource = FindSfxSource();
            }
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void PlayNewEvent()
        {
            Play(newEvent);
        }

        public void PlayChooseStrategy()
        {
            Play(chooseStrategy);
        }

        public void PlayNodePurchased(bool isFinal)
        {
            // A final node gets the finalNode clip, and any other node gets animateNode.
            Play(isFinal ? finalNode : animateNode);
        }

        public void PlayNotEnough()
        {
            Play(notEnough);
        }

        public void PlayOpenTree()
        {
            Play(openTree);
        }

        public void PlayEnergyClick()
        {
            Play(energyClick);
        }

        public void PlayEnergyOrganism()
        {
            Play(energyOrganism);
        }

        public void PlayUiSelect()
        {
            Play(uiSelect);
        }

        public void PlayUiHover()
        {
            Play(uiHover);
        }

        public void PlayTickBeforeEvent()
        {
            // All three tick methods play the same soundsTick clip, and this early return has the
            // same effect as the null check in Play.
            if (soundsTick == null)
            {
                return;
            }

            Play(soundsTick);
        }

        public void PlayTickBeforeSelectionEnds()
        {
            if (soundsTick == null)
            {
                return;
            }

            Play(soundsTick);
        }

        public void PlayTickBeforeEventEnds()
        {
            if (soundsTick == null)
            {
                return;
            }

            Play(soundsTick);
        }

        private void Play(AudioClip clip)
        {
            if (clip == null || sfxSource == null)
            {
                return;
            }

            // PlayOneShot lets overlapping effects layer on one source without replacing the clip
            // it is playing.
            sfxSource.PlayOneShot(clip);
        }

        private static AudioSource FindSfxSource()
        {
            // With FindObjectsSortMode.None the order is unspecified, so if several sources
            // qualify, which one is returned is not fixed.
            AudioSource[] sources = FindObjectsByType<AudioSource>(FindObjectsInactive.Include, FindObjectsSortMode.None);

            foreach (AudioSource source in sources)
            {
                AudioMixerGroup group = source.outputAudioMixerGroup;

                if (group != null)
                {
                    if (group.name == "SFX" || group.name == "Sounds")
                    {
                        return source;
                    }
                }
            }

            // With no match, sfxSource stays null and every Play call does nothing.
            return null;
        }
    }
}
