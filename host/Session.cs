using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The engine's part for a player: starts the game, runs frames, takes typed commands and prints the screen.</summary>
    public sealed class Session : IDisposable
    {
        public const float FrameSeconds = 0.02f;

        private const string Help = "Commands: show | click NAME | click X Y | move X Y | scroll D | slide NAME VALUE | choose NAME INDEX | wait SECONDS | help | quit";

        public Session()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
            Application.quitting += OnQuit;
            Scenes.Build("EntryGameScene");
            // The entry point boots the services and loads the main menu, which starts on the next frame.
            EngineLoop.Frame(FrameSeconds);
            EngineLoop.Frame(FrameSeconds);
        }

        public bool Ended { get; private set; }

        public void Dispose()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            Application.quitting -= OnQuit;
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode) => Scenes.Build(scene.name);

        private void OnQuit() => Ended = true;

        /// <summary>Runs one command, then one frame.</summary>
        public void Execute(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;

            float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
            switch (words[0])
            {
                case "show":
                    Show();
                    break;
                case "click" when words.Length == 3 && !numbers.Any(float.IsNaN):
                case "move" when words.Length == 3 && !numbers.Any(float.IsNaN):
                    EngineLoop.SetMouse(new Vector2(numbers[0], numbers[1]));
                    if (words[0] == "click")
                        EngineLoop.PressLeft();
                    break;
                case "click" when words.Length == 2:
                    if (!Find<Button>(words[1], out Button button))
                        return;
                    if (!EngineLoop.Click(button))
                        Console.WriteLine($"{words[1]} does not respond");
                    break;
                case "scroll" when words.Length == 2 && !float.IsNaN(numbers[0]):
                    EngineLoop.Scroll(numbers[0]);
                    break;
                case "slide" when words.Length == 3 && !float.IsNaN(numbers[1]):
                    if (!Find<Slider>(words[1], out Slider slider))
                        return;
                    slider.value = numbers[1];
                    break;
                case "choose" when words.Length == 3 && !float.IsNaN(numbers[1]):
                    if (!Find<TMP_Dropdown>(words[1], out TMP_Dropdown dropdown))
                        return;
                    dropdown.value = (int)numbers[1];
                    break;
                case "wait" when words.Length == 2 && numbers[0] >= 0:
                    for (int i = 0; i < Math.Round(numbers[0] / FrameSeconds) && !Ended; i++)
                        EngineLoop.Frame(FrameSeconds);
                    return;
                case "help":
                    Console.WriteLine(Help);
                    return;
                case "quit":
                    Ended = true;
                    return;
                default:
                    Console.WriteLine($"Unknown command: {line} (type help)");
                    return;
            }

            EngineLoop.Frame(FrameSeconds);
        }

        /// <summary>The first active object of that name with the component, as a player finds it on screen.</summary>
        private static bool Find<T>(string name, out T component) where T : Component
        {
            component = EngineLoop.AllGameObjects()
                .Where(go => go.activeInHierarchy && go.name == name)
                .Select(go => go.GetComponent<T>())
                .FirstOrDefault(c => c != null);
            if (component == null)
                Console.WriteLine($"No {typeof(T).Name.Replace("TMP_", string.Empty).ToLowerInvariant()} named {name} on screen");
            return component != null;
        }

        /// <summary>Prints each active object, indented by depth, with what a player sees of it.</summary>
        public void Show()
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Screen {0}x{1}, time scale {2}", Screen.width, Screen.height, Time.timeScale));
            foreach (GameObject go in EngineLoop.AllGameObjects().Where(go => go.activeInHierarchy))
            {
                int depth = 0;
                for (Transform t = go.transform.parent; t != null; t = t.parent)
                    depth++;
                string parts = string.Join(", ", go.GetComponents<Component>().Select(Describe).Where(p => p != null));
                Console.WriteLine(new string(' ', depth * 2) + go.name + (parts.Length > 0 ? ": " + parts : string.Empty));
            }
        }

        private static string Hex(Color c)
            => $"#{(int)(c.r * 255):X2}{(int)(c.g * 255):X2}{(int)(c.b * 255):X2}{(c.a < 1f ? ((int)(c.a * 255)).ToString("X2") : string.Empty)}";

        /// <summary>The centre point in screen pixels.</summary>
        private static string At(Component component)
        {
            Vector2 centre = ((RectTransform)component.transform).WorldRect.center;
            return string.Format(CultureInfo.InvariantCulture, "at ({0:0}, {1:0})", centre.x, centre.y);
        }

        private static string Describe(Component component)
        {
            switch (component)
            {
                case TMP_Text text:
                    return $"\"{text.text}\"";
                case Image image when !image.enabled:
                    return "image off";
                case Image image:
                    return $"image {(image.sprite != null ? image.sprite.name : Hex(image.color))} {At(image)}";
                case Graphic graphic when graphic.MeshTriangles >= 0:
                    return $"{graphic.MeshTriangles} triangles";
                case Button button:
                    return $"button {At(button)}{(button.interactable ? string.Empty : " disabled")}";
                case Slider slider:
                    return string.Format(CultureInfo.InvariantCulture, "slider {0:0.00}", slider.value);
                case TMP_Dropdown dropdown:
                    return $"dropdown \"{dropdown.options[dropdown.value].text}\"";
                case Animator animator when animator.LastTrigger != null:
                    return $"animator {animator.LastTrigger}";
                case CanvasGroup group:
                    return string.Format(CultureInfo.InvariantCulture, "alpha {0}", group.alpha);
                case Transform transform when transform.localScale != Vector3.one:
                    return string.Format(CultureInfo.InvariantCulture, "scale {0:0.00}", transform.localScale.x);
                default:
                    return null;
            }
        }
    }
}
