using System;
using System.IO;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Starts the game on the engine stand-in: the data and streaming-assets folders, the content
    /// server's address, the scenes and prefabs, then the first scene.
    /// </summary>
    public static class Host
    {
        public static void Start(string a_firstScene, string a_dataPath, string a_serverUrl)
        {
            Engine.Configure(Path.GetFullPath(a_dataPath), Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
            Scenes.ServerUrl = a_serverUrl.EndsWith("/") ? a_serverUrl : a_serverUrl + "/";
            Scenes.Register();
            Engine.Start(a_firstScene);
        }
    }
}
