/*
 * Plays a short sequence of clips on one audio source from a coroutine started on enable, with
 * each clip after its own delay and at its own volume. The pitch can be randomised once per pass,
 * and the pass repeats while loop is set. Arrays of unequal length switch the object off at once,
 * and after a finished pass the object can switch itself off after a delay.
 */
using UnityEngine;
using System.Collections;

public class FXSeq01 : MonoBehaviour
{
    public AudioSource seqAS;
    public AudioClip[] seqAC = new AudioClip[2];
    public float[] seqVol = new float[] { -1f, -1f };
    public float[] seqDelay = new float[] { 0f, 0.1f };

    public bool varyPitch = true;
    public float pitchMin = 0.9f;
    public float pitchMax = 1.2f;

    public bool loop;
    public bool deactivateOnFinish = true;
    public float deactivateDelay = 1f;

    private void OnEnable()
    {
        if (seqAC.Length != seqDelay.Length || seqAC.Length != seqVol.Length)
        {
            this.gameObject.SetActive(false);
            return;
        }
        StartCoroutine(seqCo());
    }

    private void OnDisable()
    {
        // Stopping the coroutine here makes the next enable restart the sequence from the first
        // clip.
        StopAllCoroutines();
    }

    private IEnumerator seqCo()
    {
        do
        {
            if (varyPitch)
            {
                seqAS.pitch = Random.Range(pitchMin, pitchMax);
            }
            for (int i = 0; i < seqAC.Length; i++)
            {
                yield return new WaitForSeconds(seqDelay[i]);
                if (seqAC[i])
                {
                    // A negative entry keeps the source's own volume; otherwise the value is
                    // squared, so 0.5 plays at 0.25.
                    seqAS.PlayOneShot(seqAC[i], (seqVol[i] < 0) ? seqAS.volume : (seqVol[i] * seqVol[i]));
                }
            }
        } while (loop);
        if (deactivateOnFinish)
        {
            yield return new WaitForSeconds(deactivateDelay);
            this.gameObject.SetActive(false);
        }
    }
}
