/*
 * Asset holding one titled wiki entry plus links to its following entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brimerel.Utility {
    public class WikiObject : ScriptableObject
    {
        public string Header;
        [TextArea(5, 8)]
        public string Text;
        public List<WikiObject> NextEntrys;

    }
}
