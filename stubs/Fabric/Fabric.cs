// Stand-in for Fabric (Fabric.Runtime, Fabric.Answers): initialisation and Answers events are only logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fabric.Runtime
{
    public static class Fabric
    {
        public static void Initialize() { Debug.Log("[Fabric] initialised"); }
    }
}

namespace Fabric.Answers
{
    public static class Answers
    {
        public static void LogLogin(string method, bool? success)
        {
            Debug.Log("[Answers] login " + method + " success=" + success);
        }

        public static void LogLevelEnd(string levelName, double? score, bool? success, Dictionary<string, object> customAttributes)
        {
            string extra = customAttributes == null ? "" : " " + string.Join(",", customAttributes.Select(p => p.Key + "=" + p.Value));
            Debug.Log("[Answers] level end " + levelName + " score=" + score + " success=" + success + extra);
        }
    }
}
