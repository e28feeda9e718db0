// Stand-in for the Standard Assets image effects (UnityStandardAssets.ImageEffects): the noise
// effect is a screen filter that the game only switches on and off; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class NoiseAndScratches : MonoBehaviour
    {
    }
}
