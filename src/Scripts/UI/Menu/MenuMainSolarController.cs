/*
 * Sets up the animated background behind the main menu and a rotating gallery. Each enable closes
 * the gallery, slows time to 1 percent, picks a random skybox and shows one randomly chosen scene
 * object. StartGallery hides every scene and shows one gallery entry at a time, which Update
 * spins. selectedScene is remembered, so EndGallery returns to the same scene.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;

// Controls the background scene solars during Main Menu

public class MenuMainSolarController : MonoBehaviour
{
	public GameObject skyStruct;
	public Material[] skyboxes;
	public GameObject[] scenes;

	public GameObject gallery;
	public GameObject[] galleryEntry;
	public GameObject galleryRotator;
	
	private int selectedScene;
	/// <summary>
	/// -1 means no entry is shown, so the first SelectGalleryEntry(0) passes the duplicate check.
	/// </summary>
	private int selectedGallery = -1;
	
	void OnEnable ()
	{
		EndGallery();
	
		SetupMenuSolar();
	}

	void Update () 
	{
		if (galleryRotator.activeSelf)
		{
			// -1600 degrees per scaled second; with timeScale at 0.01 from SetupMenuSolar that is
			// about 16 degrees per real second.
			galleryRotator.transform.RotateAround(galleryRotator.transform.position, galleryRotator.transform.up, -40f * 40f * Time.deltaTime); 
		}
	}
	
	IEnumerator CycleScenes ()
	{
		int cycleScene = 0;
		
		while (true)
		{
			SelectSolarScene(cycleScene);
		
			yield return new WaitForSecondsRealtime(5f);
			
			cycleScene++;
			
			// Wraps back to 0 after the last scene, so the cycle repeats every 5 real seconds per
			// scene.
			if (cycleScene >= scenes.Length) cycleScene = 0;
		}
	}

	void SetupMenuSolar ()
	{
		Time.timeScale = 0.01f;
		
		Camera.main.GetComponent<Skybox>().material = skyboxes[Random.Range(0, skyboxes.Length)];
		
		// Switching off and on again re-runs the enable callbacks of skyStruct and its children.
		skyStruct.SetActive(false);
		skyStruct.SetActive(true);
		
		selectedScene = Random.Range(0, scenes.Length);
		
		SelectSolarScene(selectedScene);
	}
	
	void SelectSolarScene (int num)
	{
		for (int i = 0; i < scenes.Length; i++)
		{
			// An index of -1 matches no scene, so every scene is hidden; StartGallery relies on
			// this.
			scenes[i].SetActive(i == num);
		}
	}
	
	public void StartGallery ()
	{
		selectedGallery = -1;
		
		galleryRotator.transform.localRotation = Quaternion.Euler(0, -90, 0);
			
		SelectSolarScene(-1);
	
		gallery.SetActive(true);
		
		SelectGalleryEntry(0);
	}
	
	public void EndGallery ()
	{
		gallery.SetActive(false);
		
		SelectSolarScene(selectedScene);
		
		selectedGallery = -1;
	}
	
	public void SelectGalleryEntry (int num)
	{
		// Selecting the entry already shown does nothing, so its rotation is not reset.
		if (num == selectedGallery) return;
		
		galleryRotator.transform.localRotation = Quaternion.Euler(0, -90, 0);
	
		for (int i = 0; i < galleryEntry.Length; i++)
		{
			galleryEntry[i].SetActive(i == num);
		}
		
		selectedGallery = num;
	}
}
