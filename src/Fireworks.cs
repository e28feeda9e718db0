/*
 * Plays sound effects for a fireworks effect by comparing each particle system's particle count
 * with the previous frame's. A rise means new particles were emitted, which plays a trail whistle
 * or a burst boom, with the last sound argument randomized between 0.9 and 1.1.
 */
using UnityEngine;

public class Fireworks : MonoBehaviour
{
    public ParticleSystem FireworksTrail;
    public ParticleSystem FireworksColour;

    private int _numberOfTrailParticles;
    private int _numberOfColourParticles;

    private void Start()
    {
        FireworksTrail.Play();
    }

    private void Update()
    {
        if (FireworksTrail.particleCount > _numberOfTrailParticles)
        {
            SoundController.playSound("fireworks_wiii", 1, -1.0f, 0.0f, 0.0f, Random.Range(0.9f, 1.1f));
        }

        if (FireworksColour.particleCount > _numberOfColourParticles)
        {
            SoundController.playSound("fireworks_boom", 1, -1.0f, 0.0f, 0.0f, Random.Range(0.9f, 1.1f));
        }

        // The counts are stored after the checks so the next frame compares against this frame's
        // counts.
        _numberOfTrailParticles = FireworksTrail.particleCount;
        _numberOfColourParticles = FireworksColour.particleCount;
    }
}
