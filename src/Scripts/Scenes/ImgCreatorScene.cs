using TMPro;
using UnityEngine;

// The screenshot tool: background solars (the art series, the cover and the title screen), titles, skyboxes, a camera.
public static class ImgCreatorScene
{
    static readonly string[] sceneNames = { "Start", "Spring", "Summer", "Autumn", "Winter", "SpringRing", "SummerPair", "AutumnGiant", "WinterMoons", "Dimension1", "Dimension2", "Cover", "TitleScreen" };

    public static void Build()
    {
        MenuScene.MainCamera(new Vector3(0f, 10f, -60f));

        GameObject root = GameScenes.Obj("imgCreator", null);
        imgCreatorController ic = root.AddComponent<imgCreatorController>();
        ic.GSData = GameScenes.Settings;
        ic.PostFXProfile = ic.GSData.PostFXProfile;
        ic.timeScale = 0.01f;
        ic.skyStruct = GameScenes.Obj("skyStruct", root.transform, typeof(MeshRenderer));
        ic.skyboxes = MenuScene.Skyboxes();
        ic.scenes = new GameObject[sceneNames.Length];
        for (int i = 0; i < sceneNames.Length; i++) ic.scenes[i] = MenuScene.Backdrop(sceneNames[i], root.transform, 2 + i % 3);
        ic.sceneSpecSeason = new[] { -1, 0, 1, 2, 3, 0, 1, 2, 3, -1, -1, 1, 0 };
        ic.sceneSpecTitle = new[] { -1, 0, 0, 0, 0, -1, -1, -1, -1, 0, 0, -1, -1 };

        GameObject canvas = GameScenes.Obj("Titles", null, typeof(RectTransform), typeof(Canvas));
        ic.titles = new GameObject[2];
        string[] titles = { "titleLogo", "titleCover" };
        for (int i = 0; i < titles.Length; i++)
        {
            TMP_Text t = GameScenes.Add<TextMeshProUGUI>(titles[i], canvas.transform);
            t.text = i == 0 ? "SPACE SHOOTER" : "SPACE SHOOTER: defend the solar";
            ic.titles[i] = t.gameObject;
            t.gameObject.SetActive(false);
        }
    }
}
