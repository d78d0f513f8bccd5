// The start: plays the Unity player's part. Boots scene 0, runs frames with a fixed step and
// reads typed commands, one a line, from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Scenes.Boot();
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (!Shell.Execute(line, Console.Out))
                {
                    break;
                }
            }
        }
    }

    /// <summary>The typed commands: wait, click, type, tap, focus, show, quit.</summary>
    public static class Shell
    {
        /// <summary>Runs one command line; false once the game has quit.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            switch (words[0])
            {
                case "wait":
                    EngineLoop.RunFor(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "click":
                    Button button = Find<Button>(string.Join(" ", words.Skip(1)), b => b.interactable);
                    if (button == null)
                    {
                        output.WriteLine("no button " + string.Join(" ", words.Skip(1)));
                        break;
                    }
                    button.onClick.Invoke();
                    EngineLoop.RunFrame();
                    break;
                case "type":
                    Text text = Find<Text>(words[1], t => true);
                    InputField input = Find<InputField>(words[1], t => true);
                    string value = words.Length > 2 ? words[2] : "";
                    if (input != null)
                    {
                        input.text = value;
                    }
                    else if (text != null)
                    {
                        text.text = value;
                    }
                    else
                    {
                        output.WriteLine("no text " + words[1]);
                    }
                    break;
                case "tap":
                    Input.Tap(new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
                    EngineLoop.RunFor(3 * EngineLoop.Step);
                    break;
                case "focus":
                    bool on = words.Length > 1 && words[1] == "on";
                    EngineLoop.SendToAll("OnApplicationPause", !on);
                    EngineLoop.SendToAll("OnApplicationFocus", on);
                    EngineLoop.RunFrame();
                    break;
                case "show":
                    Show(output);
                    break;
                case "quit":
                    // A device closing the app sends it to the background first.
                    Execute("focus off", output);
                    EngineLoop.SendToAll("OnApplicationQuit");
                    return false;
                default:
                    output.WriteLine("unknown command " + words[0]);
                    break;
            }
            // The game may quit by itself (Clear data in the settings does).
            return !EngineLoop.QuitRequested;
        }

        /// <summary>The object path of a transform, root first.</summary>
        public static string PathOf(Transform transform)
        {
            string path = transform.name;
            for (Transform parent = transform.parent; parent != null; parent = parent.parent)
            {
                path = parent.name + "/" + path;
            }
            return path;
        }

        /// <summary>The last active component (the topmost drawn) whose path ends with the given path.</summary>
        public static T Find<T>(string path, Func<T, bool> usable) where T : Component
        {
            return Sorted<T>().LastOrDefault(c => ("/" + PathOf(c.transform)).EndsWith("/" + path) && usable(c));
        }

        static IEnumerable<T> Sorted<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy).OrderBy(c => Order(c.transform), StringComparer.Ordinal);
        }

        /// <summary>Sibling indices from the root down, so later siblings (drawn on top) sort last.</summary>
        static string Order(Transform transform)
        {
            string key = "";
            for (; transform != null; transform = transform.parent)
            {
                key = transform.GetSiblingIndex().ToString("D4") + transform.name + "/" + key;
            }
            return key;
        }

        public static void Show(TextWriter output)
        {
            foreach (Text text in Sorted<Text>())
            {
                if (!string.IsNullOrEmpty(text.text))
                {
                    output.WriteLine("text " + PathOf(text.transform) + ": " + text.text.Replace("\n", " "));
                }
            }
            foreach (Button button in Sorted<Button>())
            {
                output.WriteLine("button " + PathOf(button.transform) + (button.interactable ? "" : " (off)"));
            }
        }
    }
}
