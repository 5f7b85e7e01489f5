/*
 * Empty MonoBehaviour with no fields or methods, so attaching it adds no behaviour.
 */
using Brimerel.BaseScripts;
using Brimerel.UnitScripts;
using UnityEngine;

namespace Brimerel.CameraScripts
{
    public class ThumbnailController : MonoBehaviour
    {
    }
}
