// Test helper: boots the game in-process through the host's scene setup with a fresh data folder
// and drives it with the host's typed commands.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests
{
    public static class Play
    {
        static Process sServer;

        /// <summary>What the game logged (log lines and exceptions) since a test class began it afresh.</summary>
        public static StringWriter Log = new StringWriter();

        /// <summary>Boots the game on the given data folder (a new one when null) and runs it to the battle.</summary>
        public static string Boot(string data = null, float seconds = 6f)
        {
            data = data ?? Directory.CreateTempSubdirectory("game-test-").FullName;
            Environment.SetEnvironmentVariable("GAME_DATA", data);
            Environment.SetEnvironmentVariable("GAME_ASSETS", Path.GetFullPath(Path.Combine(Here(), "../..")));
            // Plain singletons are static; a new boot starts them afresh as a new process would.
            foreach (Type type in typeof(Stickman.LoadingState).Assembly.GetTypes())
            {
                for (Type t = type.BaseType; t != null; t = t.BaseType)
                {
                    if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(AFramework.Singleton<>) && t.GetGenericArguments()[0] == type)
                    {
                        t.GetField("sInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
                    }
                }
                // So are static events (the buffs for all heroes): handlers of the last boot's objects must not stay hooked.
                foreach (System.Reflection.FieldInfo field in type.GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                {
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !type.ContainsGenericParameters && !field.IsInitOnly && !field.IsLiteral)
                    {
                        field.SetValue(null, null);
                    }
                }
            }
            EngineLoop.Log = Log;
            Host.Scenes.Boot();
            Wait(seconds);
            return data;
        }

        static string Here([System.Runtime.CompilerServices.CallerFilePath] string file = null)
        {
            return Path.GetDirectoryName(file);
        }

        /// <summary>Fails with the first exception the game logged, if any.</summary>
        public static void NoException()
        {
            string log = Log.ToString();
            int at = log.IndexOf("exception:");
            Assert.True(at < 0, at < 0 ? null : log.Substring(at, Math.Min(1000, log.Length - at)));
        }

        /// <summary>A new data folder whose save marks every tutorial done, so that none interrupts a test.</summary>
        public static string PastTutorials()
        {
            string data = Directory.CreateTempSubdirectory("game-test-").FullName;
            File.WriteAllText(Path.Combine(data, "tutorial_save.json"), "{\"SaveVersion\":2,\"CompleteTutorialIDs\":[0,1,2,3,4,5,6,7,8,10,13,14,15,16,17]}");
            return data;
        }

        /// <summary>Runs the given steps with the device set to another region (culture), then sets it back.</summary>
        public static void InCulture(string name, Action steps)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(name);
            try
            {
                steps();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        public static void Wait(float seconds)
        {
            EngineLoop.RunFor(seconds);
        }

        /// <summary>Runs host commands, one a line, and returns what they printed.</summary>
        public static string Do(params string[] lines)
        {
            StringWriter output = new StringWriter();
            foreach (string line in lines)
            {
                Host.Shell.Execute(line, output);
            }
            return output.ToString();
        }

        public static string Show()
        {
            return Do("show");
        }

        /// <summary>The text shown at the object path ending with the given path, or null.</summary>
        public static string Text(string path)
        {
            UnityEngine.UI.Text text = Host.Shell.Find<UnityEngine.UI.Text>(path, t => true);
            return text == null ? null : text.text;
        }

        /// <summary>Starts the game server stand-in once and points the game's web requests at it.</summary>
        public static void StartServer()
        {
            if (sServer != null)
            {
                return;
            }
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string dll = Path.Combine(AppContext.BaseDirectory, "GameServer.dll");
            sServer = Process.Start(new ProcessStartInfo("dotnet", dll + " " + port) { RedirectStandardOutput = true });
            sServer.StandardOutput.ReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => sServer.Kill();
            Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + port);
        }
    }
}
