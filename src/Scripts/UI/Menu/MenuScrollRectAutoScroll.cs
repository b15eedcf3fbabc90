/*
 * Keeps a ScrollRect scrolled to the UI element selected by keyboard or gamepad navigation. Each
 * Selectable under the content gets a normalized scroll position by placing its world position
 * inside the box spanned by all selectables. These positions are built in Start and again at the
 * end of the first frame after each enable, once the layout has settled. Navigation input sets a
 * target that the SmoothScroll coroutine eases toward in fixed real-time steps, while the scroll
 * wheel moves the view directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#pragma warning disable 0649

[RequireComponent(typeof(ScrollRect))]
public class MenuScrollRectAutoScroll : MonoBehaviour
{
	public float scrollSpeed = 10f;
	public float mouseScrollSpeed = 0.1f;

	ScrollRect scrollRect;

	List<Selectable> selectables = new List<Selectable>();
	/// <summary>
	/// Index i here belongs to selectables[i]; both lists are rebuilt together.
	/// </summary>
	List<Vector2> selectablesScrollPos = new List<Vector2>();
	Vector2 nextScrollPosition = Vector2.up;
	/// <summary>
	/// True while SmoothScroll still has to move toward nextScrollPosition.
	/// </summary>
	bool lerpToPos;
	
	InputSettings _input;
	
	void Awake ()
	{
		scrollRect = GetComponent<ScrollRect>();
	}
	
	void OnEnable ()
	{
		if (!scrollRect) return;
		
		if (_input == null) _input = new InputSettings();
		_input.UI.Enable();
		
		scrollRect.normalizedPosition = new Vector2(1, 1);

		StartCoroutine(InitialScroll());
		StartCoroutine(SmoothScroll());
	}
	
	void OnDisable ()
	{
		// Stops both coroutines; OnEnable starts them again.
		StopAllCoroutines();
	}

	// Get scrollable items and their scroll positions
	void Start()
	{
		selectablesScrollPos.Clear();
		
		scrollRect.content.GetComponentsInChildren(selectables);

		// Temp vars to get biggest square for position calcs
		float minX = Mathf.Infinity;
		float maxX = Mathf.NegativeInfinity;
		float minY = Mathf.Infinity;
		float maxY = Mathf.NegativeInfinity;

		foreach (Selectable s in selectables)
		{
			selectablesScrollPos.Add(new Vector2(s.gameObject.transform.position.x, s.gameObject.transform.position.y));

			if (s.transform.position.x < minX)
				minX = s.transform.position.x;
			if (s.transform.position.x > maxX)
				maxX = s.transform.position.x;
			if (s.transform.position.y < minY)
				minY = s.transform.position.y;
			if (s.transform.position.y > maxY)
				maxY = s.transform.position.y;
		}

		for (int i = 0; i < selectablesScrollPos.Count; i++)
		{
			// Items at y 100, 300 and 500 map to 0, 0.5 and 1; when all share one x, InverseLerp
			// gets equal bounds and returns 0 for that axis.
			selectablesScrollPos[i] = new Vector2(Mathf.InverseLerp(minX, maxX, selectablesScrollPos[i].x), Mathf.InverseLerp(minY, maxY, selectablesScrollPos[i].y));
		}
		
		scrollRect.normalizedPosition = new Vector2(1, 1);
	}

	// Do not want to assume use of UiConfirm input,
	// Instead, find selected object and lerp towards it
	// Get Selected, check if it has scroll position, lerp
	void Update ()
	{
		if (!scrollRect) return;
		
		// Reading the held value as well as triggered makes the target follow the selection on
		// every frame that the stick or key is held.
		if (_input.UI.Navigate.triggered || _input.UI.Navigate.ReadValue<Vector2>().magnitude > 0) ScrollToSelected(false);

		if (_input.UI.ScrollWheel.triggered)
		{
			Vector2 pos = scrollRect.normalizedPosition;
			
			// Wheel input is scaled by real frame time, so it also works while paused, and is
			// clamped to the 0 to 1 range.
			pos.x = Mathf.Clamp(scrollRect.normalizedPosition.x + (_input.UI.ScrollWheel.ReadValue<Vector2>().x * Time.unscaledDeltaTime * mouseScrollSpeed), 0f, 1f);
			
			pos.y = Mathf.Clamp(scrollRect.normalizedPosition.y + (_input.UI.ScrollWheel.ReadValue<Vector2>().y * Time.unscaledDeltaTime * mouseScrollSpeed), 0f, 1f);
			
			scrollRect.normalizedPosition = pos;
		}
	}
	
	IEnumerator InitialScroll ()
	{
		// Waits for the end of the frame so layout has placed the children before their positions
		// are read.
		yield return new WaitForEndOfFrame();
		
		selectablesScrollPos.Clear();
		
		scrollRect.content.GetComponentsInChildren(selectables);

		// Temp vars to get biggest square for position calcs
		float minX = Mathf.Infinity;
		float maxX = Mathf.NegativeInfinity;
		float minY = Mathf.Infinity;
		float maxY = Mathf.NegativeInfinity;

		foreach (Selectable s in selectables)
		{
			selectablesScrollPos.Add(new Vector2(s.gameObject.transform.position.x, s.gameObject.transform.position.y));

			if (s.transform.position.x < minX)
				minX = s.transform.position.x;
			if (s.transform.position.x > maxX)
				maxX = s.transform.position.x;
			if (s.transform.position.y < minY)
				minY = s.transform.position.y;
			if (s.transform.position.y > maxY)
				maxY = s.transform.position.y;
		}

		for (int i = 0; i < selectablesScrollPos.Count; i++)
		{
			selectablesScrollPos[i] = new Vector2(Mathf.InverseLerp(minX, maxX, selectablesScrollPos[i].x), Mathf.InverseLerp(minY, maxY, selectablesScrollPos[i].y));
		}
		
		ScrollToSelected(true);
	}

	IEnumerator SmoothScroll ()
	{
		while (true)
		{
			if (lerpToPos)
			{
				// Each 0.015 s step closes scrollSpeed times 1.5 percent of the remaining gap, 15
				// percent at the default of 10; a full-length move falls under the 0.005 snap
				// distance after about 33 steps, roughly half a second.
				scrollRect.normalizedPosition = Vector2.Lerp(scrollRect.normalizedPosition, nextScrollPosition, scrollSpeed * 0.015f);
				if (Vector2.Distance(scrollRect.normalizedPosition, nextScrollPosition) < 0.005f)
				{
					lerpToPos = false;
					scrollRect.normalizedPosition = nextScrollPosition;
				}
			}
			
			// Real-time steps keep the easing running while timeScale is 0.
			yield return new WaitForSecondsRealtime(0.015f);
		}
	}
	
	// Called in Update, checks if scroll position is > 0, then confirms index in selectable list
	// If it is, sets nextScrollPosition and lerps there
	// if quickScroll is true, skip lerp
	void ScrollToSelected(bool quickScroll)
	{
		if (!scrollRect) return;
		
		int selectedIndex = -1;
		Selectable selectedElement = EventSystem.current.currentSelectedGameObject
											? EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>()
											: null;

		if (selectedElement)
		{
			selectedIndex = selectables.IndexOf(selectedElement);
		}

		// selectedIndex stays -1 when nothing is selected or the selection is not under this
		// content, and then the scroll position is left alone.
		if (selectedIndex > -1)
		{
			if (quickScroll) 
			{
				scrollRect.normalizedPosition = selectablesScrollPos[selectedIndex];
				nextScrollPosition = scrollRect.normalizedPosition;
			}
			else
			{
				nextScrollPosition = selectablesScrollPos[selectedIndex];
				// Axes the ScrollRect cannot scroll keep their current value, so only the enabled
				// axes move.
				if (!scrollRect.horizontal) nextScrollPosition.x = scrollRect.normalizedPosition.x;
				if (!scrollRect.vertical) nextScrollPosition.y = scrollRect.normalizedPosition.y;
				// Uses the same 0.005 threshold as SmoothScroll, so a target that is already close
				// does not start a lerp.
				lerpToPos = Vector2.Distance(scrollRect.normalizedPosition, nextScrollPosition) >= 0.005f;
			}
		}
	}
}
