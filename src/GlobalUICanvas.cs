using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The canvas over every scene that keeps track of the panels open on it.
/// </summary>
public class GlobalUICanvas : MonoBehaviour
{
    public static GlobalUICanvas Inst;

    /// <summary>
    /// Raised with the panel's id when a panel opens.
    /// </summary>
    public static event System.Action<string> onPanelOpened;

    private List<string> _openPanels = new List<string>();

    void Awake()
    {
        Inst = this;
    }

    public bool AnyPanelsOpen
    {
        get { return _openPanels.Count > 0; }
    }

    public bool IsPanelOpen(string a_id)
    {
        return _openPanels.Contains(a_id);
    }

    /// <summary>
    /// An overlay such as a tutorial passes a_notify false: it counts as open, but other panels stay.
    /// </summary>
    public void PanelIsOpen(string a_id, bool a_notify = true)
    {
        if (!_openPanels.Contains(a_id))
        {
            _openPanels.Add(a_id);
        }
        if (a_notify && onPanelOpened != null)
        {
            onPanelOpened(a_id);
        }
    }

    public void PanelIsClosed(string a_id)
    {
        _openPanels.Remove(a_id);
    }
}
