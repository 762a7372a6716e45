using UnityEngine;
using UnityEngine.EventSystems;

public class GunsMenu : MonoBehaviour
{
    public GameObject Buttons;
    public GameObject[] Guns;
    /// <summary>
    /// Starts at 0 to match Start enabling Guns[0]; the other guns are expected to begin inactive.
    /// </summary>
    private int currentGun;

    // Start is called before the first frame update
    void Start()
    {
        Guns[0].SetActive(true);
    }

    public void NextGun()
    {
        Guns[currentGun].SetActive(false);
        
        currentGun++;

        // Wraps in both directions. With 3 guns, Next from 2 goes to 0 and Previous from 0 goes to
        // 2.
        if (currentGun >= Guns.Length)
        {
            currentGun = 0;
        }
        
        Guns[currentGun].SetActive(true);
    }
    
    public void PreviousGun()
    {
        Guns[currentGun].SetActive(false);
        
        currentGun--;

        if (currentGun < 0)
        {
            currentGun = Guns.Length - 1;
        }
        
        Guns[currentGun].SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        // If any of the mouse buttons are down
        if((Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject()) ||
           (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began && !EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)))
        {
            // && there are no UI elements over them
            Buttons.SetActive(false);
        }
        // If no mouse buttons are down
        else if(Input.touchCount == 0 && !Input.GetMouseButton(0))
        {
            // Buttons hide when a press starts outside UI and return once no touch or mouse button
            // is held.
            Buttons.SetActive(true);
        }
    }
}
