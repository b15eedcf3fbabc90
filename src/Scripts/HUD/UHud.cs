/*
 * Each LateUpdate, copies score and combo from the SolarController and the player's stats from the
 * Player into HUD text, sliders and a segmented bomb material. Other scripts call its public
 * methods to open the pause and game-over canvases, set temperature and infestation readouts, and
 * play notification, dimension-score and power-up animations. Layout scale, slant and visibility
 * are rebuilt only when GameSettings values differ from the cached copies. OnEnable resets those
 * copies to -1 so the next frame rebuilds. Once playerActive is cleared, the per-frame stat copy
 * stops and shield and combo read as zero.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UHud : MonoBehaviour {
	private bool playerActive = true, showHud = true;
	/// <summary>
	/// Cached GameSettings values, compared each frame so the layout is rebuilt only when a setting
	/// changes.
	/// </summary>
	private float hudSize = -1f, hudSlant = -1f;

	public GameSettings GSData;
	public SolarController sc;
	public Player playerScriptRef;

	// Canvases.
	public Canvas cHud;
	public Canvas cDimScore;

	// Score and temp.
	public GameObject GameStats;

	public TMP_Text txtScore;
	public TMP_Text txtCombo;
	public Slider slCombo;
	public TMP_Text txtTemp;
	public TMP_Text txtSeason;
	
	public Canvas cDimensionHUD;
	public TMP_Text txtSolar;
	public TMP_Text txtInfest;

	// Player stats.
	public GameObject PlayerStats;

	public TMP_Text txtBombs;
	public Image imgBoombSeg;

	public TMP_Text txtShield;
	public Slider slShield;
	public bool slShieldLock = false;
	public Slider slInvul;

	public TMP_Text txtWpn;
	public Slider slWpn;
	public bool slWpnLock;
	public TMP_Text txtSpray;
	public Slider slSpray;

	public TMP_Text txtBoost;
	public Slider slBoost;

	// Notifs.
	public GameObject Notif;
	public TMP_Text txtNotif01;
	public TMP_Text txtNotif02;
	public AudioSource asNotifSFX;

	public TMP_Text txtDimTemp01;
	public TMP_Text txtDimTemp02;

	// Pause and game over menus.
	public Canvas cPause;
	public Canvas cGameOver;

	// HUD and anims.
	public Animator HudAnim;
	public Animator DimAnim;

	// Power-up popups.
	public Canvas cPowPopMain;
	public Canvas[] cPowPop;

	private void OnEnable() {
		playerActive = true;
		showHud = true;
		hudSize = -1f;
		hudSlant = -1f;
		slShieldLock = false;
		slWpnLock = false;

		// Set the maximum range of the sliders based on player variables.
		slShield.maxValue = playerScriptRef.shieldMax;
		slInvul.maxValue = playerScriptRef.invulPowTime;
		slWpn.maxValue = playerScriptRef.firePowPerLevel - 1f;
		slSpray.maxValue = playerScriptRef.fireEXTime;
		slBoost.maxValue = playerScriptRef.boostTime;

		// Set the max bomb segments for the wire HUD.
		imgBoombSeg.material.SetFloat("_SegmentsMax", playerScriptRef.bombsMax);

		// Make sure all power-up popup canvases are inactive.
		foreach (Canvas i in cPowPop) {
			i.gameObject.SetActive(false);
		}

		asNotifSFX.Stop();
	}

	private void LateUpdate() {
		UpdateHUD();
	}

	private void UpdateHUD() {
		// Get any changes in HUD size that we need to update.
		if (hudSize != GSData.mHudSize || hudSlant != GSData.mHudSlant || showHud != GSData.mShowHud) {
			// HUD size.
			hudSize = GSData.mHudSize;
			showHud = GSData.mShowHud;
			// A smaller reference resolution makes the UI larger: hudSize 1.25 gives 1536x864, so
			// elements are drawn 1.25 times bigger.
			cHud.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920f / hudSize, 1080f / hudSize);

			// HUD slant.
			hudSlant = GSData.mHudSlant;

			// Elements: ScoreTemp.
			GameStats.SetActive(showHud);
			// hudSlant runs from 0 to 1; at 0.5 the score group turns 22.5 degrees and narrows to
			// 0.83 width, and the player group mirrors it with a negative angle.
			GameStats.transform.localRotation = Quaternion.Euler(0f, Mathf.Lerp(0f, 45f, hudSlant), 0f);
			GameStats.transform.localScale = new Vector3(Mathf.Lerp(1f, 0.66f, hudSlant), 1f, 1f);

			// Elements: PlayerStats.
			PlayerStats.SetActive(showHud);
			PlayerStats.transform.localRotation = Quaternion.Euler(0f, Mathf.Lerp(0f, -45f, hudSlant), 0f);
			PlayerStats.transform.localScale = new Vector3(Mathf.Lerp(1f, 0.66f, hudSlant), 1f, 1f);

			// Elements: Notif.
			Notif.SetActive(showHud);
			// At full slant the notification rises 340 and moves 450 back. Lerp clamps its factor,
			// so hudSize 2 adds another 75 and any hudSize of 1 or less adds nothing.
			Notif.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(
				0f, Mathf.Lerp(0f, 340f, hudSlant) + Mathf.Lerp(0f, 75f, hudSize - 1f), Mathf.Lerp(0f, 450f, hudSlant)
			);
			Notif.transform.localScale = new Vector3(Mathf.Lerp(1f, 1.6f, hudSlant), Mathf.Lerp(1f, 1.6f, hudSlant), Mathf.Lerp(1f, 1.6f, hudSlant));
		}

		// If the player is inactive, wind stuff down.
		if (!playerActive) {
			slCombo.value = 0f;
			txtCombo.text = "x1.0";

			txtShield.text = "0";
			slShield.value = 0f;
			return;
		}
		
		txtScore.text = sc.score.ToString();
		txtCombo.text = "x" + sc.scoreCombo.ToString("F1");
		slCombo.value = sc.scoreComboTimer;

		if (sc && slCombo.maxValue != sc.scoreComboTime)
			slCombo.maxValue = sc.scoreComboTime;

		txtBombs.text = playerScriptRef.bombs.ToString();
		// The material property is written only when the bomb count differs from it.
		if (imgBoombSeg.material.GetFloat("_Segments") != playerScriptRef.bombs) {
			imgBoombSeg.material.SetFloat("_Segments", playerScriptRef.bombs);
		}
		
		// Get the weapon level.
		int wpnlvl = (int)(playerScriptRef.firePow / playerScriptRef.firePowPerLevel);
		txtWpn.text = "LVL " + (wpnlvl + 1).ToString();
		// While locked, the slider is pinned at its maxValue from OnEnable.
		slWpn.value = (slWpnLock) ? playerScriptRef.firePowPerLevel - 1f :  playerScriptRef.firePow % playerScriptRef.firePowPerLevel;
		
		// Shield status tied to invul status.
		if (playerScriptRef.invulPowOn) {
			txtShield.text = "INVUL";
			slInvul.value = playerScriptRef.invulPowTimer;
			slShield.value = 0f;
		} else {
			txtShield.text = Mathf.RoundToInt(playerScriptRef.shield).ToString();
			slInvul.value = 0f;
			// When locked, the shield slider keeps its last value while the number still updates.
			if (!slShieldLock) { slShield.value = playerScriptRef.shield; }
		}

		// EX stat.
		float spray = Mathf.Clamp(playerScriptRef.fireEXTimer, 0f, 100f);
		txtSpray.text = Mathf.RoundToInt(spray * (100f / playerScriptRef.fireEXTime)).ToString();
		slSpray.value = playerScriptRef.fireEXTimer;

		// Boost stat.
		float boost = Mathf.Clamp(playerScriptRef.boostTimer, 0f, 100f);
		txtBoost.text = Mathf.RoundToInt(boost * (100f / playerScriptRef.boostTime)).ToString();
		slBoost.value = playerScriptRef.boostTimer;
	}

	// Canvases ==========

	public void ShowPauseMenu() {
		// Opens only while the player is active and has shield left, so a dying player cannot
		// pause.
		if (!cPause.gameObject.activeSelf && (playerActive && playerScriptRef.shield > 0f)) {
			cPause.gameObject.SetActive(true);
		}
	}

	// Score and temperature ==========

	public void UpdateTemperature(float temperature, string seasonTxt) {
		// Temperatures of zero or below are replaced with an error label.
		txtTemp.text = temperature.ToString("F1") + "k";
		if (temperature <= 0f)
			txtTemp.text = "[ERROR]";
			
		txtSeason.text = seasonTxt;
	}

	public void UpdateDimensionInfection(bool enable, int solar, float kills, float killGoal) {
		// Only the Canvas component is toggled, and only when its state would change.
		if (enable && !cDimensionHUD.isActiveAndEnabled) { cDimensionHUD.enabled = true; }
		else if (!enable && cDimensionHUD.isActiveAndEnabled) { cDimensionHUD.enabled = false; }

		txtSolar.text = solar.ToString("00");
		// Shows the infestation that remains: 30 kills of a goal of 120 give 100 - 25 = 75%.
		txtInfest.text = Mathf.Clamp(100f - (kills * 100f / killGoal), 0f, 100f).ToString("F0") + "%";
	}

	// Player alive or dead? ==========

	public void InvokeGameOverMenu() {
		playerActive = false;
		// After five seconds, Invoke calls ShowGameOverMenu by name, which opens the game-over
		// canvas if it is not already open.
		Invoke("ShowGameOverMenu", 5f);
	}

	private void ShowGameOverMenu() {
		if (!cGameOver.gameObject.activeSelf) {
			cGameOver.gameObject.SetActive(true);
		}
	}

	// Animations ==========

	public void HUDAnim_NotifPulse(string n01, string n02) {
		txtNotif01.text = n01;
		txtNotif02.text = n02;

		// Two empty strings clear both lines without playing the pulse or the sound.
		if (n01.Length + n02.Length <= 0) return;
		
		txtNotif01.enabled = true;
		txtNotif02.enabled = true;
		HudAnim.Play("HUD_NotifPulse", 1, 0f);

		// Play a notif noonz!
		if (showHud)
			asNotifSFX.Play();
	}

	public void HUDAnim_DimScore(float curTemp, float bonusTemp, bool activate) {
		// Thousands.
		string[] curArr = (curTemp / 1000f).ToString("000.00").Split('.');
		string[] bonusArr = (bonusTemp / 1000f).ToString("000.00").Split('.');

		// Font fix.
		if (curArr.Length == 2) {
			// The mspace tags give each digit the same width so the numbers do not jitter as they
			// change.
			txtDimTemp01.text = "<mspace=0.85em>" + curArr[0] + "</mspace>" + "." + "<mspace=0.85em>" + curArr[1] + "</mspace>" + "k";
		} else {
			txtDimTemp01.text = (curTemp / 1000f).ToString("000.00") + "k";
		}

		if (bonusArr.Length == 2) {
			txtDimTemp02.text = "<mspace=0.85em>" + bonusArr[0] + "</mspace>" + "." + "<mspace=0.85em>" + bonusArr[1] + "</mspace>" + "k";
		} else {
			txtDimTemp02.text = (bonusTemp / 1000f).ToString("000.00") + "k";
		}

		if (activate)
			DimAnim.Play("DimScore_Start", 0, 0f);
	}

	public void HUDAnim_DimScoreEnd() {
		DimAnim.Play("DimScore_End", 0, 0f);
	}

	/// <summary>
	/// type indexes every array below and must be 0 to 4: bomb, shield, invul, weapon up, weapon
	/// down. UpdateHUD runs first so the pulsing text already shows the new value.
	/// </summary>
	public void HUDAnim_PowNotif(int type) {
		// Update the HUD values.
		UpdateHUD();

		string[] strPowPulse = { "HUD_BombPulse", "HUD_ShieldPulse", "HUD_ShieldPulse", "HUD_WpnPulse", "HUD_WpnShake" };
		int[] layer = { 2, 3, 3, 4, 4 };

		// Shields.
		if (type == 1 || type == 2)
			txtShield.transform.SetAsLastSibling();
		// Weapons.
		else if (type == 3 || type == 4)
			txtWpn.transform.SetAsLastSibling();

		HudAnim.Play(strPowPulse[type], layer[type], 0f);

		// The pulse plays either way; the popup over the player appears only when the mPowPop
		// setting is on.
		if (!GSData.mPowPop) return;

		// Popup anim and position.
		string[] strPOPupAnim = { "HUD_PowPop_Bomb", "HUD_PowPop_Shield", "HUD_PowPop_Invul", "HUD_PowPop_WpnUp", "HUD_PowPop_WpnDown" };
		int[] layerPUP = { 5, 6, 7, 8, 9 };

		cPowPop[type].transform.SetAsLastSibling();

		// Hack: Screen position to Canvas local position....
		RectTransformUtility.ScreenPointToLocalPointInRectangle(cPowPopMain.transform as RectTransform, Camera.main.WorldToScreenPoint(playerScriptRef.gameObject.transform.position), cPowPopMain.worldCamera, out Vector2 mPosPUP);
		cPowPop[type].transform.position = cPowPopMain.transform.TransformPoint(mPosPUP);		// ...and back to world.

		HudAnim.Play(strPOPupAnim[type], layerPUP[type], 0f);
	}

	// Extra functions ==========

	public void showHUD(bool show) {
		// Toggles only the Canvas component; UpdateHUD keeps writing values while it is hidden.
		cHud.enabled = show;
	}

	public void LockShield(bool on) {
		slShieldLock = on;
	}

	public void LockWpn(bool on) {
		slWpnLock = on;
	}
}
