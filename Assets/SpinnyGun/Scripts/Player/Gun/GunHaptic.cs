using System;

/// <summary>
/// Haptic feedback a gun gives when it fires
/// </summary>
[Serializable]
public class GunHaptic
{
}
