using UnityEngine;

/// <summary>
/// Base for items handed out by PoolingManager. Override ReUse to reset state.
/// </summary>
public class PoolableItem : MonoBehaviour {

    /// <summary>
    /// Called when the pool hands this item out again.
    /// </summary>
    public virtual void ReUse() {
    }
}
