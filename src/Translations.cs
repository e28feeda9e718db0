/*
 * Reads "key=text" lines from the "strings" text resource into a dictionary on the first lookup,
 * then answers each key with its text, filled with any arguments, or with the key itself when it
 * is unknown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleLocalization.Scripts
{
    /// <summary>
    /// The game's texts by key, from Resources/strings ("key=text", {0} for an argument, \n for a line
    /// break). A missing key shows as itself.
    /// </summary>
    public static class Translations
    {
        private static Dictionary<string, string> _texts;

        public static void Load()
        {
            _texts = new Dictionary<string, string>();
            TextAsset strings = Resources.Load<TextAsset>("strings");
            foreach (string line in strings.text.Split('\n'))
            {
                int split = line.IndexOf('=');
                // Skips lines with no '=' and lines whose '=' comes first (empty key), and lines
                // starting with '#'.
                if (split > 0 && !line.StartsWith("#"))
                {
                    // A repeated key keeps its last line; Trim also drops a trailing '\r'.
                    _texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim().Replace("\\n", "\n");
                }
            }
        }

        public static string translate(string a_key, params string[] a_args)
        {
            if (_texts == null)
            {
                Load();
            }
            string text;
            if (!_texts.TryGetValue(a_key, out text))
            {
                return a_key;
            }
            // Without arguments braces stay literal; "Hi {0}" with ["x"] gives "Hi x".
            return a_args == null || a_args.Length == 0 ? text : string.Format(text, a_args);
        }
    }
}
