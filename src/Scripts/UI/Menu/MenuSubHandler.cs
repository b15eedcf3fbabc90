/*
 * Manages selection and back handling for a submenu. On enable it clears the current selection and
 * turns on UI input, and a Cancel press sends a submit event to CancelBtn, as if that button were
 * pressed. On disable, when rememberLastSelect is set, it stores which rememberFrom object was
 * selected as the first selection of an EventSystem on this same object, falling back to
 * defaultSelected, then clears the selection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;

#pragma warning disable 0649

// Remember which menu option was last seleted with back/cancel
// Handle call backs/confirmation in sub menus

public class MenuSubHandler : MonoBehaviour
{
	public bool rememberLastSelect;
	
	public GameObject defaultSelected;
	public GameObject[] rememberFrom;
	
	public Button CancelBtn;
	
	InputSettings _input;
	
	void OnEnable ()
	{
		if (EventSystem.current) EventSystem.current.SetSelectedGameObject(null);
		
		if (_input == null) _input = new InputSettings();
		_input.UI.Enable();
	}

	void Update ()
	{
		if (_input.UI.Cancel.triggered && CancelBtn)
		{
			// A submit event runs the button's own submit handling, so the Cancel action behaves
			// like pressing the button.
			ExecuteEvents.Execute<ISubmitHandler>(CancelBtn.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
		}
	}

	void OnDisable ()
	{
		if (rememberLastSelect)
		{
			EventSystem es = GetComponent<EventSystem>();
			
			if (es)
			{
				// defaultSelected is set first and is replaced only when the current selection
				// matches an entry in rememberFrom.
				es.firstSelectedGameObject = defaultSelected;
				
				for (int i = 0; i < rememberFrom.Length; i++)
				{
					if (es.currentSelectedGameObject == rememberFrom[i])
					{
						es.firstSelectedGameObject = rememberFrom[i];
						break;
					}
				}
			}
		}
		
		// Clearing happens after the selection has been recorded above, since the check reads it.
		if (EventSystem.current) EventSystem.current.SetSelectedGameObject(null);
	}
}
