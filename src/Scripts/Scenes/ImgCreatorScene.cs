/*
 * Builds the screenshot scene in code. It makes a camera through MenuScene and an
 * imgCreatorController root whose fields receive a sky object, four skybox materials, thirteen
 * inactive backdrops with per-backdrop season and title indices, and a canvas with two hidden
 * titles. All objects are created here and handed to the controller through its public fields.
 */
using UnityEngine;
using static GameScenes;

// The screenshot tool: background solars (the art series, the cover and the title screen), titles, skyboxes, a camera.
public static class ImgCreatorScene
{
    static readonly string[] sceneNames = {
        "Start", "Spring", "Summer", "Autumn", "Winter", "SpringRing", "SummerPair", "AutumnGiant", "WinterMoons",
        "Dimension1", "Dimension2", "Cover", "TitleScreen" };

    public static void Build()
    {
        MenuScene.MainCamera(new Vector3(0f, 10f, -60f));

        GameObject root = Obj("imgCreator", null);
        imgCreatorController ic = root.AddComponent<imgCreatorController>();
        ic.timeScale = 0.01f;
        ic.skyStruct = Obj("skyStruct", root.transform, typeof(MeshRenderer));
        ic.skyboxes = MenuScene.Skyboxes();
        ic.scenes = new GameObject[sceneNames.Length];
        for (int i = 0; i < sceneNames.Length; i++)
            ic.scenes[i] = MenuScene.Backdrop(sceneNames[i], root.transform, 2 + i % 3);
        // Both arrays are parallel to sceneNames, index for index, and all three hold 13 entries.
        // Adding a scene means adding a value to each array.
        ic.sceneSpecSeason = new[] { -1, 0, 1, 2, 3, 0, 1, 2, 3, -1, -1, 1, 0 };
        ic.sceneSpecTitle = new[] { -1, 0, 0, 0, 0, -1, -1, -1, -1, 0, 0, -1, -1 };

        Transform canvas = Obj("Titles", null, typeof(RectTransform), typeof(Canvas)).transform;
        ic.titles = new[] { Txt("titleLogo", canvas, "SPACE SHOOTER").gameObject, Txt("titleCover", canvas, "SPACE SHOOTER: defend the solar").gameObject };
        foreach (GameObject t in ic.titles)
            t.SetActive(false);
    }
}
