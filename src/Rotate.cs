/*
 * Spins an object every frame at a per-axis speed in degrees, and can also pin its position each
 * frame. It either adds one frame's step or sets the angle directly from elapsed time.
 */
using UnityEngine;

namespace Brimerel{
public class Rotate : MonoBehaviour {
	public Vector3 speed;
	public Vector3 randomStartRotation;
	private Quaternion startRotation;
	public bool useUnscaledTime;
	public bool totalTime;
    public bool lockPosition = true;
    public bool worldPosition = true;
    public Vector3 position = new Vector3();
	public bool world = true;
	// Use this for initialization
	void Start () {
		// Adds a random start tilt per axis, up to randomStartRotation. For example, 90 on Y with
		// a Random.value of 0.5 turns 45 degrees.
		startRotation= transform.rotation* Quaternion.Euler(Vector3.Scale(randomStartRotation,new Vector3(Random.value,Random.value,Random.value)));
		transform.rotation=startRotation;
		// With world off, total-time mode turns the local rotation, so it starts from the local one.
		if(!world){
			startRotation=transform.localRotation;
		}
	}
	
	// Update is called once per frame
	void Update () {
        // Pinning runs before rotating, in world or local space as worldPosition chooses.
        if (lockPosition)
        {
            if (worldPosition)
            {
                transform.position = position;
            }
            else
            {
                transform.localPosition = position;
            }
        }

		// Per-frame mode adds delta-based steps on top of the current rotation.
		if(!totalTime){
		if(world){
			transform.rotation*=Quaternion.Euler(speed*(useUnscaledTime?Time.unscaledDeltaTime:Time.deltaTime));
		}else{
			transform.localRotation*=Quaternion.Euler(speed*(useUnscaledTime?Time.unscaledDeltaTime:Time.deltaTime));
		}
		}else{
		if(world){
			// Total-time mode sets the angle outright: speed 10 on Y at time 3 gives 30 degrees
			// past startRotation.
			transform.rotation=startRotation*Quaternion.Euler(speed*(useUnscaledTime?Time.unscaledTime:Time.time));
		}else{
			transform.localRotation=startRotation*Quaternion.Euler(speed*(useUnscaledTime?Time.unscaledTime:Time.time));
		}
		}
	}
}
}
