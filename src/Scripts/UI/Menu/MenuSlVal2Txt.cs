using UnityEngine;
using UnityEngine.UI;
using TMPro;

#pragma warning disable 0649

public class MenuSlVal2Txt : MonoBehaviour
{
	public Slider sl;
	public TMP_Text txt;
	
	public float txtMin;
	public float txtMax = 100;
	
	public string txtPrefix = "";
	public string txtSuffix = "";
	public string txtAccuracy = "F1";

	void OnEnable ()
	{
		UpdateText();
	}

	// Update text from set slider to reflect a range of 0 to a user set value
	public void UpdateText ()
	{
		// Maps the slider's fraction onto txtMin..txtMax. Example: slider 0..20 at 5 with txtMax
		// 100 shows "25.0" with F1.
		txt.text = txtPrefix + Mathf.Lerp(txtMin, txtMax, Mathf.InverseLerp(sl.minValue, sl.maxValue, sl.value)).ToString(txtAccuracy) + txtSuffix;
	}
}
