/*
 * Reads the first scene, data folder and content server from the arguments, starts the game
 * through Host and runs one frame, then executes standard-input commands one line at a time until
 * quit or end of input. Every frame advances the game by the same fixed step, FRAME, and wait
 * paces those frames against the wall clock. Each accepted line is echoed with a leading > before
 * its output.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The game's start. Usage: Example [SCENE] [--data DIR] [--server URL]; the first scene is
    /// "update" unless named, the data folder is GAME_DATA or ./data, the content server CONTENT_SERVER
    /// or http://127.0.0.1:8765/. Then it reads commands from standard input, one a line: wait SECONDS,
    /// tap X Y, click PATH, scene NAME, screen, quit.
    /// </summary>
    public static class Program
    {
        private const float FRAME = 1 / 60f;

        public static int Main(string[] a_args)
        {
            string scene = "update";
            string data = Environment.GetEnvironmentVariable("GAME_DATA") ?? "data";
            string server = Environment.GetEnvironmentVariable("CONTENT_SERVER") ?? "http://127.0.0.1:8765/";
            // An argument that is not --data or --server with a following value becomes the scene,
            // the last one winning: Example map --data d gives scene map and data folder d, while
            // a trailing --data with no value is taken as a scene name.
            for (int i = 0; i < a_args.Length; i++)
            {
                if (a_args[i] == "--data" && i + 1 < a_args.Length)
                {
                    // Pre-incrementing consumes the value so the loop does not read it again as a
                    // scene.
                    data = a_args[++i];
                }
                else if (a_args[i] == "--server" && i + 1 < a_args.Length)
                {
                    server = a_args[++i];
                }
                else
                {
                    scene = a_args[i];
                }
            }
            Host.Start(scene, data, server);
            // One frame runs before the first command is read, so the first scene gets a frame
            // even when input is empty.
            Engine.Frame(FRAME);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Runs of spaces count as one separator; blank lines are skipped without an echo.
                string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> " + line.Trim());
                if (!run(words, line.Trim()))
                {
                    break;
                }
            }
            return 0;
        }

        /// <summary>Runs one command; returns false on quit.</summary>
        private static bool run(string[] a_words, string a_line)
        {
            switch (a_words[0])
            {
                // Each case's when guard checks the word count and parses numbers with the
                // invariant culture, so wait 1,5 or tap 3 fails its guard and falls to the
                // unknown-command branch.
                case "wait" when a_words.Length == 2 && float.TryParse(a_words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                    wait(seconds);
                    break;
                // A tap needs a main camera; without one it prints a note and does nothing.
                case "tap" when a_words.Length == 3 && float.TryParse(a_words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) && float.TryParse(a_words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y):
                    if (Camera.main == null)
                    {
                        Console.WriteLine("No camera to tap through");
                        break;
                    }
                    Engine.Tap(x, y);
                    break;
                case "click" when a_words.Length >= 2:
                    // The path is everything after the first space, so a path containing spaces
                    // stays whole: click Canvas/Play Button passes Canvas/Play Button.
                    string path = a_line.Substring(a_line.IndexOf(' ') + 1).Trim();
                    if (!Engine.Click(path))
                    {
                        Console.WriteLine("No active object at " + path);
                    }
                    break;
                case "scene" when a_words.Length == 2:
                    Transition.LoadScene(a_words[1]);
                    Engine.Frame(FRAME);
                    break;
                case "screen":
                    foreach (string shown in Engine.ScreenLines())
                    {
                        Console.WriteLine(shown);
                    }
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("Unknown command: " + a_line);
                    break;
            }
            return true;
        }

        /// <summary>Runs frames in real time, so the game's workers keep pace with it.</summary>
        private static void wait(float a_seconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            // Each step runs one frame and then sleeps until the wall clock reaches the end of
            // that frame's simulated time. wait 0.04 runs frames at t = 0, 0.0167 and 0.0333 and
            // stops when t reaches 0.05. When frames run slow, ahead is not positive and the loop
            // does not sleep, so it falls behind rather than skipping frames.
            for (float t = 0; t < a_seconds; t += FRAME)
            {
                Engine.Frame(FRAME);
                int ahead = (int)((t + FRAME) * 1000 - clock.ElapsedMilliseconds);
                if (ahead > 0)
                {
                    Thread.Sleep(ahead);
                }
            }
        }
    }
}
