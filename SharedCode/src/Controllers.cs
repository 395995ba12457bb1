/*
 * Keeps one ControllerState for each of the four gamepad slots, One to Four, in a dictionary keyed
 * by PlayerIndex. SetState gives each slot its current GamePad reading, and EqualizeStates tells
 * every stored state to equalize itself.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace SharedCode {
    public class Controllers {
        public Dictionary<PlayerIndex, ControllerState> mKeyValuePairs;
        
        public Controllers() {
            mKeyValuePairs  = new Dictionary<PlayerIndex, ControllerState>();
            
            mKeyValuePairs.Add(PlayerIndex.One,   new ControllerState(PlayerIndex.One));
            mKeyValuePairs.Add(PlayerIndex.Two,   new ControllerState(PlayerIndex.Two));
            mKeyValuePairs.Add(PlayerIndex.Three, new ControllerState(PlayerIndex.Three));
            mKeyValuePairs.Add(PlayerIndex.Four,  new ControllerState(PlayerIndex.Four));
        }

        
        
        public void SetState() {
            // An exception from any pad ends the loop and goes to Error.Write_Ex, so pads later in
            // the enumeration keep their old reading for this call.
            try {
                foreach (KeyValuePair<PlayerIndex, ControllerState> lKVP in mKeyValuePairs) {
                    lKVP.Value.SetState_Current(GamePad.GetState(lKVP.Key));
                }
            } catch (Exception Ex) { Error.Write_Ex(Ex); }
        }
        
        
        
        public void EqualizeStates() {
            // As in SetState, one failing state stops the loop, and the states after it are not
            // equalized.
            try {
                foreach (KeyValuePair<PlayerIndex, ControllerState> lKVP in mKeyValuePairs) {
                    lKVP.Value.EqualizeStates();
                }
            } catch (Exception Ex) { Error.Write_Ex(Ex); }
        }
    }
}
