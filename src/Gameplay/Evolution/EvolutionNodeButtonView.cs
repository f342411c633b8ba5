/*
 * Displays one evolution-tree node as a clickable button. Bind stores the node and a click
 * callback, picks the background for the node's state and sets the selection highlight. Refresh
 * and SetSelected can later update the same button without rebinding. PlayLevelUpAnimation
 * restarts the icon's Animator, and that of an optional Image_Blur child, from a zero-scale
 * transparent pose. A coroutine then turns each Animator off when its state ends and writes back
 * the scale and colour cached in Awake or Bind.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace LORMEVIA.Gameplay.Evolution
{
    public class EvolutionNodeButtonView : MonoBehaviour
    {
        [SerializeField] private Button     button;
        [SerializeField] private Image      iconImage;   // Прямая ссылка на Image_Icon
        [SerializeField] private Image      background;  // Фон внутри префаба
        [SerializeField] private GameObject selectedHighlight;

        private EvolutionNodeSO _node;
        private Action<EvolutionNodeSO> _onClick;

        private Image    _blurImage;
        private Animator _iconAnimator;
        private Animator _blurAnimator;
        /// <summary>
        /// Resting scale and colour, written back by StopAtEnd after a level-up animation so the
        /// final pose does not depend on the clip's last frame.
        /// </summary>
        private Vector3  _iconBaseScale;
        private Vector3  _blurBaseScale;
        private Color    _iconBaseColor;
        private Color    _blurBaseColor;

        public EvolutionNodeSO Node => _node;

        /// <summary>
        /// Animators are disabled here so that at rest they cannot overwrite the cached scale and
        /// colour; they run only during a level-up animation.
        /// </summary>
        private void Awake()
        {
            if (iconImage != null)
            {
                _iconAnimator = iconImage.GetComponent<Animator>();
                _iconBaseScale = iconImage.rectTransform.localScale;
                _iconBaseColor = iconImage.color;
                if (_iconAnimator != null)
                    _iconAnimator.enabled = false;
            }

            // Transform.Find with a plain name searches direct children only, so the blur image
            // must sit directly under this button.
            Transform blurTransform = transform.Find("Image_Blur");
            if (blurTransform != null)
            {
                _blurImage    = blurTransform.GetComponent<Image>();
                _blurAnimator = blurTransform.GetComponent<Animator>();

                if (_blurImage != null)
                {
                    _blurBaseScale = _blurImage.rectTransform.localScale;
                    _blurBaseColor = _blurImage.color;
                }
                if (_blurAnimator != null)
                    _blurAnimator.enabled = false;
            }
        }

        public void Bind(EvolutionNodeSO node, EvolutionNodeState state, bool selected, Action<EvolutionNodeSO> onClick)
        {
            _node      = node;
            _onClick   = onClick;

            iconImage.sprite = node.Icon;
            // Re-read here because Bind can run after Awake on a prefab whose icon scale was
            // changed in between; not while a level-up animation drives the scale.
            if (_iconAnimator == null || !_iconAnimator.enabled)
                _iconBaseScale = iconImage.rectTransform.localScale;

            Refresh(state);
            SetSelected(selected);

            // Removing before adding leaves a single OnClicked listener when the button is bound
            // repeatedly, so a click fires the latest callback once.
            button.onClick.RemoveListener(OnClicked);
            button.onClick.AddListener(OnClicked);
            button.interactable = true;
        }

        public void Refresh(EvolutionNodeState state)
        {
            // Before any Bind there is no node to read sprites from, so nothing changes.
            if (_node == null) return;

            Sprite sprite = state switch
            {
                EvolutionNodeState.Locked    => _node.LockedSprite,
                EvolutionNodeState.Available => _node.AvailableSprite,
                EvolutionNodeState.Purchased => _node.PurchasedSprite,
                _ => null
            };

            if (background != null)
            {
                // A state sprite is shown untinted; only a missing sprite falls back to a flat
                // colour, e.g. a Locked node without LockedSprite turns grey (0.3, 0.3, 0.3).
                if (sprite != null)
                {
                    background.sprite = sprite;
                    background.color = Color.white;
                }
                else
                {
                    background.color = state switch
                    {
                        EvolutionNodeState.Locked    => lockedColor,
                        EvolutionNodeState.Available => availableColor,
                        EvolutionNodeState.Purchased => purchasedColor,
                        _                            => lockedColor
                    };
                }
            }
        }

        public void SetSelected(bool selected)
        {
            if (selectedHighlight != null)
                selectedHighlight.SetActive(selected);
        }

        public void PlayLevelUpAnimation()
        {
            if (_iconAnimator == null)
            {
                Debug.LogWarning($"EvolutionNodeButtonView: на Image_Icon не назначен Animator.", this);
                return;
            }

            PlayOneAnimation(_iconAnimator, iconImage, _iconBaseScale, _iconBaseColor);

            if (_blurImage != null && _blurAnimator != null)
                PlayOneAnimation(_blurAnimator, _blurImage, _blurBaseScale, _blurBaseColor);
            else
                Debug.LogWarning($"EvolutionNodeButtonView: добавьте дочерний Image_Blur с Image и Animator.", this);
        }

        private void PlayOneAnimation(Animator animator, Image targetImage, Vector3 finalScale, Color finalColor)
        {
            if (animator == null || targetImage == null) return;

            // The start pose is written while the Animator is off, so the first rendered frame
            // grows from nothing instead of flashing at full size.
            animator.enabled = false;
            targetImage.rectTransform.localScale = Vector3.zero;

            Color transparentStart = finalColor;
            transparentStart.a = 0f;
            targetImage.color = transparentStart;

            animator.enabled = true;
            // Rebind resets to the default state and the zero-delta Update evaluates it; replaying
            // that state's hash at time 0 restarts it, and the second Update applies its first
            // frame at once.
            animator.Rebind();
            animator.Update(0f);

            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            if (stateInfo.fullPathHash != 0)
                animator.Play(stateInfo.fullPathHash, 0, 0f);

            animator.Update(0f);
            StartCoroutine(StopAtEnd(animator, targetImage, finalScale, finalColor));
        }

        private void OnClicked() => _onClick?.Invoke(_node);

        private void OnDestroy()
        {
            button.onClick.RemoveListener(OnClicked);
        }

        private IEnumerator StopAtEnd(Animator animator, Image targetImage, Vector3 finalScale, Color finalColor)
        {
            // Polls each frame until normalizedTime reaches 1 or the Animator is destroyed or
            // disabled elsewhere.
            while (animator != null && animator.enabled && animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
                yield return null;

            if (animator != null) animator.enabled = false;

            if (targetImage != null)
            {
                targetImage.rectTransform.localScale = finalScale;
                targetImage.color = finalColor;
            }
        }

        /// <summary>
        /// Fallback background colours for Refresh when a node lacks the sprite for its state; an
        /// unknown state also gets lockedColor.
        /// </summary>
        [Header("Резервные цвета")]
        [SerializeField] private Color lockedColor    = new Color(0.3f, 0.3f, 0.3f);
        [SerializeField] private Color availableColor = new Color(0.2f, 0.7f, 0.3f);
        [SerializeField] private Color purchasedColor = new Color(0.2f, 0.4f, 0.8f);
    }
}
