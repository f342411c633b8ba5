/*
 * Plays background music endlessly from an Inspector list of clips, in shuffled order, fading in
 * and out between tracks. Awake caches the required AudioSource and takes its starting volume as
 * the fade target. Start shuffles a copy of the list and launches PlayAudioLoop, which reshuffles
 * each time the playlist runs out. The loop waits on FadeSource for each transition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORMEVIA.AudioSystem
{
    [RequireComponent(typeof(AudioSource))]
    public class SimpleAudioManager : MonoBehaviour
    {
        [Header("Настройки аудио")]
        [SerializeField] private List<AudioClip> audioClips = new List<AudioClip>();
        [SerializeField] private float fadeDuration = 1.5f;

        private AudioSource audioSource;
        private List<AudioClip> playlist = new List<AudioClip>(); // Перемешанный плейлист треков
        private int currentClipIndex;
        /// <summary>
        /// The 0.8 default is replaced in Awake by the source's own volume.
        /// </summary>
        private float targetVolume = 0.8f;
        private void Awake()
        {
            audioSource = GetComponent<AudioSource>();
            targetVolume = audioSource.volume;
        }

        private void Start()
        {
            if (audioClips.Count == 0)
            {
                Debug.LogWarning("Аудиоменеджер: Список треков пуст!");
                return;
            }
            PreparePlaylist();
            StartCoroutine(PlayAudioLoop());
        }

        private void PreparePlaylist()
        {
            // Shuffling a copy leaves the serialized audioClips order untouched.
            playlist = new List<AudioClip>(audioClips);

            // Алгоритм Фишера-Йетса для полного перемешивания текущего плейлиста
            for (int i = playlist.Count - 1; i > 0; i--)
            {
                // Range with ints excludes its maximum, so i + 1 lets an element stay in place;
                // with 3 clips, i = 2 picks from 0..2, then i = 1 picks from 0..1.
                int randomIndex = UnityEngine.Random.Range(0, i + 1);
                AudioClip temp = playlist[i];
                playlist[i] = playlist[randomIndex];
                playlist[randomIndex] = temp;
            }

            currentClipIndex = 0;
        }

        private IEnumerator PlayAudioLoop()
        {
            while (true)
            {
                // After a reshuffle, the first clip can match the last one played.
                if (currentClipIndex >= playlist.Count)
                {
                    PreparePlaylist();
                }

                AudioClip nextClip = playlist[currentClipIndex];
                currentClipIndex++;

                // 1. Устанавливаем клип и запускаем плавное появление
                audioSource.clip = nextClip;
                audioSource.Play();
                yield return StartCoroutine(FadeSource(0f, targetVolume, fadeDuration));

                // 2. Ждем до начала плавного затухания конца трека
                yield return new WaitForSeconds(nextClip.length - fadeDuration * 2f);

                // 3. Плавно затухаем до нуля перед сменой трека
                yield return StartCoroutine(FadeSource(targetVolume, 0f, fadeDuration));

                audioSource.Stop();
            }
        }

        private IEnumerator FadeSource(float startVolume, float endVolume, float duration)
        {
            float currentTime = 0f;
            while (currentTime < duration)
            {
                currentTime += Time.deltaTime;
                // currentTime / duration can pass 1 on the last frame; Lerp clamps it, and the
                // assignment after the loop sets the exact end volume.
                audioSource.volume = Mathf.Lerp(startVolume, endVolume, currentTime / duration);
                yield return null; // Ждем один кадр
            }
            audioSource.volume = endVolume;
        }
    }
}
