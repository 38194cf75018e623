/*
 * Save-me prompt, opened whenever GameOverManager raises onSaveMePrompted, with the gun unable to
 * fire while it is shown. It keeps one bullet graphic per whole second of the save-me duration.
 * For each elapsed second, one bullet is launched out in a cone and pulled down by a reduced
 * custom gravity, with haptic and sound feedback. While the view is active, automatic physics is
 * off and the scene is stepped by hand with Physics.Simulate, scaled from unscaled time. The
 * prompt ends on save, on skip or when the time runs out, and each of these calls canFire(true).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using UnityEngine.UI;


namespace TORDATRA.TelbetorStarterKit
{
    public class SaveMeView : View
    {
        [SerializeField]
        protected GameObject _skipButton;
        [SerializeField]
        protected Text _timerDisplayText;
        [SerializeField]
        protected float _skipDelay = 0.5f;
        [SerializeField]
        private Transform _bullet;
        [SerializeField]
        private TMPro.TextMeshProUGUI _scoreText = null;

        [SerializeField]
        private Haptic.FeedbackMode _hapticFeedback;
        [SerializeField]
        private AudioClip _soundFeedback;

        private global::Gun _gun;

        [SerializeField]
        private Transform _flyingBulletsParent;

        [SerializeField]
        private float _bulletForce = 100;
        [SerializeField]
        private float _bulletTorque = 100;
        [SerializeField]
        private float _physicsSpeedMultiplier = 50;
        [SerializeField]
        private float _coneAngle = 40;

        public float factorForce = 60;

        float _nextSecond;
        Transform[] _bullets;
        Transform[] _physicalizedBullets;

        private Transform _bulletsContainer;

        List<Rigidbody> bulletsWithGravity = new List<Rigidbody>();

        protected override void OnInitialize()
        {
            // The event opens this view directly; OnDestroy removes the same handler.
            GameOverManager.onSaveMePrompted += base.Open;

            // Needs an object tagged Player with a Gun component present at initialisation.
            _gun = GameObject.FindGameObjectWithTag("Player").GetComponent<global::Gun>();

            // The cast truncates, so a duration of 3.7 gives 3 bullets. Slot 0 reuses the scene
            // bullet, and the rest are clones under the same parent.
            int amount = (int)GameOverManager.instance.saveMeDuration;
            _bullets = new Transform[amount];
            _physicalizedBullets = new Transform[amount];

            _bullets[0] = _bullet;
            // Child 0 is the physical part that flies away. It is kept here so OnOpen can reattach
            // it to its holder.
            _physicalizedBullets[0] = _bullet.GetChild(0);
            for (int i = 1; i < amount; i++)
            {
                _bullets[i] = Instantiate(_bullet, _bullet.parent);
                _physicalizedBullets[i] = _bullets[i].GetChild(0);
            }
        }

        protected override void OnOpen()
        {
            _nextSecond = 0;

            _gun.canFire(false);

            int index = 0;

            foreach (var bullet in _bullets)
            {
                // Brings back bullets launched in an earlier prompt before their rigidbodies are
                // reset.
                _physicalizedBullets[index].SetParent(bullet);
                index++;

                var rb = bullet.GetComponentInChildren<Rigidbody>();
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                // Gravity stays off here because falling comes only from UpdateBulletsFall, and
                // only after launch.
                rb.useGravity = false;
                var rectTransform = rb.transform as RectTransform;
                rectTransform.anchoredPosition = Vector2.zero;
                rectTransform.localRotation = Quaternion.identity;
            }

            // Bullets from the previous prompt stop receiving custom gravity.
            bulletsWithGravity.Clear();

            StartCoroutine(SimulatePhysicsManually());

            _scoreText.text = StatsManager.instance.currentScore.ToString();

            // Timer shows the skip button again once _skipDelay seconds of save-me time have
            // passed.
            _skipButton.SetActive(false);

            StartCoroutine(Timer());
        }

        protected override void OnClose()
        {
            Physics.autoSimulation = true;
        }

        public void OnSaveButton()
        {
            GameOverManager.instance.UseSaveMe();
            Close();
            _gun.canFire(true);
        }

        public void OnSkipButton()
        {
            GameOverManager.instance.ForceStopSaveMe();
            Close();
            _gun.canFire(true);
        }

        private IEnumerator Timer()
        {
            var gameOverMgr = GameOverManager.instance;

            // Starting remaining time, so the elapsed time is saveMeTime minus the current
            // remaining time.
            var saveMeTime = gameOverMgr.remainingSaveMeTime;

            bool skipButtonDisplayed = false;
            // The loop also stops if the view is deactivated, for example after save or skip.
            while (gameOverMgr.remainingSaveMeTime > 0 && gameObject.activeInHierarchy)
            {
                if (saveMeTime - gameOverMgr.remainingSaveMeTime >= _skipDelay && !skipButtonDisplayed)
                {
                    _skipButton.SetActive(true);
                    skipButtonDisplayed = true;
                }

                if (_timerDisplayText != null)
                {
                    // The format "{0:0}" rounds to whole seconds, so 2.6 shows as "3 s".
                    _timerDisplayText.text = string.Format("{0:0} s", gameOverMgr.remainingSaveMeTime);
                }

                OnTimerProgress(saveMeTime - gameOverMgr.remainingSaveMeTime, saveMeTime);

                yield return null;
            }

            if (gameObject.activeInHierarchy)
            {
                Close();
            }

            _gun.canFire(true);
        }

        protected virtual void OnTimerProgress(float elapsedtime, float totaltime)
        {
            // Launches at most one bullet per call, once per whole second elapsed; _nextSecond
            // counts the launches so far.
            if (elapsedtime >= _nextSecond)
            {
                // Bullets launch from the last slot backwards: with a total of 3, the indices are
                // 2, 1, 0. The clamp keeps later seconds in range.
                var bulletIndex = Mathf.Clamp((int)(totaltime - _nextSecond - 1), 0, _bullets.Length - 1);
                StartCoroutine(DelayedBulletLaunch(_bullets[bulletIndex].GetComponentInChildren<Rigidbody>()));
                _nextSecond++;
            }
        }

        private IEnumerator DelayedBulletLaunch(Rigidbody bullet)
        {
            // The realtime delay ignores timeScale, like the manual physics stepping.
            yield return new WaitForSecondsRealtime(0.5f);
            bullet.transform.SetParent(_flyingBulletsParent);

            // A unit circle centred at cot(half angle) above the origin keeps every direction
            // within a cone around up. For 40°, the centre sits at about 2.75, giving directions
            // within about 21° of vertical.
            float circleOffsetY = 1 / Mathf.Tan(_coneAngle * Mathf.Deg2Rad * 0.5f);
            // Example: a force of 100 divided by factorForce 60 gives an impulse of about 1.67.
            Vector3 force = ((new Vector2(0, circleOffsetY) + Random.insideUnitCircle).normalized * _bulletForce) / factorForce;
            
            bullet.AddForce(force, ForceMode.Impulse);
            bullet.AddRelativeTorque(Vector3.forward * _bulletTorque, ForceMode.Impulse);
            Vibration.Haptic(_hapticFeedback, false);
            SoundManager.instance.PlaySfx(_soundFeedback, true, 1f, false, true);

            // Only launched bullets are added here, so custom gravity never acts on bullets still
            // in their holders.
            bulletsWithGravity.Add(bullet);
        }

        // Simulate gravity of bullets with a custom factor
        private void UpdateBulletsFall()
        {
            foreach (var b in bulletsWithGravity)
            {
                // Gravity is scaled by the same factor as the launch force: 9.81 / 60 ≈ 0.16,
                // applied at the next Physics.Simulate.
                b.AddForce(-Vector3.up * 9.81f / factorForce);
            }
        }

        private IEnumerator SimulatePhysicsManually()
        {
            Physics.autoSimulation = false;
            while (gameObject.activeInHierarchy)
            {
                // Unscaled time keeps physics running while paused. With a multiplier of 50, a
                // 0.016 s frame simulates 0.8 s.
                Physics.Simulate(Time.unscaledDeltaTime * _physicsSpeedMultiplier);
                UpdateBulletsFall();
                yield return null;
            }
            Physics.autoSimulation = true;
        }

        private void OnDestroy()
        {
            GameOverManager.onSaveMePrompted -= base.Open;
        }

        private void OnApplicationQuit()
        {
            // Restores normal time and automatic physics if the app quits while the prompt is
            // open.
            Time.timeScale = 1;
            Physics.autoSimulation = true;
        }
    }
}
