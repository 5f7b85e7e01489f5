/*
 * Empty PropertyAttribute used as a marker on fields; it holds no data.
 */
using UnityEngine;

namespace Brimerel.Enumerations
{
    public class LanguageKey : PropertyAttribute
    {

    }
}
