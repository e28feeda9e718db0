/*
 * Holds a static ActiveShadow flag that is on by default.
 */
using UnityEngine;

public class _2DxFX_ColorChange : MonoBehaviour
{
    public static bool ActiveShadow = true;
}
