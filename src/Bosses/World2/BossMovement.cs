/*
 * Moves this object along a queue of quadratic Bézier curves and reports when the queue runs out.
 * The Go/Jump methods clear the queue, fill it with curves and set PathMovement. Update then takes
 * curves from the front one at a time, starting each from the current position, and advances its
 * progress until it reaches 1. When no curve is left it clears PathMovement and raises
 * MovementFinishedNotification. While moving, the rotation eases toward the direction from a
 * lagging sample point to the current position.
 */
using Brimerel.GenerationScripts;
using System.Collections.Generic;
using UnityEngine;
using Brimerel.Utility;

namespace Brimerel.Bosses.World2
{
    public class BossMovement : MonoBehaviour
    {
        public delegate void Notification();

        private Transform trans;

        private List<BezierUtil.BezierCurve> movementList = new List<BezierUtil.BezierCurve>();
        private BezierUtil.BezierCurve currentBezierCurve;
        private bool bezierMove;
        private float movementProgress;
        private Vector3 lastMovementPosition;

        public bool PathMovement;

        public Notification MovementFinishedNotification;

        public float Speed = 15.0f;


        // Update is called once per frame
        void Update()
        {
            if (bezierMove)
            {
                // A TravelSpeed of -1 on the curve means it has no speed of its own, so the
                // component's Speed is passed instead. BezierUtil turns the frame time into a
                // progress step for the curve.
                movementProgress += BezierUtil.CalculateDeltaTime(currentBezierCurve, movementProgress, Time.deltaTime, currentBezierCurve.TravelSpeed != -1 ? currentBezierCurve.TravelSpeed : Speed);
                SmoothMovement(movementProgress);
                // The last step can carry progress past 1. The curve is still evaluated at that
                // value before the move stops.
                if (movementProgress >= 1f)
                    bezierMove = false;
            }
            // A new curve is only started once the current one has finished, so curves run
            // strictly in queue order.
            if (PathMovement && !bezierMove)
            {
                if (movementList.Count > 0)
                    StartBossBezierMovement(movementList[0]);
                else
                {
                    // PathMovement is cleared before the notification fires. A handler that queues
                    // a new path sets it back to true, and that setting is not overwritten.
                    PathMovement = false;
                    MovementFinishedNotification();
                }
            }
        }

        /// <summary>
        /// The curve that starts is always the front of movementList, which is taken out of the
        /// queue. Its start point is overwritten with the current position, so each curve continues
        /// from wherever the object actually is.
        /// </summary>
        public void StartBossBezierMovement(BezierUtil.BezierCurve pathPoint)
        {
            if (trans == null)
                trans = GetComponent<Transform>();
            movementProgress = 0;
            currentBezierCurve = movementList[0];
            movementList.Remove(movementList[0]);
            currentBezierCurve.StartPoint = trans.position;
            bezierMove = true;
        }

        private void SmoothMovement(float t)
        {
            // The sample point only moves once the object is at least 5 units away from it. This
            // makes the facing direction come from a chord of 5 or more units rather than from one
            // frame's tiny displacement.
            if (Vector3.Distance(lastMovementPosition, trans.position) >= 5.0f)
            {
                lastMovementPosition = trans.position;
            }
            

            trans.position = BezierUtil.Position(currentBezierCurve.StartPoint, currentBezierCurve.Mid, currentBezierCurve.EndPoint, t);
            Quaternion rot = Quaternion.LookRotation(trans.position - lastMovementPosition);

            // The turn rate uses Speed, not the curve's TravelSpeed. For example, with Speed 15 at
            // 60 fps the factor is 15 × 0.5 / 60 = 0.125, so each frame closes an eighth of the
            // remaining angle.
            trans.rotation = Quaternion.Slerp(trans.rotation, rot, Time.deltaTime * (Speed * 0.5f));
        }

        private Vector3 Bezier2(Vector3 Start, Vector3 Control, Vector3 End, float t)
        {
            // Quadratic Bézier: (1−t)²·S + 2t(1−t)·C + t²·E. At t = 0.5 this gives 0.25·S + 0.5·C
            // + 0.25·E.
            return (1f - t) * (1f - t) * Start + 2 * t * (1f - t) * Control + t * t * End;
        }

        public void GoNormalToField(Vector3 start, Field end, float time)
        {
            movementList.Clear();

            BezierUtil.BezierCurve point = new BezierUtil.BezierCurve();

            // The end point is halfway between start and the field, lifted 3 units. The control
            // point is the midpoint of start and that end, so the curve is a straight line.
            point.EndPoint = Vector3.Lerp(start, end.transform.position, 0.5f) + Vector3.up * 3.0f;
            point.Mid = start + ((point.EndPoint - start) / 2.0f);
            movementList.Add(point);
            PathMovement = true;
        }

        public void GoNormalToPosition(Vector3 start, Vector3 end, float speed)
        {
            movementList.Clear();

            BezierUtil.BezierCurve point = new BezierUtil.BezierCurve();

            point.EndPoint = end;
            // A control point at the midpoint makes a straight move. The stored speed overrides
            // Speed unless it is -1.
            point.Mid = start + ((point.EndPoint - start) / 2.0f);
            point.TravelSpeed = speed;

            movementList.Add(point);
            PathMovement = true;
        }

        public void JumpFromPositionToField(Vector3 start, Field end, float height, float time)
        {
            movementList.Clear();

            // A negative height gives three curves: sink 20 units below start, travel to 20 units
            // below the field on an arc bent by height, then rise onto the field. Otherwise a
            // single arc is built whose control point is raised by height. A quadratic curve peaks
            // at half the control offset, so height 30 lifts the midpoint 15 units above the
            // chord.
            if (height < 0.0f)
            {
                BezierUtil.BezierCurve p_down_1 = new BezierUtil.BezierCurve();

                p_down_1.EndPoint = start + Vector3.up * -20.0f;
                p_down_1.Mid = start + ((p_down_1.EndPoint - start) / 2.0f);

                movementList.Add(p_down_1);

                BezierUtil.BezierCurve p_down_2 = new BezierUtil.BezierCurve();

                p_down_2.EndPoint = end.transform.position + Vector3.up * -20.0f;
                // The control point is built from the previous curve's planned end point. The
                // actual start is replaced by the live position when the curve begins.
                p_down_2.Mid = movementList[movementList.Count - 1].EndPoint + ((p_down_2.EndPoint - movementList[movementList.Count - 1].EndPoint) / 2.0f) + (Vector3.up * height);

                movementList.Add(p_down_2);

                BezierUtil.BezierCurve p_down_3 = new BezierUtil.BezierCurve();

                p_down_3.EndPoint = end.transform.position;
                p_down_3.Mid = movementList[movementList.Count - 1].EndPoint + ((p_down_3.EndPoint - movementList[movementList.Count - 1].EndPoint) / 2.0f);

                movementList.Add(p_down_3);
            }
            else
            {
                BezierUtil.BezierCurve p_down_1 = new BezierUtil.BezierCurve();

                p_down_1.EndPoint = end.transform.position;
                p_down_1.Mid = start + ((p_down_1.EndPoint - start) / 2.0f) + (Vector3.up * height);

                movementList.Add(p_down_1);
            }
            PathMovement = true;
        }
    }
}
