using System;
using System.IO;
using System.Linq;
using System.Threading;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game through the host in a fresh data folder and plays it frame by frame.
    /// </summary>
    public static class Play
    {
        public static string Start(string a_scene, string a_serverUrl = "http://127.0.0.1:9/", string a_dataPath = null)
        {
            string data = a_dataPath ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Host.Start(a_scene, data, a_serverUrl);
            Engine.Frame();
            return data;
        }

        /// <summary>A data folder with the starter pack's land 0 installed, as the update scene leaves it.</summary>
        public static string Installed()
        {
            string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            System.IO.Compression.ZipFile.ExtractToDirectory(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "StarterPack.zip"), data);
            return data;
        }

        public static void Run(float a_seconds)
        {
            Engine.Run(a_seconds);
        }

        /// <summary>Runs frames, in real time, until the condition holds.</summary>
        public static void Until(Func<bool> a_condition, float a_timeoutSeconds = 20)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(a_timeoutSeconds);
            while (!a_condition())
            {
                Assert.True(DateTime.UtcNow < end, "timed out waiting");
                Engine.Frame();
                Thread.Sleep(5);
            }
        }

        public static void Tap(Vector3 a_world)
        {
            Engine.Tap(a_world.x, a_world.y);
        }

        /// <summary>A private field of the game's, read as a test must see it.</summary>
        public static T Field<T>(object a_target, string a_name)
        {
            return (T)a_target.GetType().GetField(a_name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(a_target);
        }

        public static void Click(string a_path)
        {
            Assert.True(Engine.Click(a_path), "nothing to click at " + a_path);
        }

        public static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        public static bool Logged(string a_text)
        {
            return Engine.Log.Any(l => l.Contains(a_text));
        }

        public static void NoExceptions()
        {
            Assert.Empty(Engine.Exceptions);
        }
    }
}
