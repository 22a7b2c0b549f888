/*
 * Fires UnityEvents assigned in the inspector when a 2D collider enters, stays in or leaves this
 * trigger, filtered by tag.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RenleTra
{
    public class TriggerOnTag : MonoBehaviour
    {
        public UnityEvent eventsOnEnter;
        public UnityEvent eventsOnStay;
        public UnityEvent eventsOnExit;
        public string triggerTag;

        void OnTriggerEnter2D(Collider2D other) {
            // Other triggers are ignored, so only non-trigger colliders fire events.
            if (other.isTrigger) return;
            // An empty triggerTag matches every collider; otherwise the collider's tag must equal
            // triggerTag.
            if (other.gameObject.CompareTag(triggerTag) || triggerTag == string.Empty) {
                eventsOnEnter.Invoke();
            }
        }

        void OnTriggerExit2D(Collider2D other) {
            if (other.isTrigger) return;
            if (other.gameObject.CompareTag(triggerTag) || triggerTag == string.Empty) {
                eventsOnExit.Invoke();
            }
        }

        /// <summary>
        /// Runs for each overlapping collider on every physics step, so eventsOnStay can fire many
        /// times a second.
        /// </summary>
        void OnTriggerStay2D(Collider2D other) {
            if (other.isTrigger) return;
            if (other.gameObject.CompareTag(triggerTag) || triggerTag == string.Empty) {
                eventsOnStay.Invoke();
            }
        }
    }
}
