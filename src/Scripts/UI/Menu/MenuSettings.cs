/*
 * Binds the settings widgets to the GSData settings object. StartOptionsMenu turns off the Player
 * action map so gameplay input stops, then SetMenuValues copies stored values into the widgets
 * with isSetup raised, so the change callbacks those assignments fire return early. Each setter
 * writes one field; audio and video setters apply it at once, while misc setters only store it.
 * Several sliders hold scaled values, multiplied here and divided back in the setter.
 * EndOptionsMenu saves everything and turns the Player map back on.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.UI;

#pragma warning disable 0649

// Controls the Settings menus

public class MenuSettings : MonoBehaviour
{
	public GameSettings GSData;
	
	/// <summary>
	/// True only while SetMenuValues runs, so callbacks fired by its value assignments leave GSData
	/// unchanged.
	/// </summary>
	bool isSetup;
	
	public Slider a_SliderMain;
	public Slider a_SliderSFX;
	public Slider a_SliderMus;
	public Toggle a_ToggleMute;
	public TMP_Dropdown a_DropMusType;
	
	public TMP_Dropdown v_DropResolutions;
	public TMP_Dropdown v_DropDisplayMode;
	public TMP_Dropdown v_DropVSync;
	public Slider v_SliderFPS;
	public Toggle v_ToggleFPSCounter;
	public TMP_Dropdown v_DropFSAA;
	public Slider v_SliderMotionBlur;
	public Slider v_SliderGamma;
	public Slider v_SliderContrast;
	public Slider v_SliderSaturation;
	
	public InputActionAsset InputActions;
	private InputActionMap playerActionMap;
	
	public Toggle m_ToggleLaserAim;
	public Toggle m_ToggleShowHud;
	public Slider m_SliderHudSize;
	public Slider m_SliderHudSlant;
	public Toggle m_TogglePowPop;
	public Slider m_SliderDmgSlomo;
	public Slider m_SliderScreenshake;
	public Slider m_SliderCamSmooth;
	
	/// <summary>
	/// One entry per distinct width and height, in the same order as the dropdown options, so a
	/// dropdown index picks its resolution in SetResolution.
	/// </summary>
	List<Resolution> resolutions = new List<Resolution>();
	
	public void StartOptionsMenu ()
	{
		playerActionMap = InputActions.FindActionMap("Player");
		playerActionMap.Disable();
	
		SetMenuValues();
	}
	
	public void SetMenuValues ()
	{
		isSetup = true;
	
		a_SliderMain.value = GSData.aVolMain;
		a_SliderSFX.value = GSData.aVolSfx;
		a_SliderMus.value = GSData.aVolMus;
		a_ToggleMute.isOn = GSData.aMute;
		a_DropMusType.value = GSData.aMusType;
		a_DropMusType.RefreshShownValue();
		
		List<string> options = new List<string>();
		int selectedResIdx = 0;
		
		//get supported resolutions
		for (int i = 0; i < Screen.resolutions.Length; i++)
		{
			bool isNew = true;
			
			Resolution newRes = Screen.resolutions[i];
			
			// Refresh rate is ignored here, so only the first listed mode for each size is kept;
			// the list also persists between calls, so reopening the menu adds no repeats.
			foreach (Resolution r in resolutions)
			{
				if (newRes.width == r.width && newRes.height == r.height)
				{
					isNew = false;
				}
			}
		
			if (isNew)
			{
				resolutions.Add(newRes);
			}
		}
		
		for (int i = 0; i < resolutions.Count; i++)
		{
			options.Add(resolutions[i].width.ToString() + "x" + resolutions[i].height.ToString());
		
			// selectedResIdx stays 0 when the current screen size is not in the list.
			if (Screen.width == resolutions[i].width)
			{
				if (Screen.height == resolutions[i].height)
				{
					selectedResIdx = i;
				}
			}
		}
		
		v_DropResolutions.ClearOptions();
		v_DropResolutions.AddOptions(options);
		v_DropResolutions.value = selectedResIdx;
		v_DropResolutions.RefreshShownValue();
		
		v_DropDisplayMode.value = GSData.vFullscreen;
		v_DropDisplayMode.RefreshShownValue();
		
		v_DropVSync.value = GSData.vVSyncCount;
		v_DropVSync.RefreshShownValue();
		v_SliderFPS.value = GSData.vFPS;
		v_ToggleFPSCounter.isOn = GSData.vFPSCounter;
		
		v_DropFSAA.value = GSData.vFSAA;
		v_DropFSAA.RefreshShownValue();
		
		v_SliderMotionBlur.value = GSData.vMotionBlur;
		// Gamma is stored as a fraction and shown times 100: 1.2 shows as 120, and SetGamma
		// divides by 100 again.
		v_SliderGamma.value = GSData.vGamma * 100f;
		v_SliderContrast.value = GSData.vContrast;
		v_SliderSaturation.value = GSData.vSaturation;
		
		m_ToggleLaserAim.isOn = GSData.mLaserAim;
		m_ToggleShowHud.isOn = GSData.mShowHud;
		// Each factor here is undone by the matching setter: a HUD size of 0.5 shows as 10 and
		// slider 10 / 20 gives 0.5 back.
		m_SliderHudSize.value = GSData.mHudSize * 20f;
		m_SliderHudSlant.value = GSData.mHudSlant * 10f;
		m_TogglePowPop.isOn = GSData.mPowPop;
		m_SliderDmgSlomo.value = GSData.mDmgSlomo * 10f;
		m_SliderScreenshake.value = GSData.mScreenshakeGain * 10f;
		m_SliderCamSmooth.value = GSData.mGCamSmooth * 10f;

		isSetup = false;
	}

	#region Audio
	public void SetVolumeMain (float vol)
	{
		if (isSetup) return;

		GSData.aVolMain = vol;
		GSData.ApplyAudioSettings();
	}
	
	public void SetVolumeSFX (float vol)
	{
		if (isSetup) return;

		GSData.aVolSfx = vol;
		GSData.ApplyAudioSettings();
	}
	
	public void SetVolumeMus (float vol)
	{
		if (isSetup) return;

		GSData.aVolMus = vol;
		GSData.ApplyAudioSettings();
	}
	
	public void SetAudioMute (bool mute)
	{
		if (isSetup) return;

		GSData.aMute = mute;
		GSData.ApplyAudioSettings();
	}
	
	public void SetMusicType (int type)
	{
		if (isSetup) return;

		GSData.aMusType = type;
		GSData.ApplyAudioSettings();
	}
	#endregion

	#region Video
	public void SetResolution (int resIdx)
	{
		if (isSetup) return;

		// resIdx indexes the list built by SetMenuValues, so that method must have run before the
		// dropdown is used.
		Resolution res = resolutions[resIdx];
		GSData.vResX = res.width;
		GSData.vResY = res.height;
		
		GSData.ApplyVideoSettings();
	}
	
	public void SetFullscreen (int mode)
	{
		if (isSetup) return;

		GSData.vFullscreen = mode;
		GSData.ApplyVideoSettings();
	}
	
	public void SetVSync (int vSyncCount)
	{
		if (isSetup) return;

		GSData.vVSyncCount = vSyncCount;
		
		// With VSync on the cap is 999, so the vertical sync count sets the pace; with it off, for
		// example vFPS 60 gives a target of 60.
		Application.targetFrameRate = (GSData.vVSyncCount > 0) ? 999 : GSData.vFPS;
		QualitySettings.vSyncCount = GSData.vVSyncCount;
	}
	
	public void SetTargetFPS (float fps) 
	{
		if (isSetup) return;

		// The cast truncates, so a slider value of 59.9 is stored as 59.
		GSData.vFPS = (int)fps;
		
		Application.targetFrameRate = (GSData.vVSyncCount > 0) ? 999 : GSData.vFPS;
	}
	
	public void SetFPSCounter (bool showFPS) 
	{
		if (isSetup) return;

		GSData.vFPSCounter = showFPS;
	}
	
	public void SetFSAA (int mode)
	{
		if (isSetup) return;

		GSData.vFSAA = mode;
		GSData.ApplyVideoPostFXSettings();
	}
	
	public void SetMotionBlur (float amount)
	{
		if (isSetup) return;

		GSData.vMotionBlur = amount;
		GSData.ApplyVideoPostFXSettings();
	}
	
	public void SetGamma (float amount)
	{
		if (isSetup) return;

		GSData.vGamma = amount / 100f;
		GSData.ApplyVideoPostFXSettings();
	}
	
	public void SetContrast (float amount)
	{
		if (isSetup) return;

		GSData.vContrast = amount;
		GSData.ApplyVideoPostFXSettings();
	}
	
	public void SetSaturation (float amount)
	{
		if (isSetup) return;

		GSData.vSaturation = amount;
		GSData.ApplyVideoPostFXSettings();
	}
	#endregion

	#region Misc
	public void SetLaserAim (bool on)
	{
		if (isSetup) return;

		// Misc options are only stored; nothing is applied here.
		GSData.mLaserAim = on;
	}
	
	public void SetShowHud (bool on)
	{
		if (isSetup) return;

		GSData.mShowHud = on;
	}
	
	public void SetHudSize (float amount)
	{
		if (isSetup) return;

		GSData.mHudSize = amount / 20f;
	}
	
	public void SetHudSlant (float amount)
	{
		if (isSetup) return;

		GSData.mHudSlant = amount / 10f;
	}
	
	public void SetPowPop (bool on)
	{
		if (isSetup) return;

		GSData.mPowPop = on;
	}
	
	public void SetDmgSlomo (float amount)
	{
		if (isSetup) return;

		GSData.mDmgSlomo = amount / 10f;
	}
	
	public void SetScreenshakeGain (float amount)
	{
		if (isSetup) return;

		GSData.mScreenshakeGain = amount / 10f;
	}
	
	public void SetCamSmooth (float amount)
	{
		if (isSetup) return;

		GSData.mGCamSmooth = amount / 10f;
	}
	#endregion
	
	public void EndOptionsMenu ()
	{
		GSData.SaveAll();
		
		// playerActionMap is null if StartOptionsMenu never ran.
		if (playerActionMap != null) playerActionMap.Enable();
	}
}
