using UnityEngine;

/// <summary>
/// Fiona, the guide, who appears in scene transitions; in a game scene she keeps out of the way.
/// </summary>
public class FionaPopup : MonoBehaviour
{
    public void Init(bool isTransition = false)
    {
        gameObject.SetActive(isTransition);
    }
}
