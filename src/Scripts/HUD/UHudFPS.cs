/*
 * Shows a smoothed frame rate and the latest frame time when the vFPSCounter setting is on, and
 * blanks both texts when it is off. Each frame writes 1/unscaledDeltaTime into a 16-slot ring
 * buffer indexed by frameCount. Every 0.2 seconds of unscaled time, the text shows the buffer's
 * mean.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UHudFPS : MonoBehaviour {
	public GameSettings GSData;

	public TMP_Text txtFPS;
	public TMP_Text txtFrameTime;

	private float[] bufFPS = new float[16];
	private float FPSUpdateTimer, avgFPS;
	
	private string strEmpty = "";
	private string strFPS = " FPS";
	private string strMS = " ms";
	private float hudSize = -1f;

	private void OnEnable() {
		hudSize = -1f;
	}

	private void Update() {
		if (!GSData.vFPSCounter) {
			txtFPS.text = strEmpty;
			txtFrameTime.text = strEmpty;
			FPSUpdateTimer = 0f;
			return;
		}

		if (hudSize != GSData.mHudSize) {
			hudSize = GSData.mHudSize;
			GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920f / hudSize, 1080f / hudSize);
		}

		FPSUpdateTimer += Time.unscaledDeltaTime;
		bufFPS[Time.frameCount % bufFPS.Length] = 1f / Time.unscaledDeltaTime;

		if (FPSUpdateTimer >= 0.2f) {
			// New avg.
			avgFPS = 0f;
			for (int i = 0; i < bufFPS.Length; i++) {
				avgFPS += bufFPS[i];
			}
			avgFPS = avgFPS / bufFPS.Length;
			
			txtFPS.text = Mathf.Round(avgFPS).ToString("F0") + strFPS;
			txtFrameTime.text = (Time.unscaledDeltaTime * 1000f).ToString("F2") + strMS;
			
			// Subtracting the interval instead of resetting it carries leftover time into the next
			// interval.
			FPSUpdateTimer -= 0.2f;
		}
	}
}
