/*
 * A crystal that units can hit. Damage lowers its health, and once health is at or below zero the
 * next Update spawns an explosion and destroys the crystal. Start creates its health bar and
 * places it under the enemy life bar. Hit tests use the first child BoxCollider projected onto the
 * XZ plane and, unlike the boss, accept attackers of any player.
 */
using Brimerel.UI;
using Brimerel.UnitScripts;
using UnityEngine;
using UnityEngine.Networking;

namespace Brimerel.Bosses.World3
{
    public class BossWorld3Crystal : Attackable
    {
        // Variables
      
        private BoxCollider _collider;
        public GameObject CrystalExplosionGameObject;
        private HealthBarNew _healthbarCrystal;
        public HealthBarNew HealthbarCrystalGameObject;

        public override void Start()
        {
            base.Start();

            _healthbarCrystal = Instantiate(HealthbarCrystalGameObject);
            _healthbarCrystal.attackable = this;
            _healthbarCrystal.transform.SetParent(CollectionGUI.main.lifebarEnemy.transform, false);
        }

        /// <summary>
        /// The collider is looked up on first use and cached; the rect spans the collider's world
        /// bounds in x and z.
        /// </summary>
        private Rect GetRect()
        {
            if (_collider == null)
            {
                _collider = GetComponentInChildren<BoxCollider>();
            }

            Rect rect = new Rect(0,0,0,0);
            rect.min = new Vector2(_collider.bounds.min.x, _collider.bounds.min.z);
            rect.max = new Vector2(_collider.bounds.max.x, _collider.bounds.max.z);
            return rect;
        }

        public override bool IsInAttackRange(Vector3 attacker, int player = -1)
        {
            return GetRect().Contains(new Vector2(attacker.x, attacker.z), true);
        }

        public override void GiveDamage(int damage, Unit unit)
        {
            // Health has no lower bound; a negative value is handled by Update the same way as
            // zero.
            Health -= damage;
        }
        
        private void Update()
        {
            if (Health <= 0)
            {
                var instantiated = Instantiate(CrystalExplosionGameObject.gameObject, transform.position, Quaternion.identity);
                instantiated.GetComponent<Despawn>().enabled = true;
                // Unity destroys the object at the end of the frame, so the explosion is spawned
                // only once.
                Despawn();
            }
        }

        void Despawn()
        {
            Destroy(gameObject);
        }

        private void UNetVersion()
        {

        }

        /// <summary>
        /// Only defers to Attackable; the crystal syncs nothing of its own.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            var retval = base.OnSerialize(writer, forceAll);

            return retval;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }
}
