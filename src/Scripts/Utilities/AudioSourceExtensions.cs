using UnityEngine;

public static class AudioSourceExtensions
{
    public static void RealisticRolloff(this AudioSource AS)
    {
        AnimationCurve reverbCurve = new AnimationCurve(new Keyframe(AS.minDistance / AS.maxDistance, 1),
                                                        new Keyframe((AS.minDistance + (AS.maxDistance - AS.minDistance) / 4) / AS.maxDistance, 0.35f),
                                                        new Keyframe(1, 0));
        AS.rolloffMode = AudioRolloffMode.Custom;
        reverbCurve.SmoothTangents(1, 0.025f);
        AS.SetCustomCurve(AudioSourceCurveType.CustomRolloff, reverbCurve);
        AS.dopplerLevel = 0f;
        AS.spread = 60f;
    }
}
