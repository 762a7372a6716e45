using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a dot cursor while a non-fist weapon is out and the arrow otherwise, and places whichever
/// crosshair image the current weapon asks for at the aim point.
/// </summary>
public class CrosshairController : MonoBehaviour
{
    public Image crosshairImage;
    public Image ringCrosshairImage;

    public Texture2D arrowCursorImage;
    public Texture2D dotCursorImage;

    private GameSystemManager GSM;

    bool cursorIsArrow;
    CrosshairType crosshairType;

    // Start is called before the first frame update
    void Start()
    {
        GSM = FindObjectOfType<GameSystemManager>();

        crosshairImage.enabled = false;

        cursorIsArrow = true;
        SetArrowCursor();
    }

    // Update is called once per frame
    void Update()
    {
        // Decide if we should use cursor or dot cursor
        if (cursorIsArrow)
        {
            // The cursorIsArrow flag means Cursor.SetCursor runs only when the cursor actually
            // changes, not every frame.
            if (GSM.gameState.isMenuOpen == false &&
            GSM.playerState.weapon &&
            GSM.playerState.weapon.CurrentWeaponType != WeaponType.Fist)
            {
                SetDotCursor();
            }
        }
        else
        {
            // This is the exact opposite of the dot condition above, so the cursor cannot flip
            // back and forth within one state.
            bool shouldBeArrow =
                GSM.gameState.isMenuOpen == true ||
                GSM.playerState.weapon == null ||
                GSM.playerState.weapon.CurrentWeaponType == WeaponType.Fist;

            if (shouldBeArrow)
            {
                SetArrowCursor();
            }
        }


        // Move cursor image to the mouse position
        crosshairImage.rectTransform.position = GSM.playerState.crosshair2D;
        ringCrosshairImage.rectTransform.position = GSM.playerState.crosshair2D;

        // Ignore these if we're in the menu

        if (GSM.gameState.isMenuOpen == true ||
            GSM.playerState.weapon == null ||
            GSM.playerState.GetCurrentWeaponCrosshairType() == CrosshairType.None)
        {
            crosshairImage.enabled = false;
            ringCrosshairImage.enabled = false;
            // Resetting to None means the crosshair starts again once the menu closes, because the
            // weapon's type then differs from the stored one.
            crosshairType = CrosshairType.None;
            return;
        }


        // The coroutine starts only when the weapon's crosshair type changes, never every frame.
        if (crosshairType != GSM.playerState.GetCurrentWeaponCrosshairType())
        {
            // Activate the selected weapons crosshair
            if (GSM.playerState.GetCurrentWeaponCrosshairType() == CrosshairType.Crosshair)
            {
                ringCrosshairImage.enabled = false;
                StartCoroutine(ShowCrosshair());
            }
            else if (GSM.playerState.GetCurrentWeaponCrosshairType() == CrosshairType.Ring)
            {
                crosshairImage.enabled = false;
                StartCoroutine(ShowRingCrosshair());
            }
        }

    }


    /// <summary>
    /// Default mouse cursor
    /// </summary>
    void SetArrowCursor()
    {
        cursorIsArrow = true;
        Cursor.SetCursor(arrowCursorImage, Vector2.zero, CursorMode.ForceSoftware);
    }

    /// <summary>
    /// Smaller and not rotating mouse cursor
    /// </summary>
    void SetDotCursor()
    {
        cursorIsArrow = false;
        // The hotspot is at the texture centre, so a 32x32 dot aims at (16,16); the arrow aims at
        // its top-left corner.
        Cursor.SetCursor(dotCursorImage, new Vector2(dotCursorImage.width / 2f, dotCursorImage.height / 2f), CursorMode.ForceSoftware);
    }

    /// <summary>
    /// Coroutine to just wait a little to avoid a MissingReferenceException
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowCrosshair()
    {
        // This is set before yielding, so the next Update sees a match and does not start another
        // coroutine.
        crosshairType = CrosshairType.Crosshair;

        // Wait for end of frame to start drawing crosshair
        yield return new WaitForEndOfFrame();

        crosshairImage.enabled = true;
    }

    /// <summary>
    /// Coroutine to just wait a little to avoid a MissingReferenceException
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowRingCrosshair()
    {
        crosshairType = CrosshairType.Ring;
        // Wait for end of frame to start drawing crosshair
        yield return new WaitForEndOfFrame();

        ringCrosshairImage.enabled = true;
    }
}
