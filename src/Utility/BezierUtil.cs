using UnityEngine;

namespace Brimerel.Utility
{
    /// <summary>
    /// Quadratic Bezier curves for flights and the boss's movement legs.
    /// </summary>
    public static class BezierUtil
    {
        /// <summary>
        /// One leg. A TravelSpeed of -1 means the mover uses its own speed.
        /// </summary>
        public class BezierCurve
        {
            public Vector3 StartPoint;
            public Vector3 Mid;
            public Vector3 EndPoint;
            public float TravelSpeed = -1;
        }

        /// <summary>
        /// At t of 1 or more the end point itself is returned, so callers can test landing with ==.
        /// </summary>
        public static Vector3 Position(Vector3 start, Vector3 mid, Vector3 end, float t)
        {
            if (t >= 1f)
                return end;
            float u = 1f - t;
            return u * u * start + 2f * u * t * mid + t * t * end;
        }

        /// <summary>
        /// The progress step that moves speed * deltaTime units along the curve from progress t:
        /// the distance divided by the length of the curve's derivative at t. A curve without
        /// length finishes at once.
        /// </summary>
        public static float CalculateDeltaTime(BezierCurve curve, float t, float deltaTime, float speed)
        {
            Vector3 derivative = 2f * (1f - t) * (curve.Mid - curve.StartPoint) + 2f * t * (curve.EndPoint - curve.Mid);
            float length = derivative.magnitude;
            if (length <= Mathf.Epsilon)
                return 1f;
            return speed * deltaTime / length;
        }
    }
}
