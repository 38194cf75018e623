using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    // The staging behind the menus: its boss displayer is reachable by the pages
    public class StageStaging : MonoBehaviour
    {
        [SerializeField] private SGSimpleBossDisplayer _bossDisplayer;

        /// <summary>
        /// Static copy set in Awake. With several instances it holds the last one awakened.
        /// </summary>
        public static SGSimpleBossDisplayer _bossScript;

        private void Awake()
        {
            _bossScript = _bossDisplayer;
        }
    }
}
