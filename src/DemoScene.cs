/*
 * Lets the arrow keys cycle a zombie Animator through nine states (indices 0 to 8) and shows the
 * current one in a UI Text. Each change writes the index to the Animator's "index" integer
 * parameter and relabels the Text. Start runs this once, so both match index 0 from the first
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class DemoScene : MonoBehaviour
{
    public Text text;
    private int _index=0;
    private void Start()
    {
        ChangeAnimation();
    }
    private void Update()
    {
        // GetKeyUp fires once per release, and the else-if means Left wins if both keys are
        // released in the same frame.
        if(Input.GetKeyUp(KeyCode.LeftArrow))
        {
            _index--;
            // Wraps from 0 to 8.
            if (_index < 0)
            {
                _index = 8;
            }
            ChangeAnimation();
        }
        else if(Input.GetKeyUp(KeyCode.RightArrow))
        {
            _index++;
            // Wraps from 8 back to 0.
            if (_index > 8)
            {
                _index = 0;
            }
            ChangeAnimation();
        }
    }
    private void ChangeAnimation()
    {
        GameObject.Find("zombie_mesh_pref").GetComponent<Animator>().SetInteger("index", _index);
        string animationStr = "";
        switch (_index)
        {
            case 0:
                animationStr = "idle";
                break;
            case 1:
                animationStr = "walk";
                break;
            case 2:
                animationStr = "run";
                break;
            case 3:
                animationStr = "run2";
                break;
            case 4:
                animationStr = "idle_long";
                break;
            case 5:
                animationStr = "battle_idle";
                break;
            case 6:
                animationStr = "battle_attack";
                break;
            case 7:
                animationStr = "battle_takeDamage";
                break;
            case 8:
                animationStr = "die";
                break;

        }
        // For example, index 6 shows "6. battle_attack".
        text.text = _index + ". " + animationStr;
    }
}
