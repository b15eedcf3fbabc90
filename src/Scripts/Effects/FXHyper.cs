/*
 * Drives two audio sources for a hyper effect. Toggle sets an on flag and fires one wave one-shot
 * at pitch 1.5. While the flag is set, Update raises the engine volume and replays the wave at a
 * random pitch every 2.5 to 3.5 seconds; while it is clear, Update lowers the engine volume.
 * OnEnable silences both sources so each activation starts from zero, and each frame the spatial
 * blend follows the current volumes.
 */
using UnityEngine;

public class FXHyper : MonoBehaviour
{
    public AudioSource asEngine;
    private float asEngineVol = 0.35f;
    public AudioSource asWave;
    private float asWaveVol = 0.7f;
    private bool playSFX;
    private float asWaveTimer;

    private void OnEnable()
    {
        playSFX = false;
        asEngine.volume = 0f;
        asWave.volume = 0f;
    }

    public void Toggle(bool on)
    {
        playSFX = on;

        // The wave volume and one-shot are applied whether Toggle turns the effect on or off, so
        // switching off also plays one wave.
        asWave.volume = asWaveVol;
        asWave.pitch = 1.5f;
        asWave.PlayOneShot(asWave.clip, asWave.volume);
        asWaveTimer = Random.Range(2.5f, 3.5f);
    }

    private void Update()
    {
        // Spin up
        if (playSFX)
        {
            // Engine
            if (asEngine.volume < asEngineVol)
            {
                // Adding deltaTime times the target volume each frame reaches full volume in one
                // second, for example 0.35 after 1 s; the clamp stops any overshoot.
                asEngine.volume = Mathf.Clamp(asEngine.volume + Time.deltaTime * asEngineVol, 0f, asEngineVol);
            }
            // Wave
            if (asWaveTimer <= 0f)
            {
                asWave.pitch = Random.Range(0.75f, 1.5f);
                asWave.PlayOneShot(asWave.clip, asWave.volume);
                asWaveTimer = Random.Range(2.5f, 3.5f);
            }
            else
            {
                asWaveTimer -= Time.deltaTime;
            }
        }
        // Wind down
        else
        {
            if (asEngine.volume > 0f)
            {
                // Falls at twice the rise rate, so from 0.35 the engine is silent after half a
                // second.
                asEngine.volume = Mathf.Clamp(asEngine.volume - Time.deltaTime * (asEngineVol * 2), 0f, asEngineVol);
            }
        }
        if (asEngine.isPlaying && asEngine.volume > 0f)
        {
            // Perlin noise sampled along time gives a smoothly wandering value, which maps the
            // pitch between 1 and 3.
            asEngine.pitch = Mathf.Lerp(1f, 3f, Mathf.PerlinNoise(Time.time * 0.75f, 0f));
        }

        // Audible sources play as 2D (blend 0) and silent ones switch to full 3D.
        asEngine.spatialBlend = (asEngine.volume > 0f) ? 0f : 1f;
        asWave.spatialBlend = (asWave.volume > 0f) ? 0f : 1f;
    }
}
