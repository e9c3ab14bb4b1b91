/*
 * Event arguments carrying one object and an optional string, both set only at construction.
 */
using System;
using UnityEngine;

namespace SPVoiceAI {
    public class TEventArgs : EventArgs
    {
        public object Obj { get; private set; }
        public string Arg { get; private set; }
        public TEventArgs(object obj, string arg = "")
        {
            this.Obj = obj;
            this.Arg = arg;
        }
    }
}
