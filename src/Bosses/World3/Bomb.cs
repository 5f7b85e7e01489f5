/*
 * A thrown bomb that flies in an arc to a target field, then waits there until it explodes or is
 * removed by a click. ThrowTo stores the target and a curve control point. While the bomb flies,
 * Update moves it along the curve and switches to the ground state once it reaches the target. On
 * the ground, Update despawns a defused bomb and otherwise detonates it after a fixed time. One
 * timer runs through both states and is never reset.
 */
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;
using Brimerel.Utility;
using UnityEngine;

namespace Brimerel.Bosses.World3
{
    public class Bomb : MonoBehaviour, IThrowable
    {
        public Field TargetField = null;
        public bool IsFlying = false;
        public bool IsOnGround = false;
        public bool IsDefused = false;

        public float TimeToDetonation;
        public int Radius;

        public float Speed = 40;

        public GameObject BombExplosionGameObject;

        private float timer = 0.0f;
        private Vector3 _middleVector;
        private Vector3 _startVector;


        // Update is called once per frame
        private void Update()
        {
            if (IsFlying)
            {
                timer += Time.deltaTime;

                // timer is passed straight in as the curve parameter, so the position depends on
                // the seconds since the throw.
                transform.position = BezierUtil.Position(_startVector, _middleVector, TargetField.transform.position, timer);

                if (transform.position == TargetField.transform.position)
                {
                    IsOnGround = true;
                    IsFlying = false;

                }

            }
            else if (IsOnGround)
            {
                timer += Time.deltaTime;

                if (IsDefused)
                {
                    Despawn();
                    return;
                }

                // timer has been counting since the throw, so these 6 seconds include the flight.
                if (timer >= 6)
                {
                    Detonate();
                }
            }

        }

        /// <summary>
        /// A click only sets the flag; the bomb is removed on the first frame it is on the ground.
        /// </summary>
        private void OnMouseDown()
        {
            Defuse();
        }

        void Destroy()
        {
            Destroy(gameObject);
        }

        public void ThrowTo(Field f, ElementType t)
        {
            TargetField = f;
            IsFlying = true;

            _startVector = transform.position;
            // The control point is the midpoint of start and target, raised 20 units: start
            // (0,0,0) and target (10,0,0) give (5,20,0).
            _middleVector = 0.5f * (-transform.position + TargetField.transform.position) + transform.position + Vector3.up * 20;
        }

        public void Detonate()
        {
            foreach (Unit unit in TargetField.UnitsOnField)
            {
                // Every unit on the target field takes 40 melee damage; neighbouring fields take
                // none.
                unit.GiveDamage(40, 0, DamageType.Melee);
            }
                

            var instantiated = Instantiate(BombExplosionGameObject.gameObject, transform.position, Quaternion.identity);
            instantiated.GetComponent<Despawn>().enabled = true;
            instantiated.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            Destroy();
        }

        public void Despawn()
        {
            Destroy();
        }

        public void Defuse()
        {
            IsDefused = true;
        }

    }
}
