/*
 * Opens the platform's tweet composer in the browser with the given text filled in; the text and
 * the language code are URL-escaped into the query string.
 */
using UnityEngine;

namespace Brimerel.SocialScripts
{
    public class TwitterShare : MonoBehaviour {
        const string TWITTER_ADDRESS = "http://twitter.com/intent/tweet";
        const string TWEET_LANGUAGE = "en";

        // Use this for initialization
        void Start () {
            
        }
    
        // Update is called once per frame
        void Update () {

        }

        public void ShareToTwitter(string textToDisplay)
        {
            Application.OpenURL(TWITTER_ADDRESS +
                "?text=" + WWW.EscapeURL(textToDisplay) +
                "&lang=" + WWW.EscapeURL(TWEET_LANGUAGE));
        }
    }
}
