// Stand-in for the PlayMaker plug-in (a visual state machine editor): an FSM component holding
// named int variables; SendEvent keeps the events it was sent, in order, for the host to read.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    public FsmVariables FsmVariables = new FsmVariables();

    public List<string> SentEvents = new List<string>();

    public void SendEvent(string eventName)
    {
        SentEvents.Add(eventName);
    }
}

namespace HutongGames.PlayMaker
{
    public class FsmVariables
    {
        public FsmInt[] IntVariables = new FsmInt[0];

        // Null when the FSM has no int variable of that name.
        public FsmInt GetFsmInt(string name)
        {
            foreach (FsmInt variable in IntVariables)
            {
                if (variable.Name == name)
                    return variable;
            }
            return null;
        }
    }

    public class FsmInt
    {
        public string Name;
        public int Value;

        public FsmInt(string name)
        {
            Name = name;
        }
    }
}
