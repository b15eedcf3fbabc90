/*
 * Gives an audio source a custom rolloff curve that holds full volume at the minimum distance,
 * drops to 0.35 a quarter of the way to the maximum and reaches silence at the maximum, and also
 * removes doppler and sets a 60 degree spread.
 */
using UnityEngine;

public static class AudioSourceExtensions
{
    public static void RealisticRolloff(this AudioSource AS)
    {
        // Curve keys are fractions of maxDistance; with min 1 and max 101 they fall at about
        // 0.0099, 0.257 and 1.
        AnimationCurve rolloffCurve = new AnimationCurve(new Keyframe(AS.minDistance / AS.maxDistance, 1),
                                                        new Keyframe((AS.minDistance + (AS.maxDistance - AS.minDistance) / 4) / AS.maxDistance, 0.35f),
                                                        new Keyframe(1, 0));
        AS.rolloffMode = AudioRolloffMode.Custom;
        rolloffCurve.SmoothTangents(1, 0.025f);
        AS.SetCustomCurve(AudioSourceCurveType.CustomRolloff, rolloffCurve);
        AS.dopplerLevel = 0f;
        AS.spread = 60f;
    }
}
