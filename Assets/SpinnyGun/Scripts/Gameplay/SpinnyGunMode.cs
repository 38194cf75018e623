/*
 * Runs a stage-based shooting game. On play it resets its counters and picks a stage, and the
 * track spawns that stage's targets. Each fired bullet raises a pending-result count and each
 * bullet collision lowers it. Collisions update streak, score, currency and fever mode, and may
 * request a stage end. ResolveStageEnd keeps the highest-ranked outcome and starts one coroutine,
 * which waits for pending results to reach zero before it either requests game over or advances
 * with SetNextStage. Every _bossStageInterval-th stage comes from the boss pools, and a coroutine
 * cycles that boss's speed phases, flipping direction on boss hits.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;
using MoreMountains.NiceVibrations;

[CreateAssetMenu(fileName = "SpinnyGunMode", menuName = "SG/DefaultMode", order = 1)]
public class SpinnyGunMode : GameMode<SpinnyGunMode>
{
    /// <summary>
    /// isBossHard receives the overriding flag from SetNextStage, so it is true only when the stage
    /// came from an overriding boss pool.
    /// </summary>
    public delegate void OnStageChanged(int stage, bool isBoss, bool isBossHard = false);
    public delegate void OnStreak(int streakCount, HitTargetInfo target);
    public static event OnStageChanged onStageChanged;
    public static event OnStreak onStreak;
    public static event Action onPlayInitialization;
    public static event Action<int> onEnterFieverMode;
    public static event Action<int> onExitFieverMode;
    public static event Action<float> onBeforeSaveMeTimer;

    [SerializeField]
    private AudioClip _music = null;

    public StagePool[] GetBossPools()
    {
        return _bossPools;
    }

    [Tooltip("Delay in seconds to check game over.")]
    [SerializeField]
    private float _gameOverCheckDelay = 0.5f;

    /// <summary>
    /// Every X stage, a boss appears
    /// </summary>
    [SerializeField]
    private int _bossStageInterval = 5;

    /// <summary>
    /// Currency reward when a boss target is destroyed
    /// </summary>
    [SerializeField]
    private int _bossReward = 5;

    [SerializeField]
    private StagePool[] _stagePools = null;

    [SerializeField]
    private StagePool[] _bossPools = null;

    [SerializeField]
    private EmoteBoss _emoteBossPrefab = null;

    /// <summary>
    /// Indices already used from the current regular and boss pools. A stage is not repeated until
    /// every index of its pool has been used, and the set is cleared whenever the pool index
    /// advances.
    /// </summary>
    private HashSet<int> _pickedStages = new HashSet<int>();
    private HashSet<int> _pickedBossStages = new HashSet<int>();

    /// <summary>
    /// Stages taken from overriding pools are tracked by reference rather than index, because the
    /// overriding pool can differ from the current boss pool.
    /// </summary>
    private HashSet<Stage> _pickedBossStagesOverriding = new HashSet<Stage>();

    private Coroutine _bossPhaseCoroutine;

    private BossStage _currentBoss;

    private Gun _player;
    private Track _track;

    private int _stageCount;
    private int _stagePoolIndex;
    private int _bossPoolIndex;

    /// <summary>
    /// Counts targets brought to zero hp this stage. The stage completes when it equals
    /// _currentTargetCount, which counts only non-ally targets.
    /// </summary>
    private int _currentHitCount;
    private int _currentTargetCount;

    private int _streakCount;

    private int _trackLayer;
    private int _targetLayer;

    public bool hasBeenSavedWithSaveMe { get; private set; }
    private int _currentGunCapacity;

    [SerializeField]
    private int _bossRewardScore = 20;

    [SerializeField]
    private int _fieverModeEnterCap = 3;

    [SerializeField]
    private int _maxShotstreakScoreReward = 10;
    /// <summary>
    /// Bullets fired whose collision has not arrived yet. Gun_onFire raises it, Bullet_onCollision
    /// lowers it, and ResolveStageEndCoroutine waits for it to reach zero.
    /// </summary>
    private int _expectedHitResults;

    public int streakCount => _streakCount;

    /// <summary>
    /// Order matters: ResolveStageEnd only accepts a value ranked above the current one, so
    /// WrongTarget overrides StageComplete, which overrides NoAmmo.
    /// </summary>
    private enum StageEndResolution
    {
        None,
        NoAmmo,
        StageComplete,
        WrongTarget
    }

    private StageEndResolution _currentResolutionCheck;

    //Boss Mode
    private bool _isBossStage;
    private bool _gameOverFlag;

    /// <summary>
    /// Set on the first OnPlay, so the music is started only once and later games keep it playing.
    /// </summary>
    private bool _musicFlag;

    /// <summary>
    /// Flipped on every boss hit and reset in SetNextStage. ApplyBossPhases negates the phase speed
    /// while it is true.
    /// </summary>
    private bool _isSpeedInversed;

    [SerializeField]
    private int _saveMeMinStage = 4;
//Mission
	private List<string> _mission_playedWithGuns = new List<string>();
    private const string _mission_playedGunsKey = "Mission_PlayedGunsKey";
    private bool _bossHitFlag;

    public bool isInFeverMode => _isInFeverMode;
    private bool _isInFeverMode;

    public int bossRewardScore => _bossRewardScore;
    public int fieverModeEnterCap => _fieverModeEnterCap;

    public int maxShotstreakScoreReward => _maxShotstreakScoreReward;

    public bool isPlaying { get; private set; }

    public int bossStageInterval => _bossStageInterval;

    public int currentStage => _stageCount;

    /// <summary>
    /// The setter only writes a higher value. If 7 is stored, assigning 5 leaves 7.
    /// </summary>
    public int bestStage
    {
        get { return PlayerPrefs.GetInt("stage", 0); }
        set
        {
            if (value > bestStage)
            {
                PlayerPrefs.SetInt("stage", value);
            }
        }
    }

    public List<Target> spawnedTargets { get; private set; }

    /// <summary>
    /// Integer division: at stage 12 with an interval of 5 this gives 2.
    /// </summary>
    public int bossCount => _stageCount / _bossStageInterval;

    public int bossReward => _bossReward;

    /// <summary>
    /// Subscribes to static events and looks up the Track and the Gun on the object tagged Player,
    /// so both must exist in the scene before initialization.
    /// </summary>
    protected override void OnInitialize()
    {	
        Bullet.onCollision += Bullet_onCollision;
		Gun.onInGameFire += Gun_onFire;

        MainProcess.onModeChanged += MainProcess_onModeChanged;

        Target.onHit += Target_onHit;

        _trackLayer = LayerMask.NameToLayer("Track");
        _targetLayer = LayerMask.NameToLayer("Target");

        _track = FindObjectOfType<Track>();
        _player = GameObject.FindGameObjectWithTag("Player").GetComponent<Gun>();

        spawnedTargets = new List<Target>();
        GetPlayedGunsPref();
	}

    /// <summary>
    /// Each boss hit flips the direction and raises _bossHitFlag, which ApplyBossPhases consumes to
    /// reapply speed at once.
    /// </summary>
    private void Target_onHit(Target target)
    {
        if (target.isBoss )
        {
            _bossHitFlag = true;
            _isSpeedInversed = !_isSpeedInversed;
        }
    }

    /// <summary>
    /// Freezes gameplay while the save-me prompt is shown. OnSaved restores the time scale and
    /// re-enables firing.
    /// </summary>
    protected override void OnSaveMePrompted()
    {
        Time.timeScale = 0;
    }

    protected override void OnSaved()
    {
        Time.timeScale = 1;
        _player.Reload(0);
        _player.canFire(true);
    }

    /// <summary>
    /// Acts only on the transition away from this mode, not on entering it.
    /// </summary>
    private void MainProcess_onModeChanged(Mode newMode, Mode previousMode)
    {
        if(newMode != this && previousMode == this)  //Quitting this game mode
        {
            _player.Clear();
        }
    }

    private void Gun_onFire(int bulletId)
    {
        _expectedHitResults++;
        //Achievements
        if(_player != null && _player.equippedGun != null && _player.equippedGun.useBullets)
        {
            SGAchievements.Increment(SGAchievements.AchievementType.Bullets, 1);
        }
    }

    /// <summary>
    /// A multi-pellet gun that ended on an ally hit gets no save-me. Otherwise it requires the base
    /// check, targets left uncleared, and a stage of at least _saveMeMinStage.
    /// </summary>
    protected override bool ShouldSaveMe()
    {
        if(_player.equippedGun.pellets > 1 && _currentResolutionCheck == StageEndResolution.WrongTarget)
            return false;
        return base.ShouldSaveMe() && _currentHitCount < _currentTargetCount && _stageCount >= _saveMeMinStage;
    }

    /// <summary>
    /// Firing stops at once. Only the first resolution of a round starts the coroutine, and later,
    /// higher-ranked ones just overwrite the value it will read. For example, NoAmmo followed by a
    /// late StageComplete still ends as StageComplete.
    /// </summary>
    private void ResolveStageEnd(StageEndResolution resolution)
    {
        if(resolution <= _currentResolutionCheck)
            return;

        _player.canFire(false);

        if(_currentResolutionCheck == StageEndResolution.None)
        {
            _currentResolutionCheck = resolution;
            _process.StartCoroutine(ResolveStageEndCoroutine());
        }
        else
        {
            _currentResolutionCheck = resolution;
        }
    }

    /// <summary>
    /// Waiting lets in-flight bullets still clear the stage or hit an ally before the outcome is
    /// read.
    /// </summary>
    private IEnumerator ResolveStageEndCoroutine()
    {
        while(_expectedHitResults > 0)
            yield return null;

        if(_currentResolutionCheck != StageEndResolution.StageComplete)
        {
            RequestGameOver();
        }
        else
        {
            if(_isBossStage)
            {
                if(_currentBoss != null)
                {
                    BossManager.SetBossAsFought(_currentBoss);
                }
                else
                {
                    Debug.LogError("No boss but boss stage ?");
                }
                StatsManager.instance.AddScore(_bossRewardScore);

                //Achievements
                SGAchievements.Increment(SGAchievements.AchievementType.ReachScore, _bossRewardScore);
            }
            _player.StopSpin(false);
            SetNextStage();
        }

        // Reset after handling so the next stage can start a new resolution round.
        _currentResolutionCheck = StageEndResolution.None;
    }

    private IEnumerator DelayedSaveMeTimer(float waitTime)
    {
        if(onBeforeSaveMeTimer != null)
        {
            onBeforeSaveMeTimer.Invoke(waitTime);
        }
        float timer = 0;

        while(timer < waitTime)
        {
            timer += Time.deltaTime;

            yield return null;
        }

        GameOverManager.instance.StartSaveMeTimer(Save, End);
        OnSaveMePrompted();
    }

    private void Bullet_onCollision(Bullet.HitType hitType, HitTargetInfo target)
    {
        // Decremented before any branch, so every collision type settles one fired bullet.
        _expectedHitResults--;
        if (hitType == Bullet.HitType.Ally )
        {
            if (onExitFieverMode != null)
                onExitFieverMode(_streakCount);
            _streakCount = 0;
            _isInFeverMode = false;
            // Zeroing the pending count lets the resolution coroutine proceed immediately without
            // waiting for the remaining bullets.
            _expectedHitResults = 0;
            ResolveStageEnd(StageEndResolution.WrongTarget);
        }
        else if( hitType == Bullet.HitType.Missed)
        {
            if(_isInFeverMode)
            {
                if(onExitFieverMode != null)
                    onExitFieverMode(_streakCount);
                _isInFeverMode = false;
            }

            _streakCount = 0;

            //Progression
            SingletonMB<ProgressionManager>.instance.ResetMissionIfObjectiveNotReached("FinishStagesInARowWithoutMissingAShot");
            SingletonMB<ProgressionManager>.instance.ResetMissionIfObjectiveNotReached("ReachShotstreak");
            // A miss with the last bullet ends the stage as NoAmmo. If earlier bullets are still
            // pending, the coroutine waits for them and they can still raise the result to
            // StageComplete.
            if(_player.ammo == 0)
            {
                ResolveStageEnd(StageEndResolution.NoAmmo);
            }
        }
        else if (hitType == Bullet.HitType.Target)
        {
            // A target only counts as cleared once its hp reaches zero, but every hit on it,
            // including non-lethal hits on multi-hp targets, extends the streak.
            if(target.hp <= 0)
            {
                _currentHitCount++;
            }
            _streakCount ++;
            //Progression
            SingletonMB<ProgressionManager>.instance.SetAchievementProgression("ReachShotstreak", _streakCount);

            if (_streakCount == 2)
            {
                SGAchievements.Increment(SGAchievements.AchievementType.DoShotstreak, 1);
            }

            if(_streakCount >= _fieverModeEnterCap)
            {
                _isInFeverMode = true;
                if(onEnterFieverMode != null)
                    onEnterFieverMode(_streakCount);
            }
            // Score per hit equals the streak, capped. With a cap of 10, a streak of 4 adds 4 and
            // a streak of 15 adds 10.
            if(_streakCount > _maxShotstreakScoreReward)
            {
                StatsManager.instance.AddScore(_maxShotstreakScoreReward);

                SGAchievements.Increment(SGAchievements.AchievementType.ReachScore, _maxShotstreakScoreReward);
            }
            else
            {
                StatsManager.instance.AddScore(_streakCount);

                SGAchievements.Increment(SGAchievements.AchievementType.ReachScore, _streakCount);
            }
            //Achievements
            SGAchievements.Increment(SGAchievements.AchievementType.ReachShotstreak, 1);

            // Bonus currency starts from the second consecutive hit, on non-boss stages only.
            if(_streakCount > 1 && !_isBossStage)
            {
                StatsManager.instance.AddCurrency(); //Bonus currency
                SGAchievements.Increment(SGAchievements.AchievementType.Coins, 1);
            }

            if (!_isBossStage)
            {
                SGAchievements.Increment(SGAchievements.AchievementType.EnemyTargets, 1);
            }
            else if(target.hp == 0)
            {
                //Achievements
                StatsManager.instance.AddCurrency(_bossReward);
                SGAchievements.Increment(SGAchievements.AchievementType.Coins, _bossReward);
                SGAchievements.Increment(SGAchievements.AchievementType.Bosses, 1);

            }

            if(onStreak != null)
            {
                onStreak(_streakCount, target);
            }

            // Prevent making too many next stage calls by checking against hit count instead of remaining targets in track.
            if (_currentHitCount == _currentTargetCount)
            {
                ResolveStageEnd(StageEndResolution.StageComplete);
            }
            else if (_player.ammo == 0)
            {
                if(_isInFeverMode)
                {
                    if(onExitFieverMode != null)
                        onExitFieverMode(_streakCount);
                    _isInFeverMode = false;
                }
                _streakCount = 0;
                ResolveStageEnd(StageEndResolution.NoAmmo);
            }
        }
    }

    /// <summary>
    /// An instant replay also resets the gun's rotation before switching to mode 1; otherwise the
    /// mode is set to 0.
    /// </summary>
    public void Clear(bool isInstantReplay = false)
	{
        _player.Clear();
        if(isInstantReplay)
        {
            _player.transform.localRotation = Quaternion.identity;
            MainProcess.instance.SetMode(1);
        }
        else
        {
            MainProcess.instance.SetMode(0);
        }
	}

    /// <summary>
    /// When a new game starts
    /// </summary>
    protected override void OnPlay()
	{
        isPlaying = true;

		if(onPlayInitialization != null)
		{
			onPlayInitialization();
		}


        // The count starts at 0 because SetNextStage increments it, so the first stage played is
        // stage 1.
        _stageCount = 0;
        _stagePoolIndex = 0;
        _bossPoolIndex = 0;
        _isBossStage = false;
        _pickedStages.Clear();
        _pickedBossStages.Clear();
        _pickedBossStagesOverriding.Clear();
        _gameOverFlag = false;

        _currentResolutionCheck = StageEndResolution.None;
        _player.gameObject.SetActive(true);

        SetNextStage();

        //Progression
        InitialMissionProgression();


        AdsManager.instance.ResetTimerInterstitial(true);
        if (!_musicFlag)
        {
            _musicFlag = true;
            SoundManager.instance.PlayMusic(_music, null);
        }
	}

    /// <summary>
    /// Boss phases start here rather than in SetNextStage, so a boss's speed cycle begins only when
    /// the stage actually starts.
    /// </summary>
    public void StartStage()
    {
        _player.StartSpin();

        if (_isBossStage)
        {
            _bossPhaseCoroutine = _process.StartCoroutine(ApplyBossPhases(_currentBoss));
        }
    }

    private void SetNextStage()
	{

        // Stops the previous boss's phase coroutine so it cannot keep driving the new stage's
        // targets.
        if(_bossPhaseCoroutine != null)
        {
            _process.StopCoroutine(_bossPhaseCoroutine);
        }
        _isSpeedInversed = false;
        _bossHitFlag = false;

        _currentHitCount = 0;

        for (int i = 0; i < spawnedTargets.Count; i++)
		{
			if(spawnedTargets[i] != null)
			{
				Destroy(spawnedTargets[i].gameObject);
			}
		}
        spawnedTargets.Clear();

        //Clear gun
        _expectedHitResults = 0;
        // The gun and pending results are cleared so nothing from the previous stage feeds the new
        // one.
        _player.Reload(0);
        System.GC.Collect();

        _stageCount ++;

        //Achievements
        SGAchievements.Increment(SGAchievements.AchievementType.Stages, 1);

        //Progression
        SingletonMB<ProgressionManager>.instance.SetMissionProgression("ReachStage", _stageCount);


        int actualBossCount = bossCount;



        // With an interval of 5, stages 5, 10 and 15 are boss stages.
        _isBossStage = _stageCount % _bossStageInterval == 0;

        StagePool selectedPool = null;
        HashSet<int> selectedPool_PickedIndices = null;
        bool overriding = false;
		if(!_isBossStage )
		{
            // The pool advances at most one step per stage, once the stage reaches the next pool's
            // minStage. Picked indices are cleared because they referred to the old pool.
            if(_stagePoolIndex < _stagePools.Length - 1) //Not last one
                if(_stageCount >= _stagePools[_stagePoolIndex + 1].minStage)
                {
                    _stagePoolIndex ++;
                    _pickedStages.Clear();
                }
            selectedPool = _stagePools[_stagePoolIndex];
            selectedPool_PickedIndices = _pickedStages;
        }
		else
		{
            if(_bossPoolIndex < _bossPools.Length - 1) //Not last one
                if(actualBossCount >= _bossPools[_bossPoolIndex + 1].minStage)
                {
                    _bossPoolIndex ++;
                    _pickedBossStages.Clear();
                }
            selectedPool = _bossPools[_bossPoolIndex];
            selectedPool_PickedIndices = _pickedBossStages;
            //Check override Boss Pool
            List<StagePool> availableBossPoolOverriding = new List<StagePool>();
            int numberOfGameOvers = GameOverManager.GetNumberOfGameOvers();
            // Each overriding entry whose stageOverrided equals the boss count, and whose
            // game-over threshold is met, rolls 0 to 99 against its percentage. At 30, rolls 0 to
            // 29 pass. A pool with several passing entries is added more than once, which raises
            // its chance of being picked.
            foreach (var curBossPool in _bossPools)
            {
                // Only for boss stage
                foreach (var overridingPool in curBossPool.overridingPools)
                {
                    if(overridingPool.stageOverrided == actualBossCount && overridingPool.numberGameOverBeforeOverriding <= numberOfGameOvers)
                    {
                        int numRand = UnityEngine.Random.Range(0, 100);
                        if(numRand < overridingPool.percentage)
                        { //Selected
                            availableBossPoolOverriding.Add( curBossPool );
                        }
                    }
                }
            }
            if (availableBossPoolOverriding.Count > 0 )
            {
                selectedPool = availableBossPoolOverriding[UnityEngine.Random.Range(0, availableBossPoolOverriding.Count)];
                overriding = true;
            }
		}

        // Once every index of the pool has been used, the history is cleared so the pool can be
        // reused.
        if (selectedPool_PickedIndices.Count >= selectedPool.stages.Length)
        {
            selectedPool_PickedIndices.Clear();
        }

        int randomIndex = -1;
        int pickedValueIndex = -1;
        // Pairs keep each stage's original pool index, since entries are removed from this list as
        // picks are rejected.
        List<KeyValuePair<int, Stage>> availableStages = new List<KeyValuePair<int, Stage>>();
        for (int i = 0 ; i < selectedPool.stages.Count() ; i ++)
        {
            availableStages.Add(new KeyValuePair<int, Stage>(i, selectedPool.stages[i]));
        }

        bool exitLoop = false;
        // Random picks are retried, and a used stage is removed each time. When none remain, the
        // overriding history is cleared first, then the index history. If both are already empty,
        // the method logs an error and returns without spawning a stage.
        while (!exitLoop)
        {
            pickedValueIndex = UnityEngine.Random.Range(0, availableStages.Count);
            randomIndex = availableStages[pickedValueIndex].Key;
            if (selectedPool_PickedIndices.Contains(randomIndex)) //Already picked
            {
                availableStages.RemoveAt(pickedValueIndex);
            }
            else if(_pickedBossStagesOverriding.Contains(availableStages[pickedValueIndex].Value)) //Already picked
            {
                availableStages.RemoveAt(pickedValueIndex);
            }
            else
            {
                exitLoop = true;
            }
            if(!exitLoop && availableStages.Count == 0) //No more available stages
            { //Retry with un-picked stages that doesn't overrides Boss Pool
                if(_pickedBossStagesOverriding.Count > 0)
                {
                    _pickedBossStagesOverriding.Clear();

                }
                else if(selectedPool_PickedIndices.Count > 0)
                {
                    selectedPool_PickedIndices.Clear();
                }
                else
                {
                    Debug.LogError("INFINITE LOOP");
                    return;
                }
                availableStages.Clear();
                for (int i = 0 ; i < selectedPool.stages.Count() ; i ++)
                {
                    availableStages.Add(new KeyValuePair<int, Stage>(i, selectedPool.stages[i]));
                }
            }
        }

        Stage randomStage = availableStages[pickedValueIndex].Value;

        // Overriding picks are recorded by stage reference, so the current pool's index history is
        // left untouched.
        if (!overriding)
        {
            selectedPool_PickedIndices.Add(randomIndex);
        }
        else
        {
            _pickedBossStagesOverriding.Add(randomStage );
        }
        // This is null on regular stages, and also on a boss stage whose picked asset is not a
        // BossStage.
        _currentBoss = _isBossStage ? randomStage as BossStage : null;

        if(_currentBoss != null)
        {
            _currentBoss.UpdateBossInfo();
        }

        _track.gameObject.SetActive(true);
		_track.SpawnTargets(randomStage, spawnedTargets);

        // Allies are excluded from the target count, so the stage can complete without hitting
        // them. Only boss targets get the emote prefab.
        _currentTargetCount = 0;
        for (int i = 0; i < spawnedTargets.Count; i++)
        {
            if(!spawnedTargets[i].isAlly)
                _currentTargetCount ++;

            if(spawnedTargets[i].isBoss)
                spawnedTargets[i]._emotePrefab = _emoteBossPrefab;
            else
                spawnedTargets[i]._emotePrefab = null;
        }

		if(onStageChanged != null)
		{
			onStageChanged(_stageCount, _isBossStage, overriding);
		}
    }

    /// <summary>
    /// If a boss has no phases, one default phase using the stage speed is assigned to the asset.
    /// Phases repeat cyclically while the stage is a boss stage. In each phase's last 0.5 s the
    /// speed blends toward the next phase's speed: Lerp(future, current, t/0.5) gives the current
    /// speed at 0.5 s left, halfway at 0.25 s, and the next speed at 0 s.
    /// </summary>
    private IEnumerator ApplyBossPhases(BossStage bossStage)
    {
        if (bossStage.phases == null || bossStage.phases.Length == 0)
        {
            // Create a default boss phase
            bossStage.phases = new BossPhase[] {
                new BossPhase(){
                    minDuration = 1f,
                    maxDuration = 2f,
                    speed = bossStage.speed
                }
            };
        }

        //Start with first index
        int phaseIndex = 0;
        while(_isBossStage)
        {
            BossPhase curPhase = bossStage.phases[phaseIndex];

            float newSpeed = _isSpeedInversed && bossStage.inverseOnHit ? -curPhase.speed : curPhase.speed;

            _track.ApplySpeedToTargets(newSpeed);

            
            float phaseTimeLeft = curPhase.GetDuration();
            while (phaseTimeLeft >= 0  )
            {
                // A boss hit mid-phase reapplies the speed at once with its new sign.
                if (_bossHitFlag)
                {
                    //Apply
                    _bossHitFlag = false;

                    newSpeed = _isSpeedInversed && bossStage.inverseOnHit ? -curPhase.speed : curPhase.speed;

                    _track.ApplySpeedToTargets(newSpeed);
                }
                else if (phaseTimeLeft <= 0.5f)
                {
                    //Lerp into next phase
                    float futureSpeed = ( phaseIndex+1 >= bossStage.phases.Length ) ? 
                        bossStage.phases[0].speed : bossStage.phases[phaseIndex+1].speed;

                    //Check inversion
                    if (_isSpeedInversed && bossStage.inverseOnHit)
                    {
                        futureSpeed *= -1;
                    }
                    float newSpeedVal = Mathf.Lerp( futureSpeed, newSpeed,  phaseTimeLeft / 0.5f);

                    _track.ApplySpeedToTargets(newSpeedVal);
                }
                
                yield return null;
                phaseTimeLeft -= Time.deltaTime;
            }

            phaseIndex ++;
            if(phaseIndex >= bossStage.phases.Length)
                phaseIndex = 0;
        }
    }

    /// <summary>
    /// Restores the time scale in case the game ended during a save-me prompt. It removes the
    /// targets and saves the best stage and the played-gun list.
    /// </summary>
    protected override void OnGameOver(bool isNewBestScore)
	{
		Time.timeScale = 1f;
		_gameOverFlag = true;
		_player.StopSpin(true);

        for (int i = 0; i < spawnedTargets.Count; i++)
		{
			if(spawnedTargets[i] != null)
			{
				Destroy(spawnedTargets[i].gameObject);
			}
		}
        spawnedTargets.Clear();

        bestStage = _stageCount;
        SetPlayedGunsPref();
        //Progression
        SingletonMB<ProgressionManager>.instance.GameEnded();

        isPlaying = false;
        _player.canFire(true);
    }

    /// <summary>
    /// Valid only while _currentBoss is set, that is on a boss stage that picked a BossStage;
    /// otherwise _currentBoss is null.
    /// </summary>
    public int GetCurrentBossLife()
    {
        return _currentBoss.bossHp;
    }

    public string GetCurrentBossName()
    {
        return _currentBoss.bossName;
    }

    public Sprite GetCurrentBossSprite()
    {
        return _currentBoss.bossSprite;
    }

    protected override void OnPause()
    {
        base.OnPause();
    }

    protected override void OnContinue()
    {
        base.OnContinue();
    }

//Progression
    private void InitialMissionProgression()
    {
        SingletonMB<ProgressionManager>.instance.GameStarted();
        //Achievements
        SGAchievements.Increment(SGAchievements.AchievementType.Games, 1);

        SingletonMB<ProgressionManager>.instance.ResetMissionIfObjectiveNotReached("FinishStagesInARowWithoutMissingAShot");
        SingletonMB<ProgressionManager>.instance.ResetMissionIfObjectiveNotReached("ReachShotstreak");
        if(SingletonMB<ProgressionManager>.instance.IsDailyMission("PlayWithDifferentGuns"))
        {
            string gunId = (SingletonMB<SkinManager>.instance.GetSelectedSkin("Gun") as SGSkinData).id;
            if(_mission_playedWithGuns.IndexOf(gunId) < 0)
            {
                _mission_playedWithGuns.Add(gunId);
                SGAchievements.Increment(SGAchievements.AchievementType.DifferentGuns, 1);
            }
        }
        else
        {
            _mission_playedWithGuns.Clear();
        }
    }

    /// <summary>
    /// Ids are joined with '|', and GetPlayedGunsPref splits them back on load.
    /// </summary>
    private void SetPlayedGunsPref()
    {
        string joinedIds = string.Join("|", _mission_playedWithGuns.ToArray());
        PlayerPrefs.SetString(_mission_playedGunsKey, joinedIds);
    }

    private void GetPlayedGunsPref()
    {
        // The saved list is loaded only while the daily mission is active.
        if(SingletonMB<ProgressionManager>.instance.IsDailyMission("PlayWithDifferentGuns"))
        {
            string[] ids = PlayerPrefs.GetString(_mission_playedGunsKey).Split('|');
            _mission_playedWithGuns = new List<string>(ids);
        }
    }
}
