/*
 * Converts objects to and from indented JSON with Newtonsoft.Json, widening member lookup so
 * non-public members are included alongside public ones. Each method builds its own resolver and
 * settings on every call, so both directions use the same member rules and share no state.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Brimerel.Utility {
    public static class JsonSerialization
    {
        public static string Serialize<T>(T t)
        {
            var resolver = new DefaultContractResolver();
            // OR-ing in NonPublic keeps the existing Instance and Public flags and adds private
            // fields and properties to what is written and read.
            resolver.DefaultMembersSearchFlags |= System.Reflection.BindingFlags.NonPublic;

            var settings = new JsonSerializerSettings { ContractResolver = resolver };
            string json = JsonConvert.SerializeObject(t, Newtonsoft.Json.Formatting.Indented, settings);

            return json;
        }

        public static T Deserialize<T>(string json)
        {
            var resolver = new DefaultContractResolver();
            resolver.DefaultMembersSearchFlags |= System.Reflection.BindingFlags.NonPublic;
            var settings = new JsonSerializerSettings { ContractResolver = resolver };

            T t = JsonConvert.DeserializeObject<T>(json, settings);
            return t;
        }
    }
}
