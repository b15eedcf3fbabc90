/*
 * Scrolls a ScrollRect directly from UI navigation and scroll wheel input, without following the
 * selected element.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649

// Manual mouse scrolling for some menus

public class MenuScrollRectManualScroll : MonoBehaviour
{
	public ScrollRect scrollRect;
	
	InputSettings _input;
	
	Vector2 scrollInput;
	void OnEnable ()
	{
		if (!scrollRect) return;
		
		if (_input == null) _input = new InputSettings();
		_input.UI.Enable();
		
		scrollRect.normalizedPosition = new Vector2(1, 1);
	}
	
	void Update ()
	{
		if (!scrollRect) return;
		
		scrollInput = _input.UI.Navigate.ReadValue<Vector2>();
		
		// Full stick or key deflection moves 0.3 of the normalized range per real second; this
		// path has no explicit clamp.
		if (_input.UI.Navigate.triggered || scrollInput.magnitude > 0) scrollRect.normalizedPosition += scrollInput * (Time.unscaledDeltaTime * 0.3f);

		if (_input.UI.ScrollWheel.triggered)
		{
			Vector2 pos = scrollRect.normalizedPosition;
			
			// The wheel moves at 0.1 times its reading per real second and is clamped to 0 to 1.
			pos.x = Mathf.Clamp(scrollRect.normalizedPosition.x + (_input.UI.ScrollWheel.ReadValue<Vector2>().x * Time.unscaledDeltaTime * 0.1f), 0f, 1f);
			
			pos.y = Mathf.Clamp(scrollRect.normalizedPosition.y + (_input.UI.ScrollWheel.ReadValue<Vector2>().y * Time.unscaledDeltaTime * 0.1f), 0f, 1f);
			
			scrollRect.normalizedPosition = pos;
		}
	}
}
