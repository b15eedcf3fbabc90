/*
 * Holds the player's audio, video and gameplay settings and their control binding overrides as a
 * ScriptableObject, and pushes them into the audio mixer, screen, quality settings, main camera,
 * URP asset and post-processing profile. LoadAll reads the general JSON file and then the controls
 * JSON file, both under the persistent data path, and SaveAll writes them in the same order.
 * General settings are copied field by field between the live fields and the private GenData
 * mirror. Only bindings that differ from their defaults are written to the controls file, keyed by
 * binding id. The Apply methods read only the live fields, so they see loaded values only when
 * called after LoadAll.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;


[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/GameSettings", order = 1)]
public class GameSettings : ScriptableObject
{
	/// <summary>
	/// Runtime-only state: these fields are zeroed in Awake and never written to either settings
	/// file.
	/// </summary>
	public int _GameMode;
	public int _Season;

	public AudioMixer a_Mixer;
	/// <summary>
	/// These settings are declared here but are saved and loaded with the fields at the bottom of
	/// the class.
	/// </summary>
	public bool aMute;
	public int aMusType;

	public ScriptableObject PostFXVol;
	public VolumeProfile PostFXProfile;
	/// <summary>
	/// ApplyVideoPostFXSettings writes the MSAA sample count into this asset, so the change reaches
	/// every camera rendered with it.
	/// </summary>
	public UniversalRenderPipelineAsset urpa;
	public bool vFPSCounter;
	public int vFSAA;
	public float vMotionBlur;
	public float vGamma;
	public float vContrast;
	public float vSaturation;

	public float mHudSlant;
	public float mDmgSlomo;
	public int mLastHSTable;
	
	private void Awake()
	{
		this._GameMode = 0;
		this._Season = 0;
		this.mLastHSTable = 0;
	}

	/// <summary>
	/// Serializable mirror of the persisted fields. Its vResX and vResY initializers read the
	/// current display size instead of the class's 1920x1080 defaults.
	/// </summary>
	[Serializable]
	private class GenData
	{	public float GameVersion = 1.0f;
		public bool  FirstPlay = true;
		public float aVolMain = 75.0f;
		public float aVolSfx = 100.0f;
		public float aVolMus = 90.0f;
		public bool aMute;
		public int aMusType;
		public int vResX = Display.main.systemWidth;
		public int vResY = Display.main.systemHeight;
		public int vFullscreen = 2;
		public int vFPS = 120;
		public bool vFPSCounter;
		public int vVSyncCount = 1;
		public int vFSAA;
		public float vMotionBlur;
		public float vGamma;
		public float vContrast;
		public float vSaturation;
		public bool mLaserAim = true;
		public bool mShowHud = true;
		public float mHudSize = 1.0f;
		public float mHudSlant;
		public bool mPowPop = true;
		public float mDmgSlomo;
		public float mScreenshakeGain = 1.0f;
		public float mGCamSmooth = 0.5f;
	}

	/// <summary>
	/// Resets every persisted field to the same defaults GenData uses. It leaves _GameMode, _Season
	/// and mLastHSTable alone.
	/// </summary>
	public void Init()
	{
		this.GameVersion = 1.0f;
		this.FirstPlay = true;
		this.aVolMain = 75.0f;
		this.aVolSfx = 100.0f;
		this.aVolMus = 90.0f;
		this.aMute = false;
		this.aMusType = 0;
		this.vResX = Display.main.systemWidth;
		this.vResY = Display.main.systemHeight;
		this.vFullscreen = 2;
		this.vFPS = 120;
		this.vFPSCounter = false;
		this.vVSyncCount = 1;
		this.vFSAA = 0;
		this.vMotionBlur = 0.0f;
		this.vGamma = 0.0f;
		this.vContrast = 0.0f;
		this.vSaturation = 0.0f;
		this.mLaserAim = true;
		this.mShowHud = true;
		this.mHudSize = 1.0f;
		this.mHudSlant = 0.0f;
		this.mPowPop = true;
		this.mDmgSlomo = 0.0f;
		this.mScreenshakeGain = 1.0f;
		this.mGCamSmooth = 0.5f;
	}

	private void LoadGen()
	{
		// Resetting first means a missing file, malformed JSON or a null result leaves defaults in
		// place rather than stale values.
		Init();

		if (File.Exists(Application.persistentDataPath + CGENfile))
		{
			GenData sett;
			try
			{
				sett = JsonUtility.FromJson<GenData>(File.ReadAllText(Application.persistentDataPath + CGENfile));
			}
			catch (ArgumentException)
			{
				return;
			}
			if (sett == null)
				return;
			
			GameVersion = sett.GameVersion;
			FirstPlay = sett.FirstPlay;
			aVolMain = sett.aVolMain;
			aVolSfx = sett.aVolSfx;
			aVolMus = sett.aVolMus;
			aMute = sett.aMute;
			aMusType = sett.aMusType;
			vResX = sett.vResX;
			vResY = sett.vResY;
			vFullscreen = sett.vFullscreen;
			vFPS = sett.vFPS;
			vFPSCounter = sett.vFPSCounter;
			vVSyncCount = sett.vVSyncCount;
			vFSAA = sett.vFSAA;
			vMotionBlur = sett.vMotionBlur;
			vGamma = sett.vGamma;
			vContrast = sett.vContrast;
			vSaturation = sett.vSaturation;
			mLaserAim = sett.mLaserAim;
			mShowHud = sett.mShowHud;
			mHudSize = sett.mHudSize;
			mHudSlant = sett.mHudSlant;
			mPowPop = sett.mPowPop;
			mDmgSlomo = sett.mDmgSlomo;
			mScreenshakeGain = sett.mScreenshakeGain;
			mGCamSmooth = sett.mGCamSmooth;

			Debug.Log("GameSettings: GENERAL data loaded!");
		}
	}

	private void SaveGen()
	{
		GenData sett = new GenData();

		sett.GameVersion = this.GameVersion;
		sett.FirstPlay = this.FirstPlay;
		sett.aVolMain = this.aVolMain;
		sett.aVolSfx = this.aVolSfx;
		sett.aVolMus = this.aVolMus;
		sett.aMute = this.aMute;
		sett.aMusType = this.aMusType;
		sett.vResX = this.vResX;
		sett.vResY = this.vResY;
		sett.vFullscreen = this.vFullscreen;
		sett.vFPS = this.vFPS;
		sett.vFPSCounter = this.vFPSCounter;
		sett.vVSyncCount = this.vVSyncCount;
		sett.vFSAA = this.vFSAA;
		sett.vMotionBlur = this.vMotionBlur;
		sett.vGamma = this.vGamma;
		sett.vContrast = this.vContrast;
		sett.vSaturation = this.vSaturation;
		sett.mLaserAim = this.mLaserAim;
		sett.mShowHud = this.mShowHud;
		sett.mHudSize = this.mHudSize;
		sett.mHudSlant = this.mHudSlant;
		sett.mPowPop = this.mPowPop;
		sett.mDmgSlomo = this.mDmgSlomo;
		sett.mScreenshakeGain = this.mScreenshakeGain;
		sett.mGCamSmooth = this.mGCamSmooth;

		// The constant begins with "/", so plain concatenation gives a path inside
		// persistentDataPath. The file is overwritten whole.
		File.WriteAllText(Application.persistentDataPath + CGENfile, JsonUtility.ToJson(sett));
		
		Debug.Log("GameSettings: GENERAL data saved!");
    }

	/// <summary>
	/// If the file is absent nothing changes, and any overrides already applied stay in place.
	/// </summary>
	private void LoadCtrl()
	{
		if(File.Exists(Application.persistentDataPath + CCTRLfile))
		{
			var playerMap = InputActions.FindActionMap("Player", false);
			// The Player map stays disabled while overrides are applied and is re-enabled on every
			// return path after this point.
			playerMap.Disable();

			CtrlBindingWrapperClass data;
			try
			{
				data = JsonUtility.FromJson(File.ReadAllText(Application.persistentDataPath + CCTRLfile), typeof(CtrlBindingWrapperClass)) as CtrlBindingWrapperClass;
			}
			catch (ArgumentException)
			{
				playerMap.Enable();
				return;
			}
			if (data == null)
			{
				playerMap.Enable();
				return;
			}

			// Each saved id must be a valid Guid string that appears only once, because new Guid
			// and Dictionary.Add throw otherwise.
			var idPath = new Dictionary<Guid, String>();
			var idProc = new Dictionary<Guid, String>();		
			foreach (var datum in data.bindingList)
			{
				idPath.Add(new Guid(datum.id), datum.path);
				idProc.Add(new Guid(datum.id), datum.processors);
			}
			
			foreach (var map in this.InputActions.actionMaps)
			{
				for (int i = 0; i < map.bindings.Count; i++)
				{
					// The new override starts from the binding's current override, so bindings
					// missing from the file keep whatever override they had.
					InputBinding newBinding = new InputBinding();
					newBinding.overridePath = map.bindings[i].overridePath;
					newBinding.overrideProcessors = map.bindings[i].overrideProcessors;
	
					// A saved path equal to the default path does not replace the current
					// override. For example, a saved "<Keyboard>/e" over a default
					// "<Keyboard>/space" becomes the override.
					if (idPath.TryGetValue(map.bindings[i].id, out string newPath))
						if (newPath != map.bindings[i].path)
							newBinding.overridePath = newPath;	
					if (idProc.TryGetValue(map.bindings[i].id, out string newProc))
						if (newProc != map.bindings[i].processors)
							newBinding.overrideProcessors = newProc;

					map.ApplyBindingOverride(i, newBinding);
				}
			}
			playerMap.Enable();

			Debug.Log("GameSettings: CONTROLS data loaded!");
		}
	}

	private void SaveCtrl()
	{
		var data = new CtrlBindingWrapperClass();
			
		foreach (var map in this.InputActions.actionMaps)
		{
			foreach(var binding in map.bindings)
			{
				// effectivePath is the override if set, else the default path. A binding rebound
				// and later restored to its default therefore drops out of the file on the next
				// save.
				if(binding.effectivePath != binding.path || binding.effectiveProcessors != binding.processors)
					data.bindingList.Add(new CtrlBindingData(binding.id.ToString(), binding.effectivePath, binding.effectiveProcessors));
			}
		}
		
		File.WriteAllText(Application.persistentDataPath + CCTRLfile, JsonUtility.ToJson(data));
		
		Debug.Log("GameSettings: CONTROLS data saved!");
    }

	public void LoadAll()
	{
		LoadGen();
		LoadCtrl();
	}

	public void SaveAll()
	{
		SaveGen();
		SaveCtrl();
	}

	public void ApplyAudioSettings()
	{
		// Converts a 0–100 slider to decibels as 20·log10(v/100). For example, 100 gives 0 dB and
		// 75 gives about -2.5 dB. Exactly 0 uses the -80 dB floor because log10(0) is negative
		// infinity.
		float audiovMain = (this.aVolMain == 0.0f) ? -80.0f : 20.0f * Mathf.Log10(this.aVolMain / 100.0f);
		// SFX is also silenced whenever Time.timeScale is zero or below.
		float audiovSfx =  (this.aVolSfx == 0.0f || Time.timeScale <= 0.0f) ? -80.0f : 20.0f * Mathf.Log10(this.aVolSfx / 100.0f);
		float audiovMus =  (this.aVolMus == 0.0f) ? -80.0f : 20.0f * Mathf.Log10(this.aVolMus / 100.0f);

		// Mute overrides all three levels. The names must match parameters exposed by the mixer
		// asset.
		if (this.aMute) {audiovMain = -80.0f; audiovSfx = -80.0f; audiovMus = -80.0f;}
		this.a_Mixer.SetFloat("volMaster", audiovMain);
		this.a_Mixer.SetFloat("volSFX", audiovSfx);
		this.a_Mixer.SetFloat("volMusic", audiovMus);
	}

	public void ApplyVideoSettings()
	{
		// vFullscreen indexes this array: 0 is windowed, 1 is fullscreen window and 2 is
		// exclusive. The clamp maps 5 to exclusive and -1 to windowed.
		FullScreenMode[] res = {FullScreenMode.Windowed, FullScreenMode.FullScreenWindow, FullScreenMode.ExclusiveFullScreen};
		Screen.SetResolution(this.vResX, this.vResY, res[Mathf.Clamp(vFullscreen, 0, res.Length - 1)]);
		// vFPS takes effect only when vVSyncCount is 0. Otherwise the frame-rate cap is raised to
		// 999.
		Application.targetFrameRate = this.vVSyncCount > 0 ? 999 : this.vFPS;
		QualitySettings.vSyncCount = this.vVSyncCount;
	}

	public void ApplyVideoPostFXSettings()
	{
    	Camera cam = Camera.main;
		if (cam)
		{
			// Mode 0 is no AA, 1 is FXAA and 2 is SMAA. Modes 3–5 turn post-process AA off and set
			// MSAA to 2, 4 or 8 samples. Any other value falls back to no AA.
			switch (this.vFSAA)
			{
				case 0:
					cam.GetUniversalAdditionalCameraData().antialiasing = AntialiasingMode.None; this.urpa.msaaSampleCount = 0;
					break;
				case 1:
					cam.GetUniversalAdditionalCameraData().antialiasing = AntialiasingMode.FastApproximateAntialiasing; this.urpa.msaaSampleCount = 0;
					break;
				case 2:
					cam.GetUniversalAdditionalCameraData().antialiasing = AntialiasingMode.SubpixelMorphologicalAntiAliasing; this.urpa.msaaSampleCount = 0;
					break;
				case 3:
					cam.GetUniversalAdditionalCameraData().antialiasing = AntialiasingMode.None; this.urpa.msaaSampleCount = 2;
					break;
				case 4:
					cam.GetUniversalAdditionalCameraData().antialiasing = AntialiasingMode.None; this.urpa.msaaSampleCount = 4;
					break;
				case 5:
					cam.GetUniversalAdditionalCameraData().antialiasing = AntialiasingMode.None; this.urpa.msaaSampleCount = 8;
					break;
				default:
					cam.GetUniversalAdditionalCameraData().antialiasing = AntialiasingMode.None; this.urpa.msaaSampleCount = 0;
					break;
			}

    	}

		// This block runs even without a main camera. TryGet leaves the variable null when the
		// profile lacks that override, hence the checks.
		LiftGammaGain l = null;		
		ColorAdjustments c = null;
		
		this.PostFXProfile.TryGet(out l);
		this.PostFXProfile.TryGet(out c);

		if (l)
			l.gamma.value = new Vector4(l.gamma.value.x, l.gamma.value.y, l.gamma.value.z, vGamma);
		if (c)
		{	
			c.contrast.value = this.vContrast;
			c.saturation.value = this.vSaturation;
		}
	}

	public void ApplyAllSettings()
	{
		ApplyAudioSettings();

		ApplyVideoSettings();

		ApplyVideoPostFXSettings();
	}



	/// <summary>
	/// Wrapper object holding the list of saved binding records for the controls file.
	/// </summary>
	[Serializable]
	private class CtrlBindingWrapperClass
	{
		public List<CtrlBindingData> bindingList = new List<CtrlBindingData>();
	}
	
	[Serializable]
	private struct CtrlBindingData
	{
		/// <summary>
		/// The id is kept as a Guid string, and LoadCtrl parses it back with new Guid.
		/// </summary>
		public string id;
		public string path;
		public string processors;		

		public CtrlBindingData(string bindingId, string bindingPath, string bindingProcessors)
		{
			this.id = bindingId;
			this.path = bindingPath;
			this.processors = bindingProcessors;
		}
	}
	
	private const string CGENfile = "/SGen.dat";
	private const string CCTRLfile = "/SCtrl.dat";

	public InputActionAsset InputActions;

	/// <summary>
	/// Persisted fields. Their defaults match Init, except resolution, which Init takes from the
	/// display.
	/// </summary>
	public float GameVersion = 1.0f;
	public bool FirstPlay = true;
	public float aVolMain = 75.0f;
	public float aVolSfx = 100.0f;
	public float aVolMus = 90.0f;
	public int vResX = 1920;
	public int vResY = 1080;
	public int vFullscreen = 2;
	public int vFPS = 120;
	public int vVSyncCount = 1;
	public bool mLaserAim = true;
	public bool mShowHud = true;
	public float mHudSize = 1.0f;
	public bool mPowPop = true;
	public float mScreenshakeGain = 1.0f;
	public float mGCamSmooth = 0.5f;

}
