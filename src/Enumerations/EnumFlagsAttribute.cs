/*
 * Marker attribute that holds no data; because it derives from PropertyAttribute, an editor
 * property drawer can target fields that carry it.
 */
using UnityEngine;

namespace Brimerel.Enumerations
{
    public class EnumFlagsAttribute : PropertyAttribute
    {
        public EnumFlagsAttribute()
        {
        }
    }
}
