/*
 * Feeds the sibling Turret its targets on the server. On each physics step it checks every
 * enemy-team Unit in Unit.UnitList and every Attackable in UnitAttack.AttackList. Each one inside
 * targetradius, measured on the horizontal XZ plane, is added to the turret, and each one outside
 * is removed. Start must first find Base on the direct parent and Turret on the same object.
 */
using UnityEngine;
using Brimerel.UnitScripts;

namespace Brimerel.BaseScripts {
    public class TurretFindTarget : MonoBehaviour {

        private Turret turretScript;
        private Base myBase;

        /// <summary>
        /// Horizontal reach in world units; an object exactly at this distance counts as out of
        /// range.
        /// </summary>
        [SerializeField]
        private float targetradius = 15.0f;

        void Start() {
            myBase = this.transform.parent.gameObject.GetComponent<Base>();
            turretScript = GetComponent<Turret>();
        }

        void FixedUpdate() {
            if (turretScript.ParentBaseScript.isServer) {
                foreach (Unit ug in Unit.UnitList) {
                    if (ug) {
                        // Only Units are filtered by team.
                        if (myBase.Team != ug.Team) {
                            if (inTargetRange(ug.gameObject)) {
                                turretScript.addTarget(ug.gameObject);
                            } else {
                                turretScript.removeTarget(ug.gameObject);
                            }
                        }
                    }
                }
                // Attackables are added or removed without any team check and without a
                // destroyed-object check.
                foreach (Attackable aa in UnitAttack.AttackList) {
                    if (inTargetRange(aa.gameObject)) {
                        turretScript.addTarget(aa.gameObject);
                    }
                    else {
                        turretScript.removeTarget(aa.gameObject);
                    }
                }
            }
        }
        float getX() {
            return this.transform.position.x;
        }

        float getZ() {
            return this.transform.position.z;
        }

        public bool inTargetRange(GameObject ua) {
            // Height is ignored. With the turret at x 0, z 0 and a target at x 9, z 12, the
            // distance is 15, which is not below 15, so the target is out of range.
            if (Vector2.Distance(new Vector2(getX(), getZ()), new Vector2(ua.transform.position.x, ua.transform.position.z)) < targetradius) {
                return true;
            } else {
                return false;
            }
        }
    }
}
