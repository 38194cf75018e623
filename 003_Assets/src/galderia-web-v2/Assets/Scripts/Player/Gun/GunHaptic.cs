using System;
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// Haptic feedback a gun gives when it fires
/// </summary>
[Serializable]
public class GunHaptic
{
    public Haptic.FeedbackMode mode;
}
