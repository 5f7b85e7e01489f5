/*
 * Shows "Version: " followed by the text of the Resources asset named Version. The text is cached
 * in a static field, so later instances skip loading while the cached value differs from "0.0.0".
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.UI
{
    public class Version : MonoBehaviour
    {
        public const string FileName = "Version";

        private static string _VersionString = "0.0.0";

        [SerializeField]
        private Text _Text;

        // Use this for initialization
        private void Start()
        {
            if (_VersionString.Equals("0.0.0"))
            {
                var txt = Resources.Load<TextAsset>(FileName);
                _VersionString = txt.text;
            }
           
            _Text.text = "Version: " + _VersionString;
        }
    }
}
