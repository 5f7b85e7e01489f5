/*
 * Plays the castle spawn sequence. Start hides the castle and glow meshes, turns on dust and
 * starts the spawn sound. Update plays "CastleSpawn" once half a dust lifetime has passed. After
 * CastleStopParticles stops the dust and a full dust lifetime has passed, Update shows the meshes
 * and destroys this animator object. Update also stops the spawn sound when timeScale becomes 0
 * and restarts it at the saved time.
 */
namespace Brimerel.BaseScripts
{
	using AudioScripts;
	using UnityEngine;

	public class CastleAnimatorScript : MonoBehaviour {

		public GameObject Castle;
		public GameObject Glow;
		public ParticleSystem Dust;

		float timeStart;
		float timeEnd;
		bool endAnimation = false;
		bool startAnimation = true;

		float audioTime = 0f;

		bool isPlaying = false;
		bool isStopped = false;

		// Use this for initialization
		void Start () {
			Castle.GetComponent<MeshRenderer> ().enabled = false;
			Glow.GetComponent<MeshRenderer> ().enabled = false;

			var em = Dust.emission;
			em.enabled = true;

			timeStart = Time.time;

			//PLAY SOUND
			if (ownSfxAudioController.main != null)
				ownSfxAudioController.main.PlaySound(ownSfxAudioController.SfxSoundTypes.CastleAnimation);
		}

		void Update() {
			// The playing state and time of the sound are saved once per pause; isStopped keeps
			// this from repeating every frame.
			if (Time.timeScale == 0 && !isStopped) {
				isStopped = true;
				if (ownSfxAudioController.main != null) {
					isPlaying = ownSfxAudioController.main.castleAnimationSound.isPlaying;
					audioTime = ownSfxAudioController.main.castleAnimationSound.time;
					ownSfxAudioController.main.castleAnimationSound.Stop ();
				}
			}
			if (Time.timeScale > 0f && isStopped) {
				// If the sound was not playing at pause, isStopped stays true and nothing is
				// restarted.
				if (isPlaying) {
					isStopped = false;
					if (ownSfxAudioController.main != null) {
						ownSfxAudioController.main.castleAnimationSound.Play ();
						ownSfxAudioController.main.castleAnimationSound.time = audioTime;
					}
				}
			}
				
			if (startAnimation && Time.time - timeStart > Dust.startLifetime / 2) {
				GetComponent<Animator>().Play("CastleSpawn");
				startAnimation = false;
			}	

			if (endAnimation && Time.time - timeEnd > Dust.startLifetime) {
				Destroy (Dust);
				Castle.GetComponent<MeshRenderer>().enabled = true;
				Glow.GetComponent<MeshRenderer>().enabled = true;

				Destroy (transform.gameObject);
			}
		}

		public void CastleStopParticles()
		{
			timeEnd = Time.time;
			var em = Dust.emission;
			em.enabled = false;
			endAnimation = true;
		}
	}	
}
