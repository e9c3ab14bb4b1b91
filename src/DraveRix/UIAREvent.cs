/*
 * Declares eight enum values whose underlying integers default to zero through seven in
 * declaration order.
 */
using UnityEngine;
using System.Xml.Serialization;
namespace DraveRix
{
    public enum UIAREvent
    {
        TargetFound,
        TargetLost,
        TargetLostEnableUntrackingMode,
        DisableUntrackingMode,
        ShowNativeUI,
        HideNativeUI,
        OpenUrl,
        JumpOtherApp

    }
}
