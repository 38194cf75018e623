/*
 * Static wrappers that reach static methods on Java classes through JNI to show ads, show or
 * remove on-screen text, and ask whether a tagged video is ready, plus a helper that creates the
 * persistent object that receives callbacks.
 */
using UnityEngine;
using System;

class Module
{
    public static void AdShowInterstitial() {
        // Each wrapper creates a temporary Java object only to reach a static method, and the
        // using block releases that JNI reference afterwards.
        using (AndroidJavaObject adBusiness = new AndroidJavaObject("com.mucvlv.oyvx.business.AdBusiness"))
        {
            adBusiness.CallStatic("showIAd");
        }
    }
    public static void InitAndroidCustomAPI()
    {
        GameObject go = new GameObject("AndroidCustomAPI");
        go.AddComponent<AndroidCustomAPI>();
        // Calling this again creates a second persistent object with the same name.
        UnityEngine.Object.DontDestroyOnLoad(go);
    }
    public static void AdShowBanner()
    {
        using (AndroidJavaObject adBusiness = new AndroidJavaObject("com.mucvlv.oyvx.business.AdBusiness"))
        {
            adBusiness.CallStatic("showBAd");
        }
    }

    public static void HideText()
    {
        using (AndroidJavaObject gameGlobal = new AndroidJavaObject("com.mucvlv.oyvx.GameGlobal"))
        {
            gameGlobal.CallStatic("removeText");
        }
    }
    public static bool isRewardLoaded(string tag)
    {
        Debug.Log("qq  isAvailable  " + tag);
        // Off Android there is no Java side to ask, so this returns false without any JNI call.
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
        using (AndroidJavaObject gameGlobal = new AndroidJavaObject("com.mucvlv.oyvx.GameGlobal"))
        {
            gameGlobal.CallStatic("showText");
        }
    }
    public static void ShowNote()
    {
        using (AndroidJavaObject gameGlobal = new AndroidJavaObject("com.mucvlv.oyvx.GameGlobal"))
        {
            gameGlobal.CallStatic("showNoPay");
        }
    }
}
