/*
 * Abstract base for 2D trigger objects: each subclass must implement OnTriggerEnter2D, which Unity
 * calls when a collider enters its trigger.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit.Gameplay
{
    public abstract class Obstacle2D : MonoBehaviour
    {
        // ---------------------------------------------------------------------
        // Protected abstract functions
        // ---------------------------------------------------------------------
        protected abstract void OnTriggerEnter2D(Collider2D collider);
    }
}
