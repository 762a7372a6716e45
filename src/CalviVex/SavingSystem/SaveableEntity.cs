/*
 * Groups one object's saveable components under a single identifier, which RemoteSavingSystem uses
 * as the object's key in the saved state. Capture stores each ISaveable component's state under
 * its full type name, and restore hands each component the value stored under that name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalviVex.SavingSystem
{
    [ExecuteAlways]
    public class SaveableEntity : MonoBehaviour
    {
        /// <summary>
        /// Must be distinct per object, since saves key entities by it. Set in the inspector, or by
        /// SetUniqueIdentifier when a save rebuilds the object.
        /// </summary>
        [SerializeField]
        private string uniqueIdentifier = "";
        public string GetUniqueIdentifier(){
            return uniqueIdentifier;
        }
        public void SetUniqueIdentifier(string id){
            uniqueIdentifier = id;
        }


        public object CaptureState(){
            Dictionary<string,object> state = new Dictionary<string,object>();
            foreach(ISaveable saveable in GetComponents<ISaveable>()){
                state[saveable.GetType().ToString()] = saveable.CaptureState();
            }
            return state;
        }

        public void RestoreState(Dictionary<string,object> state){
            foreach(ISaveable saveable in GetComponents<ISaveable>()){

                string typeName = saveable.GetType().ToString();
                if(state.ContainsKey(typeName)){
                    saveable.RestoreState(state[typeName]);
                }
            }
        }
        /// <summary>
        /// Components with no entry under their type name keep their current values.
        /// </summary>
        public void RestoreRemoteState(Dictionary<string,object> state){
            foreach(ISaveable saveable in GetComponents<ISaveable>()){
                string typeName = saveable.GetType().ToString();
                if(state.ContainsKey(typeName)){
                    saveable.RestoreState(state[typeName]);
                }
            }
        }
    }
}
