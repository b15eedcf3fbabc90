/*
 * Drives a menu panel that acts either as the main menu or as an in-game pause menu, chosen by
 * isMainMenu and isPauseMenu. On enable it unlocks and hides the cursor, turns on UI input,
 * freezes time in pause mode, and in main-menu mode loads and applies settings, picks the
 * first-play or start panel and starts the music silent so Update can fade it in. StartGame writes
 * the chosen mode into GSData, fades the music out and loads the game scene one real second later.
 * Unpausing plays the out animation, restores the saved time scale after 0.1 real seconds and
 * deactivates the panel.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;


// Controls the Main Menu scene

public class MenuMain : MonoBehaviour
{
	public bool isMainMenu;
	public GameSettings GSData;
	
	public bool isPauseMenu;
	public bool isGamePaused;

	public GameObject _MFirstPlay;
	public GameObject _MStart;
	public Animator MMainAnimator;
	
	public AudioSource asMusMain;
	
	InputSettings _input;
	float cursorTimer;
	/// <summary>
	/// Volume change per unscaled second: 2 takes the music from 0 to full in half a second, and
	/// the -1 set by StartGameSeq takes it from 1 to 0 in one second, the same length as that
	/// coroutine's wait.
	/// </summary>
	float musVolFade = 1f;
	
	void OnEnable ()
	{
		// A pause panel is switched off and on again each time it is used, so its in-animation is
		// restarted from the first frame here.
		if (!isMainMenu)
		{
			MMainAnimator.enabled = true;
			MMainAnimator.Play("MenuMainIn", 0, 0f);
		}
		
		PauseGame();
		
		// The input wrapper is created on the first enable only and reused on later enables.
		if (_input == null) _input = new InputSettings();
		_input.UI.Enable();
		
		cursorTimer = 0f;
		
		Cursor.visible = false;
		
		if (isMainMenu)
		{
			GSData.LoadAll();
			GSData.ApplyAllSettings();
			
			if (GSData.FirstPlay)
			{
				_MFirstPlay.SetActive(true);
				_MStart.SetActive(false);
				GSData.FirstPlay = false;
			}
			else
			{
				_MFirstPlay.SetActive(false);
				_MStart.SetActive(true);
			}
		
			if (asMusMain)
			{
				musVolFade = 2f;
				asMusMain.volume = 0f;
				asMusMain.PlayDelayed(0.1f);
			}
		}
	}
	
	void OnDisable ()
	{
		if (asMusMain) asMusMain.Stop();
		
		_input.UI.Disable();
	}
	
	void OnDestroy ()
	{
		if (asMusMain) asMusMain.Stop();
		
		_input.UI.Disable();
	}
	
	void Update ()
	{
		// Any pointer input keeps the cursor visible for 3 seconds; unscaled time lets this count
		// down while timeScale is 0.
		if (_input.UI.Point.triggered) cursorTimer = 3f;
		
		if (cursorTimer > 0) cursorTimer -= Time.unscaledDeltaTime;
		
		Cursor.visible = cursorTimer > 0;
		
		if (isMainMenu && asMusMain)
		{
			// Volume is only stepped while it is still short of the end the current fade direction
			// is heading for.
			if ((asMusMain.volume < 1f && musVolFade > 0f) || (asMusMain.volume > 0f && musVolFade < 0f))
				asMusMain.volume += Time.unscaledDeltaTime * musVolFade;
		}
	}
	
	/// <summary>
	/// Unknown strings fall through to the spring values; "winter" gives mode 0, season 3, table 3,
	/// while "dimensions" gives mode 1 and table 4 and leaves _Season as it was.
	/// </summary>
	public void StartGame (string type)
	{
		switch(type)
		{
			case "spring":
				GSData._GameMode = 0;
				GSData._Season = 0;
				GSData.mLastHSTable = 0;
				break;
			
			case "summer":
				GSData._GameMode = 0;
				GSData._Season = 1;
				GSData.mLastHSTable = 1;
				break;
			
			case "autumn":
				GSData._GameMode = 0;
				GSData._Season = 2;
				GSData.mLastHSTable = 2;
				break;
			
			case "winter":
				GSData._GameMode = 0;
				GSData._Season = 3;
				GSData.mLastHSTable = 3;
				break;
			
			case "dimensions":
				GSData._GameMode = 1;
				GSData.mLastHSTable = 4;
				break;
			
			default:
				GSData._GameMode = 0;
				GSData._Season = 0;
				GSData.mLastHSTable = 0;
				break;
		}
		
		StartCoroutine(StartGameSeq());
	}
	
	IEnumerator StartGameSeq ()
	{
		musVolFade = -1f;
		
		// Real-time wait, so the scene still loads when a pause menu has set timeScale to 0.
		yield return new WaitForSecondsRealtime(1f);
		
		SceneManager.LoadScene("solar");
	}
	
	/// <summary>
	/// Holds the time scale from before the pause so that UnpauseGame restores it instead of
	/// forcing 1.
	/// </summary>
	float gameTimeScale = 1f;
	
	void PauseGame ()
	{
		Cursor.lockState = CursorLockMode.None;
		
		// The cursor is unlocked in both modes, but only a pause menu freezes time; the
		// isGamePaused check stops a second call from saving 0 over the stored scale.
		if (!isPauseMenu) return;
		
		if (isGamePaused) return;
		
		gameTimeScale = Time.timeScale;
		
		Time.timeScale = 0f;
		isGamePaused = true;
		
		GSData.ApplyAudioSettings();
	}
	
	public void UnpauseGameAnim ()
	{
		if (!isPauseMenu) return;
		
		if (!isGamePaused) return;
		
		// Requests are ignored while the current layer-0 animation has not yet run once to its
		// end, for example while MenuMainIn is still playing.
		if (MMainAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f) return;
		
		MMainAnimator.enabled = true;
		MMainAnimator.Play("MenuMainOut", 0, 0f);
		
		StartCoroutine(UnpauseGameDelay());
	}
	
	IEnumerator UnpauseGameDelay ()
	{
		// Must wait in real time because timeScale is 0 while paused.
		yield return new WaitForSecondsRealtime(0.1f);

		UnpauseGame();
	}
	
	void UnpauseGame ()
	{
		Cursor.lockState = CursorLockMode.Locked;
		
		Time.timeScale = gameTimeScale;
		isGamePaused = false;
		
		// Deactivating runs OnDisable, which stops the music and turns off UI input.
		if (gameObject.activeSelf) gameObject.SetActive(false);
		
		GSData.ApplyAudioSettings();
	}
	
	public void QuitToMenu ()
	{
		// timeScale carries over a scene load, so it is reset here; otherwise the menu scene would
		// open frozen.
		Time.timeScale = 1f;
		
		SceneManager.LoadScene("menu");
	}
	
	public void QuitGame ()
	{
		GSData.SaveAll();
		
		Application.Quit();
	}

	public bool StartButtonActive (string type)
	{
		return true;
	}
}
