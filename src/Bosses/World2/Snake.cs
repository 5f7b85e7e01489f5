/*
 * Makes a chain of segment transforms trail a head like a snake body and adds shake waves that
 * travel along it. Start records the head and segment positions as a trail of points. Each frame,
 * once the head is SegmentSpacing away from the newest point, a new point is pushed at the head
 * and the oldest is dropped. Each segment is placed between two neighboring points by the fraction
 * of spacing covered, and turned between the directions of the adjacent stretches. AddShakeEffect
 * starts a wave whose position moves along the segment indices and drives a z roll offset per
 * segment.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Brimerel.Bosses.World2
{
    public class Snake : MonoBehaviour {
        public Transform Head;
        public Transform[] Segments;
        /// <summary>
        /// Holds Segments.Length + 1 points: index 0 is the newest, at the head, and segment i sits
        /// between points i+1 and i.
        /// </summary>
        private List<Vector3> RecordedPoints;
        public float SegmentSpacing;

        [SerializeField]
        private List<float> WavePoints = new List<float>();
        [SerializeField]
        private float ShakeTotalSpeed = 5;
        [SerializeField]
        private float ShakeSpeed = 30;
        [SerializeField]
        private float ShakeIntensity = .4f;

        private List<float> SegmentShakeIntensity = new List<float>();
        private List<Quaternion> SegmentRotationOffsets = new List<Quaternion>();

        // Use this for initialization
        void Start () {
            RecordedPoints = new List<Vector3>() { Head.position };
            foreach (var T in Segments)
            {
                RecordedPoints.Add(T.position);
                SegmentRotationOffsets.Add(Quaternion.identity);
                SegmentShakeIntensity.Add(0);
            }
        }

        // Update is called once per frame
        private void Update () {
            UpdateShakeIntensity();
            var dist = (Head.position - RecordedPoints[0]).magnitude;
            // Only one point is added per frame, however far the head moved. For example, spacing
            // 2 and a move of 2.5 give dist 0.5 after the modulo, so the interpolation fraction is
            // 0.25.
            if (dist >= SegmentSpacing) {
                RecordedPoints.RemoveAt(RecordedPoints.Count - 1);
                RecordedPoints.Insert(0, Head.position);
                dist %= SegmentSpacing;
            }
            // When dist is exactly 0, as when the head has not moved, the segments keep last
            // frame's pose.
            if (dist != 0) {
                var position = Vector3.Lerp(RecordedPoints[1], RecordedPoints[0], dist/SegmentSpacing);
                Segments[0].position = position;
                // LookRotation is skipped for zero vectors, which happen when two trail points
                // coincide.
                if (RecordedPoints[0] - RecordedPoints[1] != Vector3.zero && Head.position - RecordedPoints[0] != Vector3.zero)
                    Segments[0].rotation = Quaternion.Slerp(Quaternion.LookRotation(RecordedPoints[0] - RecordedPoints[1]), Quaternion.LookRotation(Head.position - RecordedPoints[0]), dist / SegmentSpacing);
                for (var i = 1; i < Segments.Length; i++) {
                    position = Vector3.Lerp(RecordedPoints[i + 1], RecordedPoints[i], dist/SegmentSpacing);
                    Segments[i].position = position;

                    if (RecordedPoints[i] - RecordedPoints[i+1] != Vector3.zero && RecordedPoints[i-1] - RecordedPoints[i] != Vector3.zero)
                    {
                        Segments[i].rotation = Quaternion.Slerp(Quaternion.LookRotation(RecordedPoints[i] - RecordedPoints[i+1]), Quaternion.LookRotation(RecordedPoints[i - 1] - RecordedPoints[i]), dist / SegmentSpacing);
                        // The shake offset multiplies on the right, so it rolls the segment about
                        // its own z axis after the trail rotation is set.
                        Segments[i].rotation *= SegmentRotationOffsets[i];
                    }
                }
            }
        }
        
        /// <summary>
        /// The index is the segment position where the wave starts. It is stored as a float so it
        /// can advance smoothly.
        /// </summary>
        public void AddShakeEffect(int index=0)
        {
            WavePoints.Add(index);
        }

        private void UpdateShakeIntensity()
        {
            for (int i = 0; i < SegmentShakeIntensity.Count; i++)
            {
                SegmentShakeIntensity[i] = 0;
            }
            for (int i = 0; i < WavePoints.Count; i++)
            {
                var pos = WavePoints[i];
                for (int j = 0; j < SegmentShakeIntensity.Count; j++)
                {
                    // The intensity is 1 − 0.1·(j − pos)². A segment gets 1 at the wave, 0.9 one
                    // segment away and 0.1 three away, and nothing beyond about 3.16. Where waves
                    // overlap, the highest value wins.
                    var intensity = -.1f * Mathf.Pow(((j * 1) - pos), 2) + 1;
                    if(intensity > SegmentShakeIntensity[j]) SegmentShakeIntensity[j] = Mathf.Clamp(intensity, 0, 1f);
                }
                // Waves advance ShakeTotalSpeed segments per second on unscaled time, so they keep
                // moving when timeScale is 0.
                WavePoints[i] += Time.unscaledDeltaTime * ShakeTotalSpeed;
            }
            // The loop runs over an array copy because waves are removed during it. A wave is
            // dropped once it is more than 5 past the segment count.
            foreach (var i in WavePoints.ToArray())
            {
                if (i > (SegmentShakeIntensity.Count + 5))
                {
                    WavePoints.Remove(i);
                }
            }

            for (int i = 0; i < SegmentShakeIntensity.Count; i++)
            {
                // The z component swings between ±(intensity × ShakeIntensity). With full
                // intensity and the default 0.4, that is −0.4 to 0.4 at ShakeSpeed radians per
                // second of game time.
                SegmentRotationOffsets[i] = new Quaternion(0, 0, Mathf.Sin(Time.time * ShakeSpeed) * SegmentShakeIntensity[i] * ShakeIntensity, 1);
            }
        }
    }
}
