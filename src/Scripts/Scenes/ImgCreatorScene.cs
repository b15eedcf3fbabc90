using UnityEngine;

public static class ImgCreatorScene
{
    public static void Build()
    {
    }
}
