/*
 * Plays a damage animation: ApplyDamage fires the Animator trigger "Start", using the Animator
 * fetched in Start, which RequireComponent guarantees is present.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel
{
    [RequireComponent(typeof(Animator))]
    public class DamageIndicator : MonoBehaviour
    {
        public float minSpeed = 1f;
        public float maxSpeed = 3f;
        public float activateBelow = 0.333f;

        private Animator animator;
        private Graphic graphic;

        void Start()
        {
            animator = GetComponent<Animator>();
        }

        public void ApplyDamage()
        {
            animator.SetTrigger("Start");
        }
    }
}
