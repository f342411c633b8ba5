// Stand-in entry for the host (no Unity counterpart): runs frames, feeds the mouse, and delivers a player's clicks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<Transform> Roots = new List<Transform>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly HashSet<Graphic> DirtyGraphics = new HashSet<Graphic>();
        private static readonly List<Object> PendingDestroys = new List<Object>();
        private static readonly HashSet<(Collider2D, Collider2D)> Contacts = new HashSet<(Collider2D, Collider2D)>();
        private static bool _pressLeft;
        private static float _scroll;

        internal static string PendingScene;

        public static int FrameCount { get; private set; }

        /// <summary>Exceptions thrown by the game's messages and coroutines; Unity logs them and goes on.</summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        /// <summary>Where PlayerPrefs are kept (a test points it at a file of its own).</summary>
        public static string PlayerPrefsPath
        {
            get => PlayerPrefs.FilePath;
            set
            {
                PlayerPrefs.FilePath = value;
                PlayerPrefs.Reload();
            }
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogError(e);
        }

        internal static void QueueDestroy(Object obj) => PendingDestroys.Add(obj);

        /// <summary>Every game object, in hierarchy order.</summary>
        public static IEnumerable<GameObject> AllGameObjects()
        {
            var stack = new Stack<Transform>(Roots.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                yield return t.gameObject;
                for (int i = t._children.Count - 1; i >= 0; i--)
                    stack.Push(t._children[i]);
            }
        }

        public static void SetMouse(Vector2 position) => Input.mousePosition = position;

        /// <summary>The left button is down for the next frame, and the UI under the mouse gets the click.</summary>
        public static void PressLeft() => _pressLeft = true;

        public static void Scroll(float delta) => _scroll = delta;

        /// <summary>Runs one frame of the given seconds.</summary>
        public static void Frame(float seconds)
        {
            FrameCount++;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Input.LeftDown = _pressLeft;
            Input.mouseScrollDelta = new Vector2(0f, _scroll);
            _pressLeft = false;
            _scroll = 0f;

            // The click reaches onClick on the press itself, before Start and Update run, unlike
            // Unity's EventSystem, which sends a click only when the button is released over the
            // same object.
            if (Input.LeftDown)
                ClickAt(Input.mousePosition);

            List<Behaviour> running = AllGameObjects().SelectMany(go => go._components).OfType<Behaviour>().Where(b => b._running).ToList();
            foreach (Behaviour behaviour in running.Where(b => !b._started))
            {
                if (!behaviour._running)
                    continue;
                behaviour._started = true;
                Lifecycle.Send(behaviour, "Start");
            }
            foreach (Behaviour behaviour in running.Where(b => b._running && b._started && !(b is Animator)))
                Lifecycle.Send(behaviour, "Update");

            foreach (Coroutine coroutine in Coroutines.ToArray())
                coroutine.Tick();
            Coroutines.RemoveAll(c => c.Done);

            foreach (Animator animator in running.OfType<Animator>().Where(a => a._running))
                animator.Update(Time.deltaTime);

            TouchColliders();

            foreach (Graphic graphic in DirtyGraphics.ToArray())
            {
                if (graphic)
                    graphic.Rebuild();
            }
            DirtyGraphics.Clear();

            while (PendingDestroys.Count > 0)
            {
                Object obj = PendingDestroys[0];
                PendingDestroys.RemoveAt(0);
                Lifecycle.DestroyNow(obj);
            }

            Input.LeftDown = false;
            Input.mouseScrollDelta = Vector2.zero;

            if (PendingScene != null)
            {
                string scene = PendingScene;
                PendingScene = null;
                DestroyAll();
                SceneManager.RaiseLoaded(scene);
            }
        }

        /// <summary>
        /// Contacts come from overlapping rects of RectTransforms after Update and need no
        /// Rigidbody2D, unlike Unity, which runs 2D physics before Update, needs a Rigidbody2D in
        /// the pair and also sends OnTriggerStay2D and OnTriggerExit2D.
        /// </summary>
        private static void TouchColliders()
        {
            List<Collider2D> colliders = AllGameObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go._components.OfType<Collider2D>())
                .Where(c => c.enabled && c.transform is RectTransform)
                .ToList();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    if (!(a.isTrigger || b.isTrigger) ||
                        !((RectTransform)a.transform).WorldRect.Overlaps(((RectTransform)b.transform).WorldRect))
                    {
                        continue;
                    }

                    touching.Add((a, b));
                    if (Contacts.Contains((a, b)))
                        continue;
                    foreach (MonoBehaviour behaviour in a.gameObject._components.OfType<MonoBehaviour>().ToList())
                        Lifecycle.Send(behaviour, "OnTriggerEnter2D", b);
                    foreach (MonoBehaviour behaviour in b.gameObject._components.OfType<MonoBehaviour>().ToList())
                        Lifecycle.Send(behaviour, "OnTriggerEnter2D", a);
                }
            }
            Contacts.Clear();
            Contacts.UnionWith(touching);
        }

        /// <summary>
        /// A player's click on a button: it reaches onClick only if the button is active in hierarchy,
        /// interactable, and no CanvasGroup above it is non-interactable or blocks no raycasts.
        /// </summary>
        public static bool Click(Button button)
        {
            if (!button || !button.gameObject.activeInHierarchy || !button.enabled || !button.interactable || !Reachable(button.transform, true))
                return false;
            button.onClick.Invoke();
            return true;
        }

        /// <summary>
        /// Every ancestor group counts here, unlike Unity, where a CanvasGroup with
        /// ignoreParentGroups set stops the groups above it from applying.
        /// </summary>
        private static bool Reachable(Transform t, bool needInteractable)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && (!group.blocksRaycasts || needInteractable && !group.interactable))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The topmost (latest in hierarchy order) active Graphic with raycastTarget under the point gets the
        /// click, and from it the nearest Button at or above it. Returns that button, or null.
        /// </summary>
        public static Button ClickAt(Vector2 screenPoint)
        {
            // The last match in hierarchy order wins, unlike Unity's GraphicRaycaster, which
            // orders hits by canvas sort order and depth, so across canvases the two can differ.
            Graphic hit = AllGameObjects()
                .Where(go => go.activeInHierarchy)
                .SelectMany(go => go._components.OfType<Graphic>())
                .LastOrDefault(g => g.enabled && g.raycastTarget && Reachable(g.transform, false) &&
                                    g.rectTransform.WorldRect.Contains(screenPoint));
            Button button = hit == null ? null : hit.GetComponentInParent<Button>();
            return button != null && Click(button) ? button : null;
        }

        private static void DestroyAll()
        {
            foreach (Transform root in Roots.ToArray())
                Lifecycle.DestroyNow(root.gameObject);
            Coroutines.Clear();
            Contacts.Clear();
            DirtyGraphics.Clear();
        }

        /// <summary>A fresh start of the player: no objects, default time, screen and input, prefs read again.</summary>
        public static void Reset()
        {
            DestroyAll();
            PendingDestroys.Clear();
            PendingScene = null;
            Errors.Clear();
            Time.timeScale = 1f;
            Time.deltaTime = 0f;
            Time.unscaledDeltaTime = 0f;
            Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
            Input.mousePosition = Vector3.zero;
            _pressLeft = false;
            _scroll = 0f;
            PlayerPrefs.Reload();
            LocalizationSettings.Reset();
        }
    }
}
