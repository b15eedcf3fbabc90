/*
 * Flashes every material on the listed renderers by driving the shader floats _pulse and _hp.
 * DoHit sets _pulse to 1 and _hp to a health fraction, and Update then eases _pulse back to zero
 * over hitDuration. Init clears both floats on enable and on start.
 */
using UnityEngine;

public class EFXHitFlash : MonoBehaviour
{
    public Renderer[] Renderers;          // mesh renderers with a flash-capable material
    private float hitDuration = 0.15f;
    private float t0;

    private void OnEnable()
    {
        Init();
    }

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        foreach (Renderer r in Renderers)
        {
            for (int j = 0; j < r.materials.Length; j++)
            {
                r.materials[j].SetFloat("_pulse", 0f);
                r.materials[j].SetFloat("_hp", 1f);
            }
        }
        t0 = 0f;
    }

    public void DoHit(float hp01)
    {
        foreach (Renderer r in Renderers)
        {
            for (int j = 0; j < r.materials.Length; j++)
            {
                r.materials[j].SetFloat("_pulse", 1f);
                r.materials[j].SetFloat("_hp", hp01);
            }
        }
        // t0 is the time left in the flash, and Update counts it down.
        t0 = hitDuration;
    }

    void Update()
    {
        if (t0 > 0f)
        {
            t0 -= Time.deltaTime;
            foreach (Renderer r in Renderers)
            {
                for (int j = 0; j < r.materials.Length; j++)
                {
                    // The fade spans 1.5 times hitDuration, so the first frame after a hit already
                    // drops _pulse to about 0.67 (0.15 / 0.225). When t0 goes negative,
                    // InverseLerp clamps _pulse to 0.
                    r.materials[j].SetFloat("_pulse", Mathf.InverseLerp(0f, hitDuration * 1.5f, t0));
                }
            }
        }
    }
}
