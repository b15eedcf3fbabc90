using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using TMPro;

/// <summary>
/// Art capture tool. It shows one entry of scenes at a time; Jump takes a screenshot, Boost runs
/// the batch capture and MoveX steps through scenes.
/// </summary>
public class imgCreatorController : MonoBehaviour
{
    //Settings
    public GameSettings GSData;
    public bool renderSkystruct = true;
    public int scene;
    public int season;
    public float timeScale;

    //Components
    public GameObject skyStruct;
    public Material[] skyboxes;
    public GameObject[] scenes;
    public GameObject[] titles;
    public int[] sceneSpecTitle;    //if a valid title index, apply title of same number for wallpaper version
    public int[] sceneSpecSeason;   //if not -1, override solar scene setup settings

    //Input
    InputSettings _input;

    //Post FX
    public VolumeProfile PostFXProfile;
    UniversalRenderPipelineAsset pipelineAsset;

    void OnEnable()
    {
        SetupMenuSolar();

        // Created once and reused across enable cycles.
        if (_input == null) _input = new InputSettings();
        _input.Player.Enable();
    }

    void Update()
    {
        if(_input.Player.Jump.triggered)
        {
            // The value check limits this to the press, not the release.
            if(_input.Player.Jump.ReadValue<float>() == 1f)
            {
                // The name holds the scene name and current resolution. A repeat capture at the
                // same size overwrites the file.
                ScreenCapture.CaptureScreenshot("DDGD_" + scenes[scene].name + "_" + Screen.width.ToString() + "x" + Screen.height.ToString() + ".png");
            }
        }

        if (_input.Player.Boost.triggered)
        {
            if (_input.Player.Boost.ReadValue<float>() == 1f)
            {
                StartCoroutine(MakeArtAndWallpapers());
            }
        }

        if (_input.Player.MoveX.triggered)
        {
            if (_input.Player.MoveX.ReadValue<float>() >= 1f)
            {
                scene++;
            }
            else if (_input.Player.MoveX.ReadValue<float>() <= -1f)
            {
                scene--;
            }
            // Stops at either end rather than wrapping.
            scene = Mathf.Clamp(scene, 0, (scenes.Length - 1));

            SelectSolarScene(scene);
        }
    }

    void SetupMenuSolar()
    {
        // Time.timeScale is global and affects every script in the scene.
        Time.timeScale = timeScale;
        // season is clamped into the skybox range, so a negative value picks the first skybox.
        Camera.main.GetComponent<Skybox>().material = skyboxes[Mathf.Clamp(season, 0, (skyboxes.Length - 1))];

        // Off then on so the object's enable logic reruns even if it was already active.
        skyStruct.SetActive(false);
        skyStruct.SetActive(renderSkystruct);

        SelectSolarScene(scene);
    }

    void SelectSolarScene(int num)
    {
        //Activate Scene
        for (int i = 0; i < scenes.Length; i++) { scenes[i].SetActive(i == num); }

        //Settings
        if (sceneSpecSeason[num] > -1)
        {
            Camera.main.GetComponent<Skybox>().material = skyboxes[Mathf.Clamp(sceneSpecSeason[num], 0, (skyboxes.Length - 1))];
        }
    }

    /// <summary>
    /// Captures scenes 1 through Length-2 at presets 12 and 13, plus titled copies, then a cover
    /// with scene 11 and a title shot with scene 12. It needs at least 13 scenes and 2 titles.
    /// Realtime waits keep it running when timeScale is 0.
    /// </summary>
    IEnumerator MakeArtAndWallpapers()
    {
        //loop Art and Wallpapers
        for (int i = 1; i < (scenes.Length - 1); i++)
        {
            // Stops the previous scene's title from appearing in this scene's art shots.
            for (int t = 0; t < titles.Length; t++) { titles[t].SetActive(false); };       //Deactivate all titles
            SetEditorRes(12);
            yield return new WaitForSecondsRealtime(0.1f);                            //Change editor setting - needed to delay screen res change

            SelectSolarScene(i);
            yield return new WaitForSecondsRealtime(0.1f);                            //Select scene

            ScreenCapture.CaptureScreenshot("DDGD_Art" + i.ToString("00") + "_" + Screen.width.ToString() + "x" + Screen.height.ToString() + ".png");    //Art screenshot
            yield return new WaitForSecondsRealtime(0.5f);                            //Let frame pass

            SetEditorRes(13);
            yield return new WaitForSecondsRealtime(0.1f);                            //Change editor setting - needed to delay screen res change

            // Same name pattern as the first shot, so the two files differ only if the resolution
            // changed in between.
            ScreenCapture.CaptureScreenshot("DDGD_Art" + i.ToString("00") + "_" + Screen.width.ToString() + "x" + Screen.height.ToString() + ".png");     //Art screenshot
            yield return new WaitForSecondsRealtime(0.5f);                            //Let frame pass

            //Title version
            if ((sceneSpecTitle[i] >= 0) && (sceneSpecTitle[i] < titles.Length))
            {
                SetEditorRes(12);
                yield return new WaitForSecondsRealtime(0.1f);                        //Change editor setting - needed to delay screen res change

                titles[sceneSpecTitle[i]].SetActive(true);                                              //Activate title
                ScreenCapture.CaptureScreenshot("DDGD_Wp" + i.ToString("00") + "_" + Screen.width.ToString() + "x" + Screen.height.ToString() + ".png");    //Wallpaper screenshot
                yield return new WaitForSecondsRealtime(0.5f);                        //Let frame pass

                SetEditorRes(13);
                yield return new WaitForSecondsRealtime(0.1f);                        //Change editor setting - needed to delay screen res change

                titles[sceneSpecTitle[i]].SetActive(true);                                              //Activate title
                ScreenCapture.CaptureScreenshot("DDGD_Wp" + i.ToString("00") + "_" + Screen.width.ToString() + "x" + Screen.height.ToString() + ".png");     //Wallpaper screenshot
                yield return new WaitForSecondsRealtime(0.5f);                        //Let frame pass
            }

            yield return new WaitForSecondsRealtime(0.1f);                            //Let frame pass
        }

        //Steam Cover
        SetEditorRes(14);
        yield return new WaitForSecondsRealtime(0.1f);                                    //Change editor setting - needed to delay screen res change
        SelectSolarScene(11);
        yield return new WaitForSecondsRealtime(0.1f);                                    //Select scene
        titles[0].SetActive(false);
        titles[1].SetActive(true);
        yield return new WaitForSecondsRealtime(0.1f);                                    //Let frame pass
        ScreenCapture.CaptureScreenshot("DDGD_Cover_" + Screen.width.ToString() + "x" + Screen.height.ToString() + ".png");    //Art screenshot
        yield return new WaitForSecondsRealtime(0.5f);                                    //Let frame pass

        //Title screen Version
        SetEditorRes(12);
        yield return new WaitForSecondsRealtime(0.1f);                                    //Change editor setting - needed to delay screen res change
        SelectSolarScene(12);
        yield return new WaitForSecondsRealtime(0.1f);                                    //Select scene
        titles[0].SetActive(false);
        titles[1].SetActive(false);
        yield return new WaitForSecondsRealtime(0.1f);                                    //Let frame pass
        ScreenCapture.CaptureScreenshot("DDGD_Title_" + Screen.width.ToString() + "x" + Screen.height.ToString() + ".png");    //Art screenshot
        yield return new WaitForSecondsRealtime(0.5f);                                    //Let frame pass
    }

    void SetEditorRes(int index)
    {
    }
}
