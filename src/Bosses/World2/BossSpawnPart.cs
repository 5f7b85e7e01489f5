/*
 * Spawns knight units around a field on a timer while activated, until a unit budget is used up.
 * Activate sets the field, budget, interval and units per wave. Update adds up time and, each
 * interval, picks distinct random neighbor fields. It places one knight 6 units from the field
 * centre toward each chosen neighbor, spawns it on the network, registers it on the field and
 * tracks it in UnitList. When the budget reaches zero it raises MaxUnitsSpawnedNotification and
 * switches itself off. Unit deaths remove units from the list and are counted, and any units still
 * alive are killed when this object is destroyed.
 */
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Brimerel.Bosses.World2
{
    public class BossSpawnPart : NetworkBehaviour
    {
        public delegate void Notification();

        public Notification MaxUnitsSpawnedNotification;
        public GameObject Prefab_Knight;

        /// <summary>
        /// Counts the units removed through RemoveUnitFromList. getDeadUnits returns it.
        /// </summary>
        private int deadUnit_count;
        public Field CurrentField;
        public List<Unit> UnitList = new List<Unit>();

        /// <summary>
        /// This is the remaining spawn budget, lowered by one per knight.
        /// </summary>
        public int MaxUnits;
        private float spawnIntervall = 1.0f;
        public int SpawnsProIntervall;

        private Vector3 spawnPosition;
        private Quaternion spawnRotation;

        private bool isActivated;
        private World2Boss boss;

        private void Awake()
        {
            boss = GetComponent<World2Boss>();
        }

        public void Activate(Field field, int maxUnits, float intervall, int spawnsProIntervall)
        {
            CurrentField = field;
            MaxUnits = maxUnits;
            spawnIntervall = intervall;
            SpawnsProIntervall = spawnsProIntervall;
            isActivated = true;
        }

        public void Deactivate()
        {
            isActivated = false;
        }


        /// <summary>
        /// The time since the last wave. It is not reset in Activate, so time carries over a
        /// Deactivate/Activate pair.
        /// </summary>
        private float accumulator;
        void Update()
        {
            if (isActivated)
            {
                // Once the budget is spent, the next active frame fires the notification and
                // stops. Calling Activate with maxUnits 0 fires it on the first active frame.
                if (MaxUnits > 0)
                {
                    accumulator += Time.deltaTime;
                    if (accumulator >= spawnIntervall)
                    {
                        // The neighbors are copied into a new list so picked fields can be removed
                        // without touching the field's own list. SpawnsProIntervall must not
                        // exceed the neighbor count, or an empty list gets indexed.
                        List<Field> neighbors = new List<Field>(CurrentField.GetNeighbors());
                        for (int i = 0; i < SpawnsProIntervall; i++)
                        {
                            if (MaxUnits <= 0)
                                break;

                            // The integer Random.Range excludes its upper bound, so any index in
                            // the list can be picked. Removing the pick keeps each knight in a
                            // wave on a different neighbor.
                            Field neighbor = neighbors[Random.Range(0, neighbors.Count)];
                            neighbors.Remove(neighbor);

                            Vector3 dir = (neighbor.transform.position - CurrentField.transform.position).normalized;

                            spawnRotation = Quaternion.LookRotation(dir);
                            // The knight spawns 6 units from the field centre toward the chosen
                            // neighbor and faces it. A random 0–1 offset on x and z is added on
                            // the next line.
                            spawnPosition = CurrentField.transform.position + dir * 6.0f;

                            GameObject go = Instantiate(Prefab_Knight, spawnPosition + new Vector3(Random.Range(0.0f, 1.0f), 0, Random.Range(0.0f, 1.0f)), spawnRotation);
                            NetworkServer.Spawn(go);
                            go.transform.SetParent(FieldGeneration.main.UnitParent.transform);
                            Unit knight = go.GetComponent<Unit>();

                            knight.lastArrowField = CurrentField;
                            knight.currentField = CurrentField;
                            // The Contains check keeps the knight from being registered on the
                            // field twice.
                            if (!knight.currentField.UnitsOnField.Contains(knight))
                                knight.currentField.UnitsOnField.Add(knight);
                            knight.nextField = neighbor;
                            knight.SendUpdateNextField(neighbor.n, neighbor.m);
                            knight.InitialKnight(boss.Player, boss.Team);

                            UnitList.Add(knight);

                            // This subscription lets a dying knight drop out of UnitList and be
                            // counted.
                            knight.DieNotification += RemoveUnitFromList;

                            MaxUnits--;
                        }

                        // Resetting to zero instead of subtracting the interval throws away any
                        // excess time, so waves are at least one interval apart.
                        accumulator = 0.0f;
                    }
                }
                else
                {
                    if (MaxUnitsSpawnedNotification != null)
                        MaxUnitsSpawnedNotification();
                    isActivated = false;
                }
            }
        }

        public void RemoveUnitFromList(Unit unit, DamageType type)
        {
            // Only units still in the list are counted, so a repeated death report for the same
            // unit counts once.
            if (UnitList.Contains(unit))
            {
                UnitList.Remove(unit);
                deadUnit_count++;
            }
        }

        private void OnDestroy()
        {
            // The loop runs over a copy because die() may trigger DieNotification, which removes
            // entries from UnitList during the loop. The truth test skips units Unity has already
            // destroyed.
            List<Unit> _units = new List<Unit>(UnitList);
            foreach (Unit u in _units)
            {
                if (u)
                {
                    u.die();
                }
            }
        }

        public int getDeadUnits()
        {
            return deadUnit_count;
        }
    }
}
