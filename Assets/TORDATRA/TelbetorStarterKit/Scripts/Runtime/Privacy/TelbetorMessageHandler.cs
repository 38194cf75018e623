/*
 * Re-raises string messages as static C# events on a GameObject named "TelbetorPromo" that
 * persists across scene loads. Each lowercase handler takes one string, matching Unity's
 * UnitySendMessage, which addresses the object and the method by name; both names must therefore
 * stay as they are.
 */
using System;
using UnityEngine;

public class TelbetorMessageHandler : MonoBehaviour
{
    /// <summary>
    /// Static guard so Create builds the object only once per run.
    /// </summary>
    static GameObject _gameObject = null;

    public static event Action<bool> onInterstitielDidLoad;
    public static event Action onInterstitielDidFailToLoad;
    public static event Action<bool> onInterstitielDidClose;
    public static event Action<bool> onIsGdpr;
    public static event Action onSquareIsReady;

    public static void Create()
    {
        if (_gameObject != null)
            return;

        _gameObject = new GameObject("TelbetorPromo", typeof(TelbetorMessageHandler));
        DontDestroyOnLoad(_gameObject);
    }

    /// <summary>
    /// Skips events that have no subscribers.
    /// </summary>
    void InvokeEvent(Action func)
    {
        if (func != null)
            func();
    }

    void InvokeEvent(Action<bool> func, bool parameter)
    {
        if (func != null)
            func(parameter);
    }

    #region Telbetor Messages
    /// <summary>
    /// Only the exact text "true" maps to true. Any other text, including null (which switch sends
    /// to default), raises false.
    /// </summary>
    void interstitielDidLoad(string message)
    {
        switch (message) {

            case "true":
                InvokeEvent(onInterstitielDidLoad, true);
                break;

            default:
            case "false":
                InvokeEvent(onInterstitielDidLoad, false);
                break;
        }
    }

    /// <summary>
    /// The message text is ignored; only the event fires.
    /// </summary>
    void interstitielDidFailToLoad(string message)
    {
        InvokeEvent(onInterstitielDidFailToLoad);
    }

    void interstitielDidClose(string message)
    {
        switch (message)
        {

            case "true":
                InvokeEvent(onInterstitielDidClose, true);
                break;

            default:
            case "false":
                InvokeEvent(onInterstitielDidClose, false);
                break;
        }
    }

    /// <summary>
    /// TelbetorSdkManager subscribes to this to receive the player's GDPR answer.
    /// </summary>
    void isGdpr(string message)
    {
        switch (message) {

            case "true":
                InvokeEvent(onIsGdpr, true);
                break;

            default:
            case "false":
                InvokeEvent(onIsGdpr, false);
                break;
        }
    }

    void squareIsReady(string message)
    {
        InvokeEvent(onSquareIsReady);
    }
    #endregion
}
