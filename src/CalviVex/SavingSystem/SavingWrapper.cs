/*
 * Routes new-game, load and save requests either to the local file-based SavingSystem, always
 * using defaultSaveFile, or to RemoteSavingSystem, keyed by user or game id. Most calls choose
 * local or remote by their flag argument. GetScenes instead reads the saveLocal field, which Start
 * sets to true, and remote saves and scene lists use currentUser.
 */
using CalviVex.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace CalviVex.SavingSystem
{
    public class SavingWrapper : MonoBehaviour
    {
        public SavingSystem savingSystem;
        public RemoteSavingSystem remoteSavingSystem;
        public bool saveLocal;
        public int currentUser;
        public string defaultSaveFile = "save";
        public string extension = ".sav";

        void Start()
        {
            saveLocal = true;

        }

        public void StartNewGame(bool loadLocal, int userId = 0)
        {
            if (loadLocal)
            {
                savingSystem.StartNewGame(defaultSaveFile);
            }
            else
            {
                remoteSavingSystem.StartNewGame(userId);
            }
        }

        /// <summary>
        /// Locally this also loads the saved scene; remotely a nonzero gameId picks that game,
        /// otherwise the user's latest game is loaded.
        /// </summary>
        public void LoadFull(bool loadLocal, int userId = 0, int gameId = 0)
        {
            if (loadLocal)
            {
                savingSystem.LoadLastScene(defaultSaveFile);
            }
            else if (gameId != 0)
            {
                remoteSavingSystem.LoadByGameId(gameId);
            }
            else
            {
                remoteSavingSystem.LoadLastGame(userId);
            }
        }

        /// <summary>
        /// Locally this restores into the current scene without changing scenes; the remote
        /// branches match LoadFull.
        /// </summary>
        public void Load(bool loadLocal, int userId = 0, int gameId = 0)
        {

            if (loadLocal)
            {
                savingSystem.Load(defaultSaveFile);
            }
            else if (gameId != 0)
            {
                remoteSavingSystem.LoadByGameId(gameId);
            }
            else
            {
                remoteSavingSystem.LoadLastGame(userId);
            }
        }

        public void Save(bool saveFileLocal)
        {
            if (saveFileLocal)
            {
                savingSystem.Save(defaultSaveFile);
            }
            else
            {
                remoteSavingSystem.Save(currentUser);
            }
        }

        /// <summary>
        /// Returns the build indexes of scenes recorded in the save; the remote branch awaits the
        /// lookup for currentUser.
        /// </summary>
        public async Task<List<int>> GetScenes()
        {
            List<int> list = new List<int>();
            if (saveLocal)
            {
                list = savingSystem.GetUserVisitedScenes(defaultSaveFile);
            }
            else
            {
                list = await remoteSavingSystem.GetUserVisitedScenes(currentUser);
            }

            return list;
        }
    }
}
