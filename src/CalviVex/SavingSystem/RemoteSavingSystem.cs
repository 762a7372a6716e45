/*
 * Saves and restores a player's game through a database of saved games, one JSON dictionary per
 * save. The dictionary maps "scene" to the active scene's build index, and maps each saveable
 * entity's identifier to the per-component state that SaveableEntity captures. Save merges the
 * live scene over the player's latest save, prunes entries for entities of the current scene that
 * no longer exist, and adds a new record. The load methods read a record, switch to its scene when
 * loading by id, and run RestoreCoroutine. That coroutine pushes state into matching entities and,
 * for scenes found in the save, destroys unsaved entities and rebuilds saved ones from prefabs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using System.Linq;
using CalviVex.Models;
using System.Threading.Tasks;

namespace CalviVex.SavingSystem
{
    public class RemoteSavingSystem : MonoBehaviour
    {
        /// <summary>
        /// Prefabs used to rebuild saved entities that have no live counterpart.
        /// RestoreDynamicObjects picks them by list position, so the list needs at least eleven
        /// entries in the order its switch expects.
        /// </summary>
        [SerializeField]
        private List<GameObject> saveablePrefabs;
        private SavedGameRepository savedGameRepository;
        private ApplicationUserRepository applicationUserRepository;
        /// <summary>
        /// Shared working state. Save, StartNewGame, LoadLastGame and GetUserVisitedScenes each
        /// replace it before use.
        /// </summary>
        private Dictionary<string, object> state;
        private SavedGame game;
        private SceneManagerSystem SMS;
        private GameSystemManager GSM;
        /// <summary>
        /// Finds the scene manager and game system manager once. LoadLastGame and RestoreGameById
        /// call them, so both must be in the scene when this starts.
        /// </summary>
        void Start(){
            state = new Dictionary<string, object>();
            SMS = FindObjectOfType<SceneManagerSystem>();
            GSM = FindObjectOfType<GameSystemManager>();
        }
        /// <summary>
        /// Creates the two repositories that every save, load and account call on this instance
        /// goes through.
        /// </summary>
        public RemoteSavingSystem(){
            savedGameRepository = new SavedGameRepository();
            applicationUserRepository = new ApplicationUserRepository();
        }


        //When command is given by On Click function in button Save, the current state will be saved as a new save in the database
        public async void Save(int userId){
            // Make dictionary which shows all objects and their "Captured State", which is a custom Dictionary for each component of all object. (use CaptureState)
            string serializedState;
            //Start from the user's most recent save in the database, or from an empty state if there is none
            try{
                // A player with no saves starts from an empty state. A repository or JSON failure
                // writes no save, so the earlier scenes are not lost.
                string mostRecentSave = (await savedGameRepository.GetUserSavedGames(userId))
                                            .OrderByDescending(g => g.SaveTime)
                                            .FirstOrDefault()
                                            ?.GameData; 
                state = mostRecentSave == null ? new Dictionary<string, object>() : DeserializeState(mostRecentSave);
            }catch(Exception e){
                Debug.LogException(e);
                return;
            }
            
            // Overwrites the "scene" key and every live entity's entry, and leaves entries from
            // other scenes untouched. Example: a previous save holds A and B from scene 2 and C
            // from scene 1; saving again in scene 2 with only A alive yields scene 2, the new A
            // and C, because B is pruned.
            CaptureState(state);

            serializedState = SerializeState(state);

            // SaveTime is what the load methods sort on to pick the latest record, so this record
            // becomes the base for the next Save.
            SavedGame savedGame = new SavedGame
            {
                GameId = 1,
                UserId = userId,
                SaveTime = DateTime.Now,
                GameData = serializedState
            };
            
            await savedGameRepository.Add(savedGame);
        }
        /// <summary>
        /// Builds the record from the current scene alone, ignoring any earlier saves. Because its
        /// SaveTime is newest, a later Save starts from it.
        /// </summary>
        public async void StartNewGame(int userId){
            state = new Dictionary<string, object>();
            CaptureState(state);
            string serializedState = SerializeState(state);
            SavedGame savedGame = new SavedGame
            {
                GameId = 1,
                UserId = userId, // Set the appropriate user Id
                SaveTime = DateTime.Now,
                GameData = serializedState
            };
            await savedGameRepository.Add(savedGame);
        }
        /// <summary>
        /// Fills the given dictionary in place: first the active scene's index, then one entry per
        /// live SaveableEntity keyed by its identifier, so entities sharing an identifier overwrite
        /// each other. Pruning runs last so it sees the freshly captured entries.
        /// </summary>
        private void CaptureState(Dictionary<string,object> state){
            state["scene"] = SceneManager.GetActiveScene().buildIndex;
            SaveableEntity[] allComponents = FindObjectsOfType<SaveableEntity>();
            foreach(SaveableEntity component in allComponents){
                state[component.GetUniqueIdentifier()] = component.CaptureState();
            }
            RemoveDestroyedItems(state);
        }
        private string SerializeState(Dictionary<string,object> state){
            return JsonConvert.SerializeObject(state);
        }

        //Loads the user's most recent save from the database and restores it in the current scene.
        public async void LoadLastGame(int userId){
            // Go to database and find most recent game save for user
            SavedGame game = (await savedGameRepository.GetAllSavedGames())
                                        .Where(g => g.UserId == userId)
                                        .OrderByDescending(g => g.SaveTime)
                                        .FirstOrDefault();
            // Takes the newest of this user's records. With none, the empty state gives
            // RestoreCoroutine no visited scenes, so it neither destroys nor rebuilds anything and
            // changes no entity.
            if(game != null){
                state = DeserializeState(game.GameData);
            }else{
                state = new Dictionary<string, object>();
            }

            // Unlike LoadByGameId, this path stays in the current scene, so entries recorded for
            // other scenes are not applied.
            GSM.UI.StartSceneMusic(SceneManager.GetActiveScene().buildIndex);
            RestoreState(state);

            
        }
        /// <summary>
        /// Looks up a record by its database Id, whatever the user, and returns quietly when none
        /// matches.
        /// </summary>
        public async void LoadByGameId(int gameId){
            SavedGame game = (await savedGameRepository.
                        GetAllSavedGames()).
                            Where(g => g.Id == gameId).
                                FirstOrDefault();
            if(game == null){
                return;
            }
            Dictionary<string,object> inputState = DeserializeState(game.GameData);
            // Started by name, which allows the single state argument. It runs as a coroutine so
            // it can wait across a scene load.
            StartCoroutine("RestoreGameById", inputState);
        }
        private IEnumerator RestoreGameById(Dictionary<string,object> state){
            // This will "Restore" the last state the game was in.
            if(state.ContainsKey("scene")){
                // A save from another scene loads that scene first, then restores there.
                int savedSceneIndex = int.Parse(state["scene"].ToString());
                if(savedSceneIndex != SceneManager.GetActiveScene().buildIndex){
                    SceneManager.LoadScene(savedSceneIndex);
                    // LoadScene finishes on a later frame, so the wait lets the new scene's
                    // entities exist before they are searched. The coroutine resumes only if this
                    // object survives the scene change.
                    yield return new WaitForSeconds(0.2f);
                }
            }
            Debug.Log("I AM IN THE RESTORE GAME BY ID FUNCTION");
            GSM.UI.StartSceneMusic(SceneManager.GetActiveScene().buildIndex);
            // The nested coroutine does all its work before its first yield, so entities are
            // already restored when the fade-in starts.
            RestoreState(state);
            SMS.StartFadeIn();
            yield return null;
        }
        /// <summary>
        /// Nested entity and component values come back as JSON objects, not dictionaries, which is
        /// why callers re-parse them from their text.
        /// </summary>
        private Dictionary<string, object> DeserializeState(string jsonState){
            return JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonState);
        }
        // Use the state of the last saved game from the saved data to put all game components in the right place in the right state.
        private void RestoreState(Dictionary<string, object> state){
            StartCoroutine("RestoreCoroutine", state);
        }
        /// <summary>
        /// The active scene counts as saved when any entity entry records it; only then are unsaved
        /// scene entities destroyed and missing saved ones rebuilt. Example: a save with entries
        /// from scenes 1 and 3, restored in scene 3, destroys a live entity whose identifier is
        /// absent and recreates a scene 3 entry with no live match. Restored in scene 2, it only
        /// updates matching entities.
        /// </summary>
        IEnumerator RestoreCoroutine(Dictionary<string,object> state){
            List<int> visitedScenes = GetVisitedScenes(state);
            bool removeInactive = false;
            if(visitedScenes.Contains(SceneManager.GetActiveScene().buildIndex)){
                removeInactive = true;
            }//If the scene was saved before, destroy objects that are missing from the state. This will get rid of dead zombies and picked up items etc.
            SaveableEntity[] allComponents = FindObjectsOfType<SaveableEntity>();
            foreach(SaveableEntity component in allComponents){
                string id = component.GetUniqueIdentifier();
                if(state.ContainsKey(id)){
                    // Each entry is re-parsed from its JSON text into a type-name to
                    // component-state map before the entity applies it.
                    component.RestoreRemoteState(JsonConvert.DeserializeObject<Dictionary<string,object>>(state[id].ToString()));
                }else if(removeInactive){
                    Destroy(component.transform.gameObject);
                }
            }
            if(removeInactive){
                RestoreDynamicObjects(state);
            }
            yield return null;
        }
        /// <summary>
        /// Drops entries whose recorded scene is the active one but whose identifier matches no
        /// live entity. Entities destroyed in this scene therefore vanish from the save, while
        /// entries from other scenes are kept.
        /// </summary>
        private void RemoveDestroyedItems(Dictionary<string,object> state){
            SaveableEntity[] allComponents = FindObjectsOfType<SaveableEntity>();
            // The loop walks a copy because removing keys from a dictionary while enumerating it
            // throws.
            Dictionary<string, object> stateCopy = new Dictionary<string,object>(state);
            foreach(var entry in stateCopy){
                if(entry.Key != "scene" && entry.Key != ""){
                    Dictionary<string,object> firstComponentState;
                    try{
                        // Freshly captured entries are real dictionaries. Entries carried over
                        // from a loaded save are JSON objects, so the cast fails and the catch
                        // parses them from their text instead.
                        KeyValuePair<string,object> firstComponent = ((Dictionary<string,object>)entry.Value).First();
                        firstComponentState = DeserializeState(firstComponent.Value.ToString());
                    }catch{
                        Dictionary<string,object> entityState = DeserializeState(entry.Value.ToString());
                        firstComponentState = DeserializeState(entityState.First().Value.ToString());
                        
                    }

                    
                    // Every entity's first component records the scene it was captured in.
                    int sceneIndex = int.Parse(firstComponentState["scene"].ToString());
                    if(sceneIndex == SceneManager.GetActiveScene().buildIndex){
                        var matchFound = false;
                        foreach(SaveableEntity component in allComponents){
                            if(component.GetUniqueIdentifier() == entry.Key){
                                matchFound = true;
                                break;
                            }
                        }
                        if(!matchFound){
                            state.Remove(entry.Key);
                        }
                    }
                    
                }
                
            }
        }
        /// <summary>
        /// Recreates saved entities of the active scene that have no live counterpart, using the
        /// prefab chosen by their saved type, then applies their saved transform and values.
        /// </summary>
        private void RestoreDynamicObjects(Dictionary<string,object> state){
            SaveableEntity[] allComponents = FindObjectsOfType<SaveableEntity>();
            foreach(var stateItem in state){
                if(stateItem.Key != "scene"){
                    var matchFound = false;
                    foreach(SaveableEntity component in allComponents){
                        if(component.GetUniqueIdentifier() == stateItem.Key){
                            matchFound = true;
                            break;
                        }
                    }
                    if(!matchFound){
                        
                        
                        // Scans every component of the entry for scene and type. If several
                        // components carry them, the last one read wins; if none does, scene stays
                        // 0 and type stays empty.
                        Dictionary<string,object> userObject = JsonConvert.DeserializeObject<Dictionary<string,object>>(stateItem.Value.ToString());
                        int sceneOfDynamic = 0;
                        string typeOfDynamic = "";
                        foreach(var component in userObject){
                            Dictionary<string,object> deserializedComponentDict = JsonConvert.DeserializeObject<Dictionary<string,object>>(component.Value.ToString());
                            foreach(var subcomponents in deserializedComponentDict){
                                if(subcomponents.Key == "scene"){
                                    sceneOfDynamic = int.Parse(subcomponents.Value.ToString());
                                }
                                if(subcomponents.Key == "type"){
                                    typeOfDynamic = (string)subcomponents.Value;
                                }
                                
                            }
                        }
                        // Strips surrounding quotes in case the type was stored as quoted text.
                        typeOfDynamic = typeOfDynamic.Trim('"');
                        if(sceneOfDynamic == SceneManager.GetActiveScene().buildIndex){
                            GameObject objectToAdd = null;
                            bool turnOn = true;
                            // Types map to fixed list positions: friendly1 to friendly6 use 0 to
                            // 5, zombie1 to zombie3 use 6 to 8, zombieBoss1 uses 9 and friendly7
                            // uses 10. Any other type is skipped.
                            switch(typeOfDynamic){
                                case "friendly1":
                                    objectToAdd = Instantiate(saveablePrefabs[0]);
                                    break;
                                case "friendly2":
                                    objectToAdd = Instantiate(saveablePrefabs[1]);
                                    break;
                                case "friendly3":
                                    objectToAdd = Instantiate(saveablePrefabs[2]);
                                    break;
                                case "friendly4":
                                    objectToAdd = Instantiate(saveablePrefabs[3]);
                                    break;
                                case "friendly5":
                                    objectToAdd = Instantiate(saveablePrefabs[4]);
                                    break;
                                case "friendly6":
                                    objectToAdd = Instantiate(saveablePrefabs[5]);
                                    break;
                                case "friendly7":
                                    objectToAdd = Instantiate(saveablePrefabs[10]);
                                    break;
                                case "zombie1":
                                    objectToAdd = Instantiate(saveablePrefabs[6]);
                                    break;
                                case "zombie2":
                                    objectToAdd = Instantiate(saveablePrefabs[7]);
                                    break;
                                case "zombie3":
                                    objectToAdd = Instantiate(saveablePrefabs[8]);
                                    break;
                                case "zombieBoss1":
                                    objectToAdd = Instantiate(saveablePrefabs[9]);
                                    break;
                                default:
                                    turnOn = false;
                                    break;
                            }
                            // Position is read as three floats and rotation as four in x, y, z, w
                            // order. Health and food are read as whole numbers into the Health and
                            // Food components, which the prefab must carry when those keys are
                            // present.
                            if(turnOn){

                            
                                //Check it matches and restore state

                                foreach(var component in userObject){
                                    Dictionary<string,object> deserializedComponentDict = JsonConvert.DeserializeObject<Dictionary<string,object>>(component.Value.ToString());
                                    foreach(var subcomponents in deserializedComponentDict){
                                        if(subcomponents.Key == "position"){
                                            List<float> positionList = JsonConvert.DeserializeObject<List<float>>(subcomponents.Value.ToString());
                                            objectToAdd.transform.position = new Vector3(positionList[0],positionList[1],positionList[2]);
                                        }else if(subcomponents.Key == "rotation"){
                                            List<float> rotationList = JsonConvert.DeserializeObject<List<float>>(subcomponents.Value.ToString());
                                            objectToAdd.transform.rotation = new Quaternion(rotationList[0],rotationList[1],rotationList[2],rotationList[3]);
                                        }else if(subcomponents.Key == "health"){
                                            objectToAdd.GetComponent<Health>().currentHealth = JsonConvert.DeserializeObject<int>(subcomponents.Value.ToString());
                                        }else if(subcomponents.Key == "food"){
                                            objectToAdd.GetComponent<Food>().currentFood = JsonConvert.DeserializeObject<int>(subcomponents.Value.ToString());
                                        }
                                    }
                                }
                                // The saved identifier replaces the prefab's own, so the next save
                                // overwrites this same entry and the next restore matches it
                                // instead of rebuilding a copy.
                                objectToAdd.GetComponent<SaveableEntity>().SetUniqueIdentifier(stateItem.Key);

                                Dictionary<string,object> entityState = new Dictionary<string, object>();
                                entityState.Add(objectToAdd.GetComponent<SaveableEntity>().GetUniqueIdentifier(),objectToAdd);
                                objectToAdd.GetComponent<SaveableEntity>().RestoreState(entityState);
                            }
                        }
                        
                    }
                }
                
            }
        }


        /// <summary>
        /// Reads the user's newest save and lists the scenes its entities were captured in. It also
        /// replaces the shared state field with that save.
        /// </summary>
        public async Task<List<int>> GetUserVisitedScenes(int userId){
            SavedGame game = (await savedGameRepository.GetAllSavedGames())
                                        .Where(g => g.UserId == userId)
                                        .OrderByDescending(g => g.SaveTime)
                                        .FirstOrDefault();
            if(game != null){
                state = DeserializeState(game.GameData);
            }else{
                state = new Dictionary<string, object>();
            }
            return GetVisitedScenes(state);
        }
        /// <summary>
        /// Each entity's scene comes from the scene field of its first component, after two rounds
        /// of parsing from JSON text. Example: entities from scenes 1, 1 and 2 give [1, 2].
        /// </summary>
        private List<int> GetVisitedScenes(Dictionary<string,object> state){
            List<int> visitedScenes = new List<int>();
            foreach(var entry in state){
                if(entry.Key != "scene" && entry.Key != ""){
                    Dictionary<string, object> deserializedInnerDict = DeserializeState(entry.Value.ToString());
                    // Use LINQ to retrieve the first element from the dictionary

                    KeyValuePair<string,object> firstComponent = deserializedInnerDict.First();

                    Dictionary<string,object> serializedComponent = DeserializeState(firstComponent.Value.ToString());

                    foreach(KeyValuePair<string, object> field in serializedComponent){
                        if(field.Key == "scene"){
                            visitedScenes.Add(int.Parse(field.Value.ToString()));
                        }
                    }
                    
                    visitedScenes = visitedScenes.Distinct().ToList();
                }
                
            }
            return visitedScenes;
        }


        /// <summary>
        /// Account calls pass straight to the user repository; no other method here reads users.
        /// </summary>
        public async void CreateNewUser(ApplicationUser applicationUser){
            await applicationUserRepository.Add(applicationUser);
        }
        public async void UpdateUserAccount(ApplicationUser applicationUser){
            await applicationUserRepository.Update(applicationUser);
        }
    }
}
