using UnityEngine;

// Base of the UI badges: the badge object is shown while ShouldDisplay() is true
public abstract class Badge : MonoBehaviour {
    [SerializeField] private GameObject _badge;

    // Unity functions
    void OnEnable() {
        Refresh();
    }

    // Functions
    public void Refresh() {
        // Called on every enable, so the badge reflects state changed while it was inactive.
        _badge.SetActive(ShouldDisplay());
    }

    /// <summary>
    /// Subclasses override this; the base never shows the badge.
    /// </summary>
    protected virtual bool ShouldDisplay() {
        return false;
    }
}
