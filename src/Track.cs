using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Analytics: each event is logged with its parameters. The analytics service itself is not part of
/// the game.
/// </summary>
public static class Track
{
    public static void Event(string a_eventName, Dictionary<string, object> a_params)
    {
        Debug.Log("Track: " + a_eventName + " {" + string.Join(", ", a_params.Select(p => p.Key + "=" + p.Value)) + "}");
    }
}
