/*
 * Randomizes splash screen animation. Start sets a random Animator speed from 1 to 1.5, and each
 * FixedUpdate writes a random integer from 0 to 29 into the ShowCase parameter.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Brimerel.Utility {
    public class SplashscreenAnimationController : MonoBehaviour
    {
        public SplashscreenAnimationController()
        {
        }

        // Use this for initialization
        void Start()
        {
            GetComponent<Animator>().speed = UnityEngine.Random.Range(1f, 1.5f);
        }

        void FixedUpdate()
        {
            GetComponent<Animator>().SetInteger("ShowCase", UnityEngine.Random.Range(0, 30));
        }
    }
}
