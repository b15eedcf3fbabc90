using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class BloomScaleFix : MonoBehaviour
{
    public VolumeProfile PostFXProfile;
    private Bloom _bl;
    #if !UNITY_ANDROID || TARGET_DEVICE_QUEST
    private void Awake()
    {
        PostFXProfile.TryGet(out _bl);
    }
    
    private int yHeight = -1;
    private void Start()
    {
        yHeight = Screen.height;
        AdjustBloomByRes(yHeight);
    }
    
    private void Update()
    {
        if (yHeight != Screen.height)
        {
            yHeight = Screen.height;
            AdjustBloomByRes(yHeight);
        }
    }
    
    private void AdjustBloomByRes(int yRes)
    {
        if(_bl==null) {return;}

        int preset = 0;
        
        switch (preset)
        {
            default:
                #region bf5 preset

                float i = 2f;
                float s = 0.03f;
        
                if (yRes >= 720)
                {
                    i = 2.5f;
                    s = 0.1f;
                }
                
                if (yRes >= 1080)
                {
                    i = 2.5f;
                    s = 0.2f;
                }
                
                if (yRes >= 1440)
                {
                    i = 2.5f;
                    s = 0.266f;
                }
                
                if (yRes >= 2160)
                {
                    i = 2.7f;
                    s = 0.37f;
                }
        
                if (yRes >= 4320)
                {
                    i = 3f;
                    s = 0.485f;
                }
                
                _bl.intensity.value = i;
                _bl.scatter.value = s;
                _bl.skipIterations.value = 5;

                #endregion
                break;
            case 0:
                #region my preset 1
        
                float ii = 1.2f;
                float ss = 0.4f;
        
                if (yRes >= 720)
                {
                    ii = 1.4f;
                    ss = 0.52f;
                }
                
                if (yRes >= 1080)
                {
                    ii = 1.5f;
                    ss = 0.55f;
                }
                
                if (yRes >= 1440)
                {
                    ii = 1.72f;
                    ss = 0.55f;
                }
                
                if (yRes >= 2160)
                {
                    ii = 2f;
                    ss = 0.58f;
                }
        
                if (yRes >= 4320)
                {
                    ii = 3f;
                    ss = 0.6f;
                }
                
                _bl.intensity.value = ii;
                _bl.scatter.value = ss;
                _bl.skipIterations.value = 1;

                #endregion
                break;
            case 1:
                #region my preset 2

                float iii = 1.2f;
                float sss = 0.4f;
        
                if (yRes >= 720)
                {
                    iii = 1.4f;
                    sss = 0.52f;
                }
                
                if (yRes >= 1080)
                {
                    iii = 1.5f;
                    sss = 0.55f;
                }
                
                if (yRes >= 1440)
                {
                    iii = 1.7f;
                    sss = 0.55f;
                }
                
                if (yRes >= 2160)
                {
                    iii = 2f;
                    sss = 0.6f;
                }
        
                if (yRes >= 4320)
                {
                    iii = 2.5f;
                    sss = 0.65f;
                }
                
                _bl.intensity.value = iii;
                _bl.scatter.value = sss;
                _bl.skipIterations.value = 4;

                #endregion
                break;
        }
    }
    #endif
}
