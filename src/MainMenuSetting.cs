/*
 * Menu handlers that go back to the starter scene or turn all sound on and off, using the clicked
 * button's color to track the mute state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MainMenuSetting : MonoBehaviour
{

    GameObject settingsObject;
    GlobalSetingScriptManager globalSetting;
    void Awake()
    {
        // Awake creates a new GameObject to host the settings component each time this menu loads.
        settingsObject = new GameObject();
        globalSetting = settingsObject.AddComponent<GlobalSetingScriptManager>();
    }






    //this function is used to back to starter screen
    public void backToStarter()
    {
        SceneManager.LoadScene("Starter");
    }


    //this function is used to ON or OFF sound
    public void MuteAllSound()
    {
        GameObject onClickedGameObject = EventSystem.current.currentSelectedGameObject;
        // Green means sound is on: a green button turns red and mutes, and any other color turns
        // green and unmutes.
        if (onClickedGameObject.GetComponent<Image>().color.Equals(Color.green))
        {
            onClickedGameObject.GetComponent<Image>().color = Color.red;

            globalSetting.MuteAll();

        }
        else
        {
            onClickedGameObject.GetComponent<Image>().color = Color.green;
            globalSetting.UnmuteAll();

        }

    }
}
