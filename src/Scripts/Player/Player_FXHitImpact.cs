/*
 * Keeps up to 16 fading hit marks for a shield shader. DoHit writes each hit into a ring of slots,
 * and Update ages every slot and uploads positions, radii and intensities to the renderer through
 * a MaterialPropertyBlock.
 */
using UnityEngine;

public class Player_FXHitImpact : MonoBehaviour
{
    [GradientUsage(true)]
    public Gradient shieldCol;

    private const int MAX_HITS_COUNT = 16;
    private Renderer _renderer;
    private MaterialPropertyBlock _mpb;

    private Vector4[] _hitsObjectPosition = new Vector4[MAX_HITS_COUNT];
    private float[] _hitsDuration = new float[MAX_HITS_COUNT];
    private float[] _hitsTimer = new float[MAX_HITS_COUNT];
    private float[] _hitRadius = new float[MAX_HITS_COUNT];
    private float[] _hitsIntensity = new float[MAX_HITS_COUNT];

    private int _hitsCount = 0;

    private void Awake()
    {
        _renderer = GetComponent<Renderer>();
        _mpb = new MaterialPropertyBlock();
    }

    private int curHit = 0;

    public void DoHit(Vector3 gPos, float duration, float radius)
    {
        // The mark sits one world unit from the object's centre toward the hit point, then is
        // stored in local space with per-axis scaling.
        Vector3 hitPos = transform.position + (gPos - transform.position).normalized;

        _hitsObjectPosition[curHit] = transform.InverseTransformPoint(hitPos);
        _hitsObjectPosition[curHit].x *= 1.75f; 
        _hitsObjectPosition[curHit].y *= 1.25f;
        _hitsObjectPosition[curHit].z *= 1.5f;
        _hitsDuration[curHit] = duration;
        _hitRadius[curHit] = radius;
        _hitsTimer[curHit] = 0;

        // Wraps at 16, so the 17th hit overwrites the oldest slot.
        curHit++;
        if (curHit >= MAX_HITS_COUNT)
        {
            curHit = 0;
        }
    }

    private void Update()
    {
        for (int i = 0; i < MAX_HITS_COUNT; i++)
        {
            if (_hitsTimer[i] < _hitsDuration[i])
            {
                _hitsTimer[i] += Time.deltaTime;
            }

            if (_hitsDuration[i] > 0f)
            {
                // Intensity falls linearly from 1 to 0; for example, duration 0.5 with 0.25
                // elapsed gives 0.5. Unused slots keep duration 0 and intensity 0.
                _hitsIntensity[i] = 1f - Mathf.Clamp01(_hitsTimer[i] / _hitsDuration[i]);
            }
        }

        // Reading the existing block first keeps any other properties already set on it.
        _renderer.GetPropertyBlock(_mpb);
        _mpb.SetFloatArray("_HitsRadius", _hitRadius);
        _mpb.SetVectorArray("_HitsObjectPosition", _hitsObjectPosition);
        _mpb.SetFloatArray("_HitsIntensity", _hitsIntensity);

        _renderer.SetPropertyBlock(_mpb);
    }

}
