using UnityEngine;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Class for moving a object betwenn two positions and rotations in a determined time
    /// </summary>
    public class MoveObject : MonoBehaviour
    {
        // Target of the new movement
        public Vector3 TargetPosition = Vector3.zero;
        // Target rotation of the movement
        public Quaternion TargetRotation = Quaternion.identity;

        // Is moving activated?
        public bool Move;

        // Is rotation activated?
        public bool Rotate;

        // Time needed for the movement to be finished
        public float TimeToFinish = 2f;

        // Elapsed time
        private float timer = 0f;

        /// <summary>
        /// These are taken in Start, so the object has to be in its start place before this
        /// component's first frame.
        /// </summary>
        private Vector3 startPosition;
        private Quaternion startRotation;

        private Transform trans;

        // Middle point for the bezter movement
        public Vector3 bezierPoint;

        // Start position setting
        public Vector3 startPos;

        // Is bezier method activated
        public bool useBezier;

        // Is rotation for the direction of the movement activated?
        public bool RotateToMovement;
        // Backup of last position for the movement direction calculation
        private Vector3 LastPosition;

        // Maximum turn of the object during a rotation change
        public float MaxRotationSpeed;

        // Is the movement value should be saved in the animator
        public bool SetMovementMultipliere;
        // Name of the parameter saved in the object
        public string MultipliereName;

        // Initialize the object
        void Start()
        {
            // Read the objects transform
            trans = this.GetComponent<Transform>();

            // Save first state. Needed for the movementdirection
            LastPosition = trans.position;
            // Set start position and rotation
            startPosition = trans.position;
            // startPos is not used here; the transform's own position is always the start.
            startRotation = trans.rotation;
            // Reset timer
            timer = 0;
        }

        /// <summary>
        /// Do the movement and rotation and count the timer
        /// </summary>
        void Update()
        {
            // Are there any changes?
            if (this.TargetPosition != Vector3.zero || this.TargetRotation != Quaternion.identity)
            {
                // Count timer. Work with unscaled time to ignore the pausemode
                timer += Time.unscaledDeltaTime;

                // Do the movement
                if (Move == true)
                {
                    // From pointa via pointb to pointc?
                    if (useBezier)
                    {
                        // Do movement on two (straight) lines between a, b and c
                        Vector3 m1 = Vector3.Lerp(startPosition, bezierPoint, timer / TimeToFinish);
                        // Two lerps and then a lerp between them give a quadratic Bezier curve
                        // through bezierPoint; at the midpoint of the time, the point is
                        // 0.25*start + 0.5*bezier + 0.25*target.
                        Vector3 m2 = Vector3.Lerp(bezierPoint, TargetPosition, timer / TimeToFinish);
                        // Connect the two line movements
                        trans.position = Vector3.Lerp(m1, m2, timer / TimeToFinish);
                    }
                    else
                    { // Regular movement
                        // The factor t goes above 1 in the last frame; Vector3.Lerp clamps it, so
                        // the object stops exactly at the target.
                        trans.position = Vector3.Lerp(startPosition, TargetPosition, timer / TimeToFinish);
                    }

                    // Do rotation change
                    if (RotateToMovement)
                    {
                        // Wanted rotation
                        Quaternion toRotation = Quaternion.LookRotation(trans.position - LastPosition);

                        // Rotate over time to the wanted resultat
                        trans.rotation = Quaternion.RotateTowards(trans.rotation, toRotation, MaxRotationSpeed);
                        // When the object did not move this frame, LookRotation gets a zero
                        // vector.
                        LastPosition = trans.position;
                    }

                    // Save values to animator for dippings on animation speed
                    if (SetMovementMultipliere)
                    {
                        // Move by walkspeed (2 by default)
                        float walkMultiplier = Vector3.Distance(startPosition, TargetPosition) / TimeToFinish / 2f;

                        // Save values to animator
                        this.GetComponent<Animator>().SetFloat(MultipliereName, walkMultiplier);
                    }
                }

                // Do rotation
                if (Rotate)
                {
                    // With Move and no target position (zero) but a target rotation, the object
                    // moves toward the world origin.
                    trans.rotation = Quaternion.Lerp(startRotation, TargetRotation, timer / TimeToFinish);
                }

                // Delete myself
                if (timer / TimeToFinish >= 1)
                {
                    // Only this component is destroyed, not the GameObject, so the object stays
                    // where it ended.
                    Destroy(this);
                }
            }
            else
            { // Delete myself
                // A zero position together with an identity rotation means there is nothing to do,
                // so the component removes itself on its first frame.
                Destroy(this);
            }
        }
    }
}
