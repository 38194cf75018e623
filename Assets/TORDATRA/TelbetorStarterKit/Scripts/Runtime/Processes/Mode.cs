/*
 * Base asset for a mode driven by MainProcess: Initialize stores the process and then calls
 * OnInitialize, Select calls OnSelected, and OnLeaveMode runs on the outgoing mode. Subclasses
 * override these hooks, which are empty here.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
    [CreateAssetMenu(fileName = "NonGameplayMode", menuName = "Non Gameplay Mode", order = 1)]
    public class Mode : ScriptableObject {
        // === FIELDS ===
        protected MainProcess _process;

        // === PROPERTIES ===
        public int id { get; private set; }

        // === METHODS ===
        // PUBLIC

        public void Initialize(MainProcess process) {
            _process = process;
            OnInitialize();
        }

        public void Select() {
            OnSelected();
        }

        // PROTECTED
        protected virtual void OnInitialize() {

        }

        protected virtual void OnSelected() {

        }

        public virtual void OnLeaveMode() {

        }

        public void SetId(int id) { this.id = id; }

        /// <summary>
        /// A direct cast, so an object that is not a T throws InvalidCastException.
        /// </summary>
        public static T Cast<T>(System.Object o) {
            return (T)o;
        }
    }
}
