using System;
using System.IO;
using System.Linq;
using Host;
using LORMEVIA.Core;
using LORMEVIA.Gameplay.Evolution;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>A player's session on the host, with what it prints captured.</summary>
    public abstract class HostTest : EngineTest
    {
        private readonly TextWriter _console = Console.Out;
        private StringWriter _output = new StringWriter();

        protected HostTest()
        {
            Console.SetOut(_output);
            Session = new Session();
        }

        protected Session Session { get; private set; }

        /// <summary>Runs the commands and returns what they printed.</summary>
        protected string Run(params string[] commands)
        {
            _output.GetStringBuilder().Clear();
            foreach (string command in commands)
                Session.Execute(command);
            return _output.ToString();
        }

        /// <summary>Quits and starts the player again, keeping what was saved.</summary>
        protected void Restart()
        {
            Session.Dispose();
            EngineLoop.Reset();
            Session = new Session();
        }

        protected static GameObject Find(string name) => EngineLoop.AllGameObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);

        protected static string Text(string name) => Find(name).GetComponent<TMP_Text>().text;

        protected static string At(Component component)
        {
            Vector2 centre = ((RectTransform)component.transform).WorldRect.center;
            return FormattableString.Invariant($"{centre.x} {centre.y}");
        }

        /// <summary>Clicks a node's button in the open tree, then the detail panel's open button.</summary>
        protected string Buy(string node)
        {
            var view = UnityEngine.Object.FindObjectsByType<EvolutionNodeButtonView>(FindObjectsSortMode.None).Single(v => v.Node == Node(node));
            return Run("click " + At(view), "click Button_OpenNode");
        }

        public override void Dispose()
        {
            Session.Dispose();
            Console.SetOut(_console);
            try
            {
                Assert.Empty(EngineLoop.Errors);
            }
            finally
            {
                base.Dispose();
            }
        }
    }
}
