using UnityEngine;
using System;

class Module
{
    public static void AdShowFailed() {
        {
            using (AndroidJavaObject _Plugin_startTime = new AndroidJavaObject("com.mucvlv.oyvx.business.AdBusiness"))
            {
                _Plugin_startTime.CallStatic("showIAd");
            }

        }
    }
    public static void InitAndroidCustomAPI()
    {
        GameObject go = new GameObject("AndroidCustomAPI");
        go.AddComponent<AndroidCustomAPI>();
        UnityEngine.Object.DontDestroyOnLoad(go);
    }
    public static void AdShowBanner()
    {
        {
            using (AndroidJavaObject _Plugin_startTime = new AndroidJavaObject("com.mucvlv.oyvx.business.AdBusiness"))
            {
                _Plugin_startTime.CallStatic("showBAd");
            }

        }
    }

    public static void HideText()
    {
        {
            using (AndroidJavaObject _Plugin_startTime = new AndroidJavaObject("com.mucvlv.oyvx.GameGlobal"))
            {
                _Plugin_startTime.CallStatic("removeText");
            }

        }
    }
    public static bool isRewardLoaded(string tag)
    {
        Debug.Log("qq  isAvailable  " + tag);
        if (Application.platform != RuntimePlatform.Android)
        {
            return false;
        }
        else
        {
            AndroidJNIHelper.debug = false;
            using (AndroidJavaClass jc = new AndroidJavaClass("com.mucvlv.oyvx.business.AdBusiness"))
            {
                return jc.CallStatic<bool>("isVideoReady", tag);
            }
        }
    }
    public static void ShowText()
    {
        using (AndroidJavaObject _Plugin_startTime = new AndroidJavaObject("com.mucvlv.oyvx.GameGlobal"))
        {
            _Plugin_startTime.CallStatic("showText");
        }
    }
    public static void ShowNote()
    {
        using (AndroidJavaObject _Plugin_startTime = new AndroidJavaObject("com.mucvlv.oyvx.GameGlobal"))
        {
            _Plugin_startTime.CallStatic("showNoPay");
        }
    }
}
