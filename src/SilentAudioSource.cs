/*
 * Sits beside an AudioSource with an audio filter callback that leaves the sample buffer
 * untouched.
 */
using UnityEngine;
namespace Brimerel
{
	[RequireComponent(typeof(AudioSource))]
	public class SilentAudioSource : MonoBehaviour
	{

		void OnAudioFilterRead(float[] data, int channels)
		{
			
			
		}
	}
}
