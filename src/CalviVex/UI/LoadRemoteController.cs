/*
 * Lists a user's most recent remote saves as menu entries and loads the one the player picks.
 * Awake finds the GameSystemManager and takes its saving wrapper. Start and OpenFiles fetch saves
 * for that wrapper's current user. LoadUserGames clones the menuItem template once per save.
 * LoadSelectedGame matches a clicked entry back to a save by its displayed time text, so both
 * methods must turn SaveTime into text the same way.
 */
using CalviVex.Models;
using CalviVex.SavingSystem;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace CalviVex.UI
{
    public class LoadRemoteController : MonoBehaviour
    {
        public GameObject menuItem;

        private List<SavedGame> games;
        private GameSystemManager GSM;
        private SavingWrapper savingWrapper;

        [SerializeField]
        public UIController controller;
        [SerializeField]
        public GameObject gameLoadArea;
        public SavedGameRepository gameRepository;
        /// <summary>
        /// Blocks overlapping runs of LoadUserGames while a fetch is awaited; a call made during
        /// that time returns without doing anything.
        /// </summary>
        private bool loading;
        private void Awake()
        {
            GSM = FindObjectOfType<GameSystemManager>();
            gameRepository = new SavedGameRepository();
            savingWrapper = GSM.savingWrapper;

        }
        void Start()
        {
            LoadUserGames(savingWrapper.currentUser);
        }
        public void OpenFiles()
        {
            int userId = savingWrapper.currentUser;
            LoadUserGames(userId);
        }
        public async void LoadUserGames(int userId)
        {
            if (!loading)
            {
                loading = true;
                var savedGames = await gameRepository.GetUserSavedGames(userId);
                // Newest first, at most ten. For example, with 14 saves only the ten latest get
                // entries.
                games = savedGames.OrderByDescending(g => g.SaveTime).Take(10).ToList();
                
                // With no saves, the player goes to the introduction instead of an empty list.
                if (games == null || games.Count < 1)
                {
                    controller.StartIntroduction();
                }
                else
                {
                    foreach (var game in games)
                    {
                        var entry = Instantiate(menuItem);
                        entry.transform.SetParent(gameLoadArea.transform);
                        var text = entry.GetComponentInChildren<TMP_Text>();
                        text.text = game.SaveTime.ToString();
                        entry.SetActive(true);
                    }
                }
                loading = false;
            }
        }

        public void LoadSelectedGame(GameObject target)
        {
            // Expects the clicked entry to have a child named "Text" holding the time string
            // written by LoadUserGames.
            var datetime = target.transform.Find("Text").GetComponent<TextMeshProUGUI>().text;
            int gameId = 0;

            foreach(var game in games)
            {
                // If several saves show the same text, the last match in the newest-first list
                // wins, which is the oldest of them.
                if(game.SaveTime.ToString() == datetime)
                {
                    gameId = game.Id;
                }
            }
            // An id of 0 counts as no match, so nothing is loaded and the panel stays open.
            if (gameId != 0)
            {
                foreach (Transform child in transform)
                {
                    if (child.name == "MenuItem(Clone)")
                    {
                        Destroy(child.gameObject);
                    }
                }
                savingWrapper.remoteSavingSystem.LoadByGameId(gameId);
                transform.parent.gameObject.SetActive(false);
            }

            // These steps run whether or not a save was matched.
            controller.isPlaying = true;
            GSM.UI.HUD.SetActive(true);
            GSM.gameState.CloseMenu();
            GSM.gameState.OnRestart();
        }
    }
    
}
