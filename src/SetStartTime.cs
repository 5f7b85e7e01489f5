using UnityEngine;
namespace Brimerel{
	[RequireComponent(typeof(AudioSource))]
public class SetStartTime : MonoBehaviour {
	public float startTime;
	// Use this for initialization
	void Start () {
		// Setting time before Play makes playback begin at startTime seconds into the clip.
		AudioSource audio=GetComponent<AudioSource>();
		audio.time=startTime;
		audio.Play();
	}
	
	// Update is called once per frame
	void Update () {
	}
}
}
