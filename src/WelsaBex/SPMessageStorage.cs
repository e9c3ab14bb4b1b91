/*
 * Holds one message string, empty by default and left out of Unity serialization.
 */
using UnityEngine;

namespace WelsaBex
{
        public class SPMessageStorage : VeldeTorSerializeBaseV2
        {
                [System.NonSerialized]
                public string Message = string.Empty;
        }
}
