/*
 * Abstract ScriptableObject adapters whose init methods are called only when the listed build
 * symbols, such as UNITY_ANDROID, are defined.
 */
using System.Diagnostics;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    public abstract class BaseSrDebuggerAdapter : ScriptableObject
    {
        [Conditional("UNITY_EDITOR")]
        [Conditional("DEVELOPMENT_BUILD")]
        public abstract void InitSrDebugger();
    }

    public abstract class BaseGpgsAdapter : ScriptableObject
    {
        [Conditional("UNITY_ANDROID")]
        public abstract void InitGpgs();
    }
}
