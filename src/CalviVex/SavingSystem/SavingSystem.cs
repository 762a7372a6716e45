/*
 * Saves and loads game state as one binary-serialized dictionary in a file under the persistent
 * data path. The dictionary maps each SaveableEntity's unique identifier to its state, and the
 * extra key "scene" holds the active scene's build index. An entity's state is a dictionary of
 * component states, and each of those may hold "scene", "type", "position", "rotation", "health"
 * and "food". Saving merges the live entities into what the file already holds, then drops entries
 * for entities of the active scene that are gone, so other scenes' data survives. Loading restores
 * matching entities, destroys unsaved ones in scenes seen before, and spawns prefabs for saved
 * entities that are missing.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using CalviVex.Models;


namespace CalviVex.SavingSystem
{
    public class SavingSystem : MonoBehaviour
    {
        
        /// <summary>
        /// Found in Start and found again in RestoreState, because a scene load can replace it;
        /// used to unregister NPCs before they are destroyed.
        /// </summary>
        private RoomManager RSM;
        /// <summary>
        /// Used only to start the scene's music after a full load.
        /// </summary>
        private GameSystemManager GSM;
        /// <summary>
        /// Overwritten by Load, Save, StartNewGameRoutine and GetUserVisitedScenes;
        /// LoadLastSceneRoutine uses a local of the same name instead.
        /// </summary>
        private Dictionary<string, object> state;
        /// <summary>
        /// Indexed by the switch in RestoreDynamicObjects, which reads indexes 0 to 10, so every
        /// saved type needs at least 11 entries here.
        /// </summary>
        [SerializeField]
        private List<GameObject> saveablePrefabs;
        private void Start()
        {
           
            RSM = FindObjectOfType<RoomManager>();
            GSM = FindObjectOfType<GameSystemManager>();
        }
        /// <summary>
        /// With no save file, LoadFile returns an empty dictionary, so no scene is loaded and the
        /// current scene is restored against empty state.
        /// </summary>
        public IEnumerator LoadLastSceneRoutine(string saveFile)
        {
            Dictionary<string, object> state = LoadFile(saveFile);
            if (state.ContainsKey("scene")) {
                // CaptureState stored this as a boxed int build index, so the cast unboxes it
                // directly.
                SceneManager.LoadScene((int) state["scene"]);
            }
           
            // LoadScene takes effect only after the current frame, so the wait lets the new
            // scene's objects exist before FindObjectsOfType runs in RestoreState.
            yield return new WaitForSeconds(0.2f);
            GSM.UI.StartSceneMusic(SceneManager.GetActiveScene().buildIndex);
            RestoreState(state);

            yield return null;
        }

        /// <summary>
        /// Starts from an empty dictionary, so the file is rewritten with only the current scene's
        /// entities and all earlier progress in it is discarded.
        /// </summary>
        public IEnumerator StartNewGameRoutine(string saveFile)
        {

            state = new Dictionary<string, object>();
            CaptureState(state);
            SaveFile(saveFile, state);
            yield return null;
        }


        public void LoadLastScene(string saveFile)
        {

            StartCoroutine(nameof(LoadLastSceneRoutine), saveFile);
        }
        public void StartNewGame(string saveFile)
        {

            StartCoroutine(nameof(StartNewGameRoutine), saveFile);
        }
        /// <summary>
        /// Restores into whichever scene is active now, without switching to the saved scene.
        /// </summary>
        public void Load(string saveFile)
        {
            state = LoadFile(saveFile);
            RestoreState(state);
        }

        public void Save(string file)
        {


            string path = GeneratePath(file);

            // Reading the existing file first keeps the entries of entities from scenes that are
            // not loaded; with no file the merge starts empty.
            if (!File.Exists(path))
            {
                state = new Dictionary<string, object>();
            }
            else
            {
                using (FileStream stream = File.Open(path, FileMode.Open))
                {
                    var formatter = new BinaryFormatter();
                    state = (Dictionary<string, object>)formatter.Deserialize(stream);
                }
            }

            // Live entities overwrite their existing entries by identifier and add new ones;
            // entries for other scenes stay untouched.
            CaptureState(state);

            SaveFile(file, state);
        }

        private void SaveFile(string file, object state)
        {

            // FileMode.Create truncates an existing file, so the whole merged dictionary is
            // written each time.
            using (FileStream stream = File.Open(GeneratePath(file), FileMode.Create))
            {

                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, state);
            }
        }

        /// <summary>
        /// A missing file gives an empty dictionary; a file that doesn't deserialize to this
        /// dictionary type throws from Deserialize or the cast.
        /// </summary>
        private Dictionary<string, object> LoadFile(string file)
        {
            string path = GeneratePath(file);
            if (!File.Exists(path))
            {
                return new Dictionary<string, object>();
            }
            using (FileStream stream = File.Open(path, FileMode.Open))
            {
                var formatter = new BinaryFormatter();
                return (Dictionary<string, object>)formatter.Deserialize(stream);
            }




        }
        private void CaptureState(Dictionary<string, object> state)
        {
            state["scene"] = SceneManager.GetActiveScene().buildIndex;
            foreach (SaveableEntity saveable in FindObjectsOfType<SaveableEntity>())
            {
                state[saveable.GetUniqueIdentifier()] = saveable.CaptureState();
            }

            // Pruning must follow capture, because it compares the saved keys against the entities
            // that are live right now.
            RemoveDestroyedItems(state);
        }
        /// <summary>
        /// Removes saved entities of the active scene that no longer exist in it. For example, with
        /// saved "a" in scene 2, saved "b" in scene 3 and active scene 2 holding neither, only "a"
        /// is removed.
        /// </summary>
        private void RemoveDestroyedItems(Dictionary<string, object> state)
        {
            SaveableEntity[] objects = FindObjectsOfType<SaveableEntity>();

            // Enumerates a copy, because removing from the dictionary being enumerated would
            // throw.
            foreach (KeyValuePair<string, object> data in new Dictionary<string, object>(state))
            {
                if (data.Key == "scene" || data.Key == "")
                    continue;

                Dictionary<string, object> game = (Dictionary<string, object>)(data.Value);
                // Reads the scene from the first component's state, so each entity's first
                // component must hold an int "scene" entry or this throws.
                int scene = (int)((Dictionary<string, object>)game.First().Value)["scene"];
                if (scene == SceneManager.GetActiveScene().buildIndex)
                {

                    bool exists = false;
                    foreach (SaveableEntity saveable in objects)
                    {
                        if (saveable.GetUniqueIdentifier() == data.Key)
                        {
                            exists = true;
                            break;

                        }

                    }
                    if (!exists)
                    {
                        state.Remove(data.Key);
                    }
                }

            }

        }

        /// <summary>
        /// Entities with no saved entry are destroyed only when the active scene appears in the
        /// saved data, so on a first visit the scene keeps its placed entities.
        /// </summary>
        private void RestoreState(Dictionary<string, object> state)
        {
            RSM = FindObjectOfType<RoomManager>();
            List<int> visitedScenes = GetVisitedScenes(state);
            bool isVisited = false;
            if (visitedScenes.Contains(SceneManager.GetActiveScene().buildIndex))
              isVisited  = true;

            foreach (SaveableEntity saveable in FindObjectsOfType<SaveableEntity>())
            {
                string id = saveable.GetUniqueIdentifier();
                if (state.ContainsKey(id))
                {
                    // Each entry holds the entity's per-component dictionary.
                    saveable.RestoreState((Dictionary<string, object>)state[id]);
                }
               
                else if(isVisited)
                {
                    // Unregistered from the room manager before Destroy, so it stops tracking the
                    // object.
                    RSM.RemoveHumanNPC(saveable.transform.gameObject);
                    Destroy(saveable.transform.gameObject);
                }
            }
            // Runs after the loop, so entities destroyed above are no longer found when it checks
            // which saved ones are missing.
            RestoreDynamicObjects(state);
        }

        /// <summary>
        /// Spawns saved entities of the active scene that have no live object with their
        /// identifier, choosing the prefab from the saved "type". For example, id "x" with type
        /// "zombie2" and scene 4, while scene 4 is active, instantiates saveablePrefabs[7], applies
        /// its position, rotation, health and food, then restores it as "x".
        /// </summary>
        private void RestoreDynamicObjects(Dictionary<string, object> state)
        {
            // Taken once before spawning, so objects spawned in this loop are never matched
            // against later keys.
            SaveableEntity[] saveables = FindObjectsOfType<SaveableEntity>();
            foreach (KeyValuePair<string, object> data in state)
            {
                if (data.Key == "scene")
                    continue;

               
                bool exists = false;
                foreach (SaveableEntity saveable in saveables)
                {
                    if (saveable.GetUniqueIdentifier() == data.Key)
                    {
                        exists = true;
                        break;

                    }

                }
                if (!exists)
                {
                    Dictionary<string,object> entityState = (Dictionary<string, object>)data.Value;
                    string name = "";
                    int scene = 0;
                    // Scans every component's fields; when several components hold "scene" or
                    // "type", the last one read wins.
                    foreach (KeyValuePair<string, object> component in (Dictionary<string, object>)data.Value)
                    {
                        foreach (KeyValuePair<string, object> field in (Dictionary<string, object>)component.Value)
                        {
                            if (field.Key == "scene")
                            {
                                scene = ((int)field.Value);
                            }

                            if (field.Key == "type")
                            {
                                name = ((string)field.Value);
                            }
                        }

                    }


                    // An entity with no "scene" field keeps 0 and so spawns only when build index
                    // 0 is active.
                    if (scene == SceneManager.GetActiveScene().buildIndex)
                    {
                        GameObject spawned = null;
                        bool isNameFound = true;
                        switch (name)
                        {

                            case "friendly1":
                                spawned = Instantiate(saveablePrefabs[0]);
                                break;
                            case "friendly2":
                                spawned = Instantiate(saveablePrefabs[1]);
                                break;
                            case "friendly3":
                                spawned = Instantiate(saveablePrefabs[2]);
                                break;
                            case "friendly4":
                                spawned = Instantiate(saveablePrefabs[3]);
                                break;
                            case "friendly5":
                                spawned = Instantiate(saveablePrefabs[4]);
                                break;

                            case "friendly6":
                                spawned = Instantiate(saveablePrefabs[5]);
                                break;
                                // friendly7 uses index 10 because indexes 6 to 9 hold the zombie
                                // prefabs.
                                case "friendly7":
                                spawned = Instantiate(saveablePrefabs[10]);
                                break;
                            case "zombie1":
                                spawned = Instantiate(saveablePrefabs[6]);
                                break;
                            case "zombie2":
                                spawned = Instantiate(saveablePrefabs[7]);
                                break;
                            case "zombie3":
                                spawned = Instantiate(saveablePrefabs[8]);
                                break;
                            case "zombieBoss1":
                                spawned = Instantiate(saveablePrefabs[9]);
                                break;
                            default:
                                isNameFound = false;
                                break;


                        }

                        // Unknown types are skipped, leaving the saved entry in the dictionary
                        // without a spawned object.
                        if (isNameFound)
                        {
                            foreach (KeyValuePair<string, object> component in (Dictionary<string, object>)data.Value)
                            {
                                foreach (KeyValuePair<string, object> item in (Dictionary<string, object>)component.Value)
                                {
                                    if (item.Key == "position")
                                    {
                                        spawned.transform.position = ((SerializableVector3)(item.Value)).ToVector();
                                    }

                                    if (item.Key == "rotation")
                                    {
                                        spawned.transform.rotation = ((SerializableQuaternion)(item.Value)).ToQuaternion();
                                    }

                                    if (item.Key == "health")
                                    {
                                        spawned.GetComponent<Health>().currentHealth = ((int)item.Value);
                                    }      
                                    
                                    if (item.Key == "food")
                                    {
                                        spawned.GetComponent<Food>().currentFood = ((int)item.Value);
                                    }
                                }
                            }

                            // Assigning the saved key keeps the spawned object under the same
                            // identifier, so later saves overwrite its entry and pruning finds it.
                            spawned.GetComponent<SaveableEntity>().SetUniqueIdentifier(data.Key);
                            // The saved component states, keyed by component type as RestoreState reads them.
                            spawned.GetComponent<SaveableEntity>().RestoreState(entityState);
                        }
                    }
                }


            }

        }

        public List<int> GetUserVisitedScenes(string saveFile)
        {
            state = LoadFile(saveFile);
            return GetVisitedScenes(state);
        }

        /// <summary>
        /// Collects every "scene" value found in any component of any entity, ignoring the
        /// top-level "scene" key. For example, entities saved in scenes 2, 2 and 3 give [2, 3], in
        /// first-seen order; empty state gives an empty list.
        /// </summary>
        private List<int> GetVisitedScenes(Dictionary<string, object> state)
        {
            List<int> visitedScenes = new List<int>();

            SaveableEntity[] objects = FindObjectsOfType<SaveableEntity>();
            foreach (KeyValuePair<string, object> data in state)
            {
                if (data.Key == "scene")
                    continue;

                foreach (KeyValuePair<string, object> component in (Dictionary<string, object>)data.Value)
                {
                    foreach (KeyValuePair<string, object> item in (Dictionary<string, object>)component.Value)
                    {
                        if (item.Key == "scene")
                        {
                            int scene = ((int)item.Value);
                            visitedScenes.Add(scene);
                        }
                    }
                }

                // Deduplicates after each entity, so the list never holds a scene twice.
                visitedScenes = visitedScenes.Distinct().ToList();
            }
            return visitedScenes;
        }

        private string GeneratePath(string file)
        {
            // For example, "save" becomes "save.sav" inside the persistent data folder.
            return Path.Combine(Application.persistentDataPath, file + extension);
        }

        private string extension = ".sav";
    }
}
