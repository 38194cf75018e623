/*
 * A pooled projectile, pushed by an impulse in Launch, that reports at most one result per launch
 * through the static onCollision event. While ammo logic is on, Update raycasts on the "Target"
 * layer along the segment travelled since the last frame and routes the first collider it meets
 * into OnTriggerEnter2D. A contact or a track exit sets _hasHit and reports either directly or
 * through a Shell, which waits for every pellet before reporting. Start waits one frame, syncs
 * trail lengths and then returns the bullet to the pool after 2 seconds; ReUse runs that cycle
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class Bullet : PoolableItem {

    public enum HitType { Missed, Target, Ally }
#region Classes

    /// <summary>
    /// Collects one result per pellet of a multi-pellet shot; pelletsCount must be set before hits
    /// arrive, and ComputeShots runs once _counter reaches it. Example: pelletsCount 3 with Missed,
    /// Target, Missed fires on the third call and reports the single Target.
    /// </summary>
    public class Shell {
        public int pelletsCount;
        int _counter;
        List<HitState> _hitList = new List<HitState>();
        public void IncrementHit(Bullet.HitType hitType, HitTargetInfo target) {
            _counter++;
            _hitList.Add(new HitState() { _hitType = hitType, _hitTarget = target });
            if(_counter >= pelletsCount) {
                ComputeShots();
            }
        }

        /// <summary>
        /// An ally hit wins over everything else: the first ally found is reported alone and target
        /// hits are dropped. So [Target, Ally] yields one Ally event, and a list with no Ally and
        /// no Target yields a single Missed with no info.
        /// </summary>
        void ComputeShots() {
            bool allMissed = true;
            foreach(HitState hState in _hitList) {
                if (hState._hitType == Bullet.HitType.Ally) {
                    Bullet.onCollision.Invoke(hState._hitType, hState._hitTarget);
                    return;
                }
            }
            foreach (HitState hState in _hitList) {
                if (hState._hitType == Bullet.HitType.Target) {
                    allMissed = false;
                    Bullet.onCollision.Invoke(hState._hitType, hState._hitTarget);
                }
            }
            if (allMissed) {
                Bullet.onCollision.Invoke(Bullet.HitType.Missed, null);
            }
        }
    }

    public class HitState {
        public Bullet.HitType _hitType;
        public HitTargetInfo _hitTarget;
    }
#endregion

    #region Callback

    public delegate void BulletCollisionDelegate(HitType hitType, HitTargetInfo target);
    /// <summary>
    /// Static, so every subscriber hears the results of all bullets.
    /// </summary>
    public static event BulletCollisionDelegate onCollision;

    #endregion

    #region Members

    [SerializeField] protected Rigidbody2D _rigidBody;

    [SerializeField] private ImpactEffect _impactEffect;
    [SerializeField] private AudioClip _impactSound;

    /// <summary>
    /// Null for single-pellet shots, which report directly.
    /// </summary>
    Shell _shell;
    /// <summary>
    /// Limits reporting to one per launch; reset only by Launch.
    /// </summary>
    bool _hasHit;
    /// <summary>
    /// When false, Update skips the raycast, but physics trigger callbacks still reach
    /// OnTriggerEnter2D.
    /// </summary>
    bool _ammoLogic = true;

    #endregion

    #region API

    /// <summary>
    /// Starting lastPosition at the current position makes the first raycast cover only movement
    /// after the launch.
    /// </summary>
    public void Launch(Vector3 force, Shell shell = null, bool ammoLogic = true) {
        lastPosition = transform.position; 
        _rigidBody.AddForce(force, ForceMode2D.Impulse);
        _ammoLogic = ammoLogic;
        _hasHit = false;
        _shell = shell;
    }

    public void Update() {
        if (_hasHit || !_ammoLogic)
            return;

        // -1 marks the mask as not yet resolved, so the layer lookup runs only once per instance.
        if (layerMaskTarget < 0) {
            layerMaskTarget = LayerMask.GetMask(new string[] { "Target" });
        }

        Vector3 startPos = lastPosition;
        startPos.z = 0; 
        Vector3 endPos = transform.position;
        endPos.z = 0;
        Debug.DrawLine(startPos, endPos, Color.red);
        // The ray length equals the distance moved, so only colliders crossed during this frame
        // are found.
        var hit = Physics2D.Raycast(startPos, endPos - startPos, Vector3.Distance(startPos, endPos), layerMaskTarget); 
        if (hit.collider != null) {
            OnTriggerEnter2D(hit.collider);
        }
        lastPosition = endPos;
    }

    /// <summary>
    /// Called both by Unity and by Update. The first contact that is not on the Track layer ends
    /// the bullet's reporting, even when it is not a Target.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collider) {
        if (_hasHit) return;

        // Ignore the track collider entirely
        if (collider.gameObject.layer == LayerMask.NameToLayer("Track")) return;

        Target target = collider.GetComponent<Target>();

        bool hitTarget = target != null && target.Hit(_rigidBody);
        _hasHit = true;


        // When there are no subscribers, nothing is reported, the shell is not advanced, and no
        // effect or sound plays.
        if (onCollision != null) {
            // A Target whose Hit returns false counts as Missed, but its info is still filled and
            // passed on.
            HitType hitType = hitTarget ? (target.isAlly ? HitType.Ally : HitType.Target) : HitType.Missed;
            HitTargetInfo info = null;
            if (target != null) {
                info = new HitTargetInfo() {
                    hp = target.hp, position = target.transform.position, up = target.transform.up
                };
            }
            if (_shell != null) {
                _shell.IncrementHit(hitType, info);
            }
            else {
                if (onCollision != null) {
                    onCollision.Invoke(hitType, info);
                }
            }
            // Prevents a pooled bullet from feeding a later hit into a shell that is already
            // finished.
            _shell = null;

            // Spawn the impact effect only when the target was actually hit
            if (_impactEffect != null && hitTarget) {
                ImpactEffect ie = Instantiate(_impactEffect, target.transform.position, Quaternion.identity);
                Vector3 distance = ie.transform.position - transform.position;
                float angle = Mathf.Atan2(distance.y, distance.x) * Mathf.Rad2Deg;
                // Subtracting 90° turns the effect's local up axis to point from the bullet toward
                // the target.
                ie.transform.rotation = Quaternion.Euler(0f, 0f, angle - 90f);
            }

            // Play the bullet impact sound only if the target is actually an object of interest
            if (_impactSound != null && hitTarget) {
                PlaySoundimpact();
            }
        }
    }

    public void PlaySoundimpact() {
        SoundManager.instance.PlaySfx(_impactSound, true, 1f, false, true);
    }

    /// <summary>
    /// Counts as a miss only if nothing was hit yet.
    /// </summary>
    public void NotifyTriggerExit(GameObject track) {
        if (_hasHit) return;

        _hasHit = true;
        if (_shell != null) {
            _shell.IncrementHit(HitType.Missed, null);
        }
        else {
            if (onCollision != null) {
                onCollision.Invoke(HitType.Missed, null);
            }
        }

        StartCoroutine(DestroyIn(0.5f));
        // On hero shot, Bullet will MISS and fall through the shooting space back into the Gun.
        // Upon detecting this trigger exit, just destroy the bullet in 0.5 sec


        _shell = null;
    }
    #endregion

    int layerMaskTarget = -1;

    /// <summary>
    /// SelfDestroy sets trail times to zero, so the time of the first enabled trail is recorded on
    /// the first run and written back to every enabled trail when ReUse runs this again.
    /// </summary>
    protected IEnumerator Start() {
        // Bullet is destroyed after 2 seconds as it would left the screen.
        yield return null;
        foreach (TrailRenderer tr in GetComponentsInChildren<TrailRenderer>()) {
            if (tr != null && tr.enabled) {
                if (trailTime == -1) {
                    trailTime = tr.time; 
                }
                else {
                    tr.time = trailTime;
                }
            }
        }
        yield return DestroyIn(2.0f);
    }

    float trailTime = -1; 

    /// <summary>
    /// After the bullet goes back to the pool, this waits one frame and moves it to the XY origin,
    /// keeping its z.
    /// </summary>
    IEnumerator DestroyIn(float secondsToDestroy) {
        yield return new WaitForSeconds(secondsToDestroy);
        SelfDestroy();
        yield return null;
        transform.position = new Vector3(0f, 0f, transform.position.z);
    }

    /// <summary>
    /// Stopping the body and clearing trails before pooling keeps a reused bullet from carrying old
    /// motion or trail.
    /// </summary>
    protected void SelfDestroy() {
        _rigidBody.velocity = Vector2.zero;
        // Keep the trails from trickling down the road off-screen.
        foreach (TrailRenderer tr in GetComponentsInChildren<TrailRenderer>()) {
            if (tr != null && tr.enabled) {
                tr.time = 0f;
            }
        }

        PoolingManager<Bullet>.Instance.DestroyBullet(this);
    }

    /// <summary>
    /// Restarts the trail sync and the 2-second pool timer.
    /// </summary>
    public override void ReUse() {
        StartCoroutine(Start());
    }

    Vector3 lastPosition = Vector3.zero; 
}
