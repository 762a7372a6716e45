/*
 * Saves and restores an NPC's position, rotation, health and, when tracked, food for the saving
 * system, in one of two formats chosen by SavingWrapper.saveLocal, which both methods read on
 * every call. The local format is a dictionary of serializable wrapper objects and raw numbers.
 * The other format is a JSON string whose values are themselves JSON strings, so restoring parses
 * twice. Capture and restore must see the same saveLocal value, because each branch casts or
 * parses only the shape its own branch produced.
 */
using CalviVex.Models;
using CalviVex.SavingSystem;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NpcSave : MonoBehaviour, ISaveable {
    private Health health;
    private Food food;
    /// <summary>
    /// Starts true and is cleared in Awake for the tagged exceptions; every food read and write
    /// checks it, and the "food" key is only written when it is true.
    /// </summary>
    private bool hasFood = true;
    private bool saveLocal = false;

    private void Awake() {
        health = GetComponent<Health>();

        // Objects with these ten tags return before Food is fetched, so food stays null and
        // hasFood is the only guard against touching it.
        if (gameObject.CompareTag("friendly1") || gameObject.CompareTag("friendly2") || gameObject.CompareTag("friendly3")
            || gameObject.CompareTag("friendly4") || gameObject.CompareTag("friendly5") || gameObject.CompareTag("friendly6")
            || gameObject.CompareTag("friendly7") || gameObject.CompareTag("zombieBoss1") || gameObject.CompareTag("zombieBoss2")
            || gameObject.CompareTag("zombieBoss3")) {
            hasFood = false;
            return;
        }

        food = GetComponent<Food>();
    }

    public object CaptureState() {
        // Read on each call rather than cached, so changing the wrapper's flag changes the format
        // from the next save onward.
        saveLocal = FindObjectOfType<SavingWrapper>().saveLocal;

        if (saveLocal) {
            Dictionary<string, object> data = new Dictionary<string, object> {
                ["type"] = gameObject.tag,
                ["scene"] = SceneManager.GetActiveScene().buildIndex,
                ["position"] = new SerializableVector3(transform.position),
                ["rotation"] = new SerializableQuaternion(transform.rotation),
                ["health"] = health.currentHealth,
            };

            if (hasFood) {
                data["food"] = food.currentFood;
            }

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

        // Each value is serialized on its own, then the whole dictionary again at the end; health
        // 50 is stored as the text 50 inside the outer JSON, and RestoreState reverses this with
        // ToString and DeserializeObject<int>.
        Dictionary<string, object> dict = new Dictionary<string, object> {
            ["type"] = JsonConvert.SerializeObject(gameObject.tag),
            ["scene"] = JsonConvert.SerializeObject(SceneManager.GetActiveScene().buildIndex),
            ["position"] = JsonConvert.SerializeObject(position),
            ["rotation"] = JsonConvert.SerializeObject(rotation),
            ["health"] = JsonConvert.SerializeObject(health.currentHealth),
        };

        if (hasFood) {
            dict["food"] = JsonConvert.SerializeObject(food.currentFood);
        }

        return JsonConvert.SerializeObject(dict);
    }

    public void RestoreState(object savedState) {
        saveLocal = FindObjectOfType<SavingWrapper>().saveLocal;

        if (saveLocal) {
            // These casts expect the exact dictionary built by the local branch of CaptureState;
            // the (int) unboxing casts need "health" and "food" to hold boxed int values.
            Dictionary<string, object> state = (Dictionary<string, object>)savedState;
            SerializableVector3 position = (SerializableVector3)state["position"];
            SerializableQuaternion rotation = (SerializableQuaternion)state["rotation"];

            transform.position = position.ToVector();
            transform.rotation = rotation.ToQuaternion();
            health.currentHealth = (int)state["health"];

            if (hasFood) {
                food.currentFood = (int)state["food"];
            }

            return;
        }
        else {
            // The outer parse gives string values, so each entry is parsed again; a saved position
            // list [1, 2, 3] becomes Vector3(1, 2, 3).
            Dictionary<string, object> dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(savedState.ToString());

            List<float> position = JsonConvert.DeserializeObject<List<float>>(dict["position"].ToString());
            List<float> rotation = JsonConvert.DeserializeObject<List<float>>(dict["rotation"].ToString());

            transform.position = new Vector3(position[0], position[1], position[2]);
            // Indexes follow the x, y, z, w order used when the rotation list was built.
            transform.rotation = new Quaternion(rotation[0], rotation[1], rotation[2], rotation[3]);
            health.currentHealth = JsonConvert.DeserializeObject<int>(dict["health"].ToString());

            if (hasFood) {
                food.currentFood = JsonConvert.DeserializeObject<int>(dict["food"].ToString());
            }
        }
    }
}
