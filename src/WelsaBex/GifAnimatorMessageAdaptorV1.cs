/*
 * Passes GIF frame changes into a PlayMaker state machine: each OnGIF_SetFrame message writes the
 * frame's index into the FSM integer curGifFrameIdx and then fires the NewGifFrame event.
 */
using UnityEngine;

namespace WelsaBex
{
    public class GifAnimatorMessageAdaptorV1 : MonoBehaviour
    {

        public PlayMakerFSM fsm;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        private void OnGIF_SetFrame(object val)
        {
            zneGIF.Frame f = val as zneGIF.Frame;
            // With no FSM assigned the message is dropped. The index is written before the event
            // is sent, so NewGifFrame handlers read the new value.
            if (fsm != null)
            {
                HutongGames.PlayMaker.FsmVariables fsmvar = fsm.FsmVariables;
                HutongGames.PlayMaker.FsmInt fsmint = fsmvar.GetFsmInt("curGifFrameIdx");
                fsmint.Value = f._index;
                fsm.SendEvent("NewGifFrame");
                Debug.Log("Got new gif frame " + f._index);
            }
        }
    }
}
