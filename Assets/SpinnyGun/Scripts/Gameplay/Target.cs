using System;
using UnityEngine;

public class Target : MonoBehaviour
{
    public static event Action<Target> onHit;

    [SerializeField]
    private int _hp = 1;

    [SerializeField]
    private bool _isAlly = false;

    [SerializeField]
    private bool _isBoss = false;

    /// <summary>
    /// Shown over a boss when it is hit (set by the mode for boss targets)
    /// </summary>
    public EmoteBoss _emotePrefab;

    private EmoteBoss _emote;

    public int hp => _hp;
    public bool isAlly => _isAlly;
    public bool isBoss => _isBoss;

    /// <summary>
    /// Returns false when the target was already down
    /// </summary>
    public bool Hit(Rigidbody2D bullet)
    {
        // A target already at zero hp counts no hit and raises no onHit, even before Destroy
        // removes it at the end of the frame.
        if (_hp <= 0)
            return false;

        _hp--;

        if (onHit != null)
        {
            onHit(this);
        }

        if (_hp <= 0)
        {
            Destroy(gameObject);
        }
        else if (_emotePrefab != null)
        {
            if (_emote == null)
            {
                // The emote is created on the first hit the target survives and reused on later
                // hits.
                _emote = Instantiate(_emotePrefab, transform);
            }
            _emote.TriggerEmoteBossList();
        }

        return true;
    }
}
