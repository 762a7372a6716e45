/*
 * Saves and restores the player's position, rotation, health, selected weapon and ammo for five
 * weapon types through GameSystemManager.playerState, with the same two formats chosen by
 * SavingWrapper.saveLocal on each call. Restoring writes to playerState.playerTransform, not this
 * object's transform. If that transform is still null, the parsed data is packed into an object
 * array and passed to a coroutine that checks every frame until it is set, then runs the same
 * steps. Each restore path ends by calling DispatchPlayerStateInitialized once all values are in
 * place.
 */
using CalviVex.Models;
using CalviVex.SavingSystem;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerSave : MonoBehaviour, ISaveable {
    /// <summary>
    /// Looked up once in Awake, so a GameSystemManager must already be in the scene then; every
    /// later read and write goes through its playerState.
    /// </summary>
    private GameSystemManager GSM;
    private bool saveLocal = false;

    private void Awake() {
        GSM = FindObjectOfType<GameSystemManager>();
    }

    public object CaptureState() {
        saveLocal = FindObjectOfType<SavingWrapper>().saveLocal;

        if (saveLocal) {
            // "currentweapon" holds the WeaponType value itself, which the local restore casts
            // straight back to WeaponType.
            Dictionary<string, object> data = new Dictionary<string, object> {
                ["type"] = gameObject.tag,
                ["position"] = new SerializableVector3(transform.position),
                ["rotation"] = new SerializableQuaternion(transform.rotation),
                ["scene"] = SceneManager.GetActiveScene().buildIndex,
                ["health"] = GSM.playerState.health.currentHealth,
                ["currentweapon"] = GSM.playerState.weapon.CurrentWeaponType,
                ["pistolammo"] = GSM.playerState.inventory.GetAmmo(WeaponType.Pistol),
                ["rifleammo"] = GSM.playerState.inventory.GetAmmo(WeaponType.Rifle),
                ["serumgunammo"] = GSM.playerState.inventory.GetAmmo(WeaponType.SerumGun),
                ["shotgunammo"] = GSM.playerState.inventory.GetAmmo(WeaponType.Shotgun),
                ["noisemakerammo"] = GSM.playerState.inventory.GetAmmo(WeaponType.NoiseMaker),
            };

            return data;
        }

        List<float> position = new List<float> {
            transform.position.x,
            transform.position.y,
            transform.position.z
        };

        List<float> rotation = new List<float> {
            transform.rotation.x,
            transform.rotation.y,
            transform.rotation.z,
            transform.rotation.w
        };

        // Unlike the other entries, "scene" is stored as a raw int rather than a JSON string;
        // RestoreState never reads it or "type".
        Dictionary<string, object> dict = new Dictionary<string, object> {
            ["type"] = JsonConvert.SerializeObject(gameObject.tag),
            ["position"] = JsonConvert.SerializeObject(position),
            ["rotation"] = JsonConvert.SerializeObject(rotation),
            ["scene"] = SceneManager.GetActiveScene().buildIndex,
            ["health"] = JsonConvert.SerializeObject(GSM.playerState.health.currentHealth),
            ["currentweapon"] = JsonConvert.SerializeObject(GSM.playerState.weapon.CurrentWeaponType),
            ["pistolammo"] = JsonConvert.SerializeObject(GSM.playerState.inventory.GetAmmo(WeaponType.Pistol)),
            ["rifleammo"] = JsonConvert.SerializeObject(GSM.playerState.inventory.GetAmmo(WeaponType.Rifle)),
            ["serumgunammo"] = JsonConvert.SerializeObject(GSM.playerState.inventory.GetAmmo(WeaponType.SerumGun)),
            ["shotgunammo"] = JsonConvert.SerializeObject(GSM.playerState.inventory.GetAmmo(WeaponType.Shotgun)),
            ["noisemakerammo"] = JsonConvert.SerializeObject(GSM.playerState.inventory.GetAmmo(WeaponType.NoiseMaker)),
        };

        return JsonConvert.SerializeObject(dict);
    }

    public void RestoreState(object savedState) {
        saveLocal = FindObjectOfType<SavingWrapper>().saveLocal;

        if (saveLocal) {
            // The casts expect the dictionary made by the local capture branch, with the wrapper
            // types under "position" and "rotation".
            Dictionary<string, object> state = (Dictionary<string, object>)savedState;
            SerializableVector3 position = (SerializableVector3)state["position"];
            SerializableQuaternion rotation = (SerializableQuaternion)state["rotation"];

            // Packed so a single coroutine argument can carry all three; DeferredRestore reads
            // them back by index 0, 1 and 2, so this order must match.
            object[] items = { position, rotation, state };

            // The player may not be spawned yet when loading; returning here means nothing is
            // applied now and the coroutine does all the work later.
            if (GSM.playerState.playerTransform == null) {
                // The by-name StartCoroutine overload passes one object argument, which is why the
                // values travel as an array.
                StartCoroutine(nameof(DeferredRestore), items); // Wait until the player spawns
                return;
            }

            GSM.playerState.playerTransform.position = position.ToVector();
            GSM.playerState.playerTransform.rotation = rotation.ToQuaternion();
            // Parsing the ToString text accepts either a boxed int or a numeric string under the
            // key.
            GSM.playerState.health.currentHealth = int.Parse(state["health"].ToString());
            GSM.playerState.weapon.ForceSelectWeapon((WeaponType)state["currentweapon"]);
            GSM.playerState.inventory.SetAmmo(WeaponType.Pistol, int.Parse(state["pistolammo"].ToString()));
            GSM.playerState.inventory.SetAmmo(WeaponType.Rifle, int.Parse(state["rifleammo"].ToString()));
            GSM.playerState.inventory.SetAmmo(WeaponType.SerumGun, int.Parse(state["serumgunammo"].ToString()));
            GSM.playerState.inventory.SetAmmo(WeaponType.Shotgun, int.Parse(state["shotgunammo"].ToString()));
            GSM.playerState.inventory.SetAmmo(WeaponType.NoiseMaker, int.Parse(state["noisemakerammo"].ToString()));
            // Fired last so anything listening reads the restored health, weapon and ammo rather
            // than earlier values.
            GSM.playerState.DispatchPlayerStateInitialized();

            return;
        }
        else {
            // The outer JSON parse yields string values that are each parsed again below.
            Dictionary<string, object> dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(savedState.ToString());

            List<float> position = JsonConvert.DeserializeObject<List<float>>(dict["position"].ToString());
            List<float> rotation = JsonConvert.DeserializeObject<List<float>>(dict["rotation"].ToString());

            // Same index order that DeferredRestoreRemote unpacks: position list, rotation list,
            // then the parsed dictionary.
            object[] items = { position, rotation, dict };

            if (GSM.playerState.playerTransform == null) {
                StartCoroutine(nameof(DeferredRestoreRemote), items); // Wait until the player spawns
                return;
            }

            GSM.playerState.playerTransform.position = new Vector3(position[0], position[1], position[2]);
            GSM.playerState.playerTransform.rotation = new Quaternion(rotation[0], rotation[1], rotation[2], rotation[3]);
            GSM.playerState.health.currentHealth = JsonConvert.DeserializeObject<int>(dict["health"].ToString());

            // Enum.Parse turns the inner text of "currentweapon" back into a WeaponType; it
            // accepts either a member name or a numeric string.
            var type = (WeaponType)System.Enum.Parse(typeof(WeaponType), (string)dict["currentweapon"]);
            GSM.playerState.weapon.ForceSelectWeapon(type);
            GSM.playerState.inventory.SetAmmo(WeaponType.Pistol, JsonConvert.DeserializeObject<int>(dict["pistolammo"].ToString()));
            GSM.playerState.inventory.SetAmmo(WeaponType.Rifle, JsonConvert.DeserializeObject<int>(dict["rifleammo"].ToString()));
            GSM.playerState.inventory.SetAmmo(WeaponType.SerumGun, JsonConvert.DeserializeObject<int>(dict["serumgunammo"].ToString()));
            GSM.playerState.inventory.SetAmmo(WeaponType.Shotgun, JsonConvert.DeserializeObject<int>(dict["shotgunammo"].ToString()));
            GSM.playerState.inventory.SetAmmo(WeaponType.NoiseMaker, JsonConvert.DeserializeObject<int>(dict["noisemakerammo"].ToString()));
            GSM.playerState.DispatchPlayerStateInitialized();
        }
    }

    /// <summary>
    /// Unpacks the array from the remote branch by index; the casts require the List&lt;float&gt;
    /// and dictionary types packed there.
    /// </summary>
    private IEnumerator DeferredRestoreRemote(object[] items) {
        List<float> position = (List<float>)items[0];
        List<float> rotation = (List<float>)items[1];
        Dictionary<string, object> stateDict = (Dictionary<string, object>)items[2];

        // No time limit: the loop keeps waiting for as long as the coroutine runs, which ends if
        // this object is disabled or destroyed.
        while (GSM.playerState.playerTransform == null) {
            yield return null; // Wait one frame
        }

        GSM.playerState.playerTransform.position = new Vector3(position[0], position[1], position[2]);
        GSM.playerState.playerTransform.rotation = new Quaternion(rotation[0], rotation[1], rotation[2], rotation[3]);
        GSM.playerState.health.currentHealth = JsonConvert.DeserializeObject<int>(stateDict["health"].ToString());

        var type = (WeaponType)System.Enum.Parse(typeof(WeaponType), (string)stateDict["currentweapon"]);
        GSM.playerState.weapon.ForceSelectWeapon(type);

        GSM.playerState.inventory.SetAmmo(WeaponType.Pistol, JsonConvert.DeserializeObject<int>(stateDict["pistolammo"].ToString()));
        GSM.playerState.inventory.SetAmmo(WeaponType.Rifle, JsonConvert.DeserializeObject<int>(stateDict["rifleammo"].ToString()));
        GSM.playerState.inventory.SetAmmo(WeaponType.SerumGun, JsonConvert.DeserializeObject<int>(stateDict["serumgunammo"].ToString()));
        GSM.playerState.inventory.SetAmmo(WeaponType.Shotgun, JsonConvert.DeserializeObject<int>(stateDict["shotgunammo"].ToString()));
        GSM.playerState.inventory.SetAmmo(WeaponType.NoiseMaker, JsonConvert.DeserializeObject<int>(stateDict["noisemakerammo"].ToString()));
        GSM.playerState.DispatchPlayerStateInitialized();
    }

    /// <summary>
    /// Local counterpart of DeferredRestoreRemote; the casts require the wrapper types and
    /// dictionary packed by the local branch.
    /// </summary>
    private IEnumerator DeferredRestore(object[] items) {
        SerializableVector3 position = (SerializableVector3)items[0];
        SerializableQuaternion rotation = (SerializableQuaternion)items[1];
        Dictionary<string, object> state = (Dictionary<string, object>)items[2];
       

        // Checked once per frame until the spawned player's transform is set.
        while (GSM.playerState.playerTransform == null) {
            yield return null; // Wait one frame
        }

        GSM.playerState.playerTransform.position = position.ToVector();
        GSM.playerState.playerTransform.rotation = rotation.ToQuaternion();
        GSM.playerState.health.currentHealth = int.Parse(state["health"].ToString());
        GSM.playerState.weapon.ForceSelectWeapon((WeaponType)state["currentweapon"]);
        GSM.playerState.inventory.SetAmmo(WeaponType.Pistol, int.Parse(state["pistolammo"].ToString()));
        GSM.playerState.inventory.SetAmmo(WeaponType.Rifle, int.Parse(state["rifleammo"].ToString()));
        GSM.playerState.inventory.SetAmmo(WeaponType.SerumGun, int.Parse(state["serumgunammo"].ToString()));
        GSM.playerState.inventory.SetAmmo(WeaponType.Shotgun, int.Parse(state["shotgunammo"].ToString()));
        GSM.playerState.inventory.SetAmmo(WeaponType.NoiseMaker, int.Parse(state["noisemakerammo"].ToString()));
        GSM.playerState.DispatchPlayerStateInitialized();
    }
}
