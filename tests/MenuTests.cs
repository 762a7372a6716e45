/*
 * Tests the menus: logging in against the remote user store, creating and updating accounts,
 * logging out, keyboard focus order, demo mode with local saves, settings and the pause menu.
 * NewUser stores a throwaway user straight through the repositories, optionally with dummy saves.
 * LogIn fills the start menu's fields and presses Login. Checks then read panel visibility, the
 * saving wrapper's current user and mode, form fields and stored records. Until polls wherever the
 * store answers asynchronously.
 */
using System;
using System.IO;
using System.Linq;
using CalviVex.Models;
using CalviVex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using static Play;

public class MenuTests
{
    /// <summary>
    /// Stores a user with a random name, optionally with dummy saves an hour apart. Wait blocks
    /// until each insert finishes, so the user exists before anyone logs in.
    /// </summary>
    static ApplicationUser NewUser(int saves = 0)
    {
        string name = "player" + Guid.NewGuid().ToString("N").Substring(0, 10);
        var user = new ApplicationUser { Username = name, Password = "secret", Email = name + "@mail.com", FirstName = "Ann", LastName = "Lee", City = "Oslo", CreationDate = DateTime.Now, IsActive = true };
        new ApplicationUserRepository().Add(user).Wait();
        for (int i = 0; i < saves; i++)
            new SavedGameRepository().Add(new SavedGame { GameId = 1, UserId = user.Id, SaveTime = new DateTime(2026, 1, 1).AddHours(i), GameData = "{}" }).Wait();
        return user;
    }

    /// <summary>
    /// Returns the start menu controller so callers can check its error panel.
    /// </summary>
    static StartMenuController LogIn(string name, string password)
    {
        var menu = UI.startMenu.GetComponent<StartMenuController>();
        menu.userName.Type(name);
        menu.password.Type(password);
        Click(UI.startMenu, "Login");
        return menu;
    }

    static Transform SaveList => UI.remoteLoad.transform.Find("Panel");

    [Fact]
    public void LogInNeedsTheRightPasswordThenListsTheUsersSaves()
    {
        Start();
        var user = NewUser(saves: 2);
        // Empty fields and then a wrong password each show the error panel. It is hidden in
        // between so the second wait sees a new error.
        var menu = LogIn("", "");
        Until(() => menu.error.activeSelf);
        menu.error.SetActive(false);
        LogIn(user.Username, "wrong");
        Until(() => menu.error.activeSelf);

        LogIn(user.Username, "secret");
        // Two saves give three children in the list.
        Until(() => UI.remoteLoad.activeSelf && SaveList.childCount == 3);
        Assert.Equal(user.Id, GSM.savingWrapper.currentUser);
        Assert.False(GSM.savingWrapper.saveLocal);
        // Child 1 is expected to show the later save, one hour after the first.
        Assert.Equal(new DateTime(2026, 1, 1, 1, 0, 0).ToString(), SaveList.GetChild(1).Find("Text").GetComponent<TMP_Text>().text);
        Assert.Equal("", menu.userName.text);
        // The password must not be written to the stored preferences file.
        Assert.DoesNotContain("secret", File.ReadAllText(Path.Combine(Application.persistentDataPath, "playerprefs.txt")));
    }

    [Fact]
    public void LogInWithoutSavesStartsTheIntroduction()
    {
        Start();
        var user = NewUser();
        LogIn(user.Username, "secret");
        Until(() => UI.introduction.activeSelf);
        Assert.False(UI.remoteLoad.activeSelf);
    }

    [Fact]
    public void CreateAccountShowsEachBrokenRuleThenStoresAValidUser()
    {
        Start();
        var taken = NewUser();
        Click(UI.startMenu, "Register");
        var form = UI.createAccount.GetComponent<CreateUserController>();
        // Breaks every rule at once: a taken name, mismatched passwords, no last name and a
        // malformed email. The errors are expected in the order asserted below.
        form.userName.Type(taken.Username);
        form.password.Type("one");
        form.confirmPassword.Type("two");
        form.firstName.Type("Bo");
        form.email.Type("not-an-email");
        Click(UI.createAccount, "Submit");
        Until(() => form.errorContainer.transform.childCount == 4);
        var shown = form.errorContainer.transform.Cast<Transform>().Select(t => t.name).ToArray();
        Assert.Equal(new[] { "MissingInformation(Clone)", "PasswordMatchError(Clone)", "EmailFormatError(Clone)", "DuplicateUserError(Clone)" }, shown);

        // Fixing everything but the email, which now belongs to another user, leaves only the
        // duplicate-email error.
        string name = "player" + Guid.NewGuid().ToString("N").Substring(0, 10);
        form.userName.text = name;
        form.confirmPassword.text = "one";
        form.lastName.Type("Ray");
        form.email.text = taken.Email;
        Click(UI.createAccount, "Submit");
        Until(() => form.errorContainer.transform.childCount == 1);
        Assert.Equal("DuplicateEmailError(Clone)", form.errorContainer.transform.GetChild(0).name);

        form.email.text = name + "@mail.com";
        Click(UI.createAccount, "Submit");
        Until(() => UI.startMenu.activeSelf);
        ApplicationUser stored = null;
        Until(() => (stored = new ApplicationUserRepository().GetApplicationUserByName(name).Result) != null);
        Assert.Equal(("Bo", "Ray", true), (stored.FirstName, stored.LastName, stored.IsActive));
        // The new account logs in with the password it was created with.
        Assert.NotNull(new ApplicationUserRepository().GetApplicationUserByLogin(name, "one").Result);
    }

    [Fact]
    public void AccountInformationIsReadFromTheStoreAndWrittenBack()
    {
        Start();
        var user = NewUser(saves: 1);
        LogIn(user.Username, "secret");
        Until(() => SaveList.childCount == 2);
        Click(UI.remoteLoad, "Back");
        Assert.True(UI.homeMenu.activeSelf);
        Click(UI.homeMenu, "Account");
        var form = UI.updateAccount.GetComponent<UpdateAccountInfoController>();
        // The form is filled from the store asynchronously, so the wait is on the city field.
        Until(() => UI.updateAccount.activeSelf && form.city.text == "Oslo");
        Assert.Equal((user.Username, "Ann"), (form.userName.text, form.firstName.text));

        // Input is filtered as typed. The phone keeps ten digits formatted as (555) 123-4567,
        // dropping the trailing x9, and the zip keeps only digits, so 12a34 becomes 1234.
        form.phone.Type("5551234567x9");
        form.zip.Type("12a34");
        form.city.text = "Bergen";
        Assert.Equal(("(555) 123-4567", "1234"), (form.phone.text, form.zip.text));
        // Submitting returns to settings; the stored record is polled because it is updated later.
        Click(UI.updateAccount, "Submit");
        Until(() => UI.settings.activeSelf);
        Assert.False(UI.updateAccount.activeSelf);
        Until(() => new ApplicationUserRepository().GetApplicationUserById(user.Id).Result.City == "Bergen");
        Assert.Equal("(555) 123-4567", new ApplicationUserRepository().GetApplicationUserById(user.Id).Result.PhoneNumber);
    }

    [Fact]
    public void LogOutReturnsToLocalSavingAndTheStartMenu()
    {
        Start();
        var user = NewUser(saves: 1);
        LogIn(user.Username, "secret");
        Until(() => SaveList.childCount == 2);
        Click(UI.remoteLoad, "Back");
        Click(UI.homeMenu, "LogOut");
        Assert.True(UI.startMenu.activeSelf);
        // Logging out resets the user to 0 and switches back to local saving.
        Assert.Equal((0, true), (GSM.savingWrapper.currentUser, GSM.savingWrapper.saveLocal));
    }

    /// <summary>
    /// The object holding keyboard focus in the current event system.
    /// </summary>
    static GameObject Focus => EventSystem.current.currentSelectedGameObject;

    [Fact]
    public void TabWalksEachFormInItsFieldOrder()
    {
        Start();
        var start = UI.startMenu.GetComponent<StartMenuController>();
        Assert.Equal(start.userName.gameObject, Focus);
        // Each Tab from the user name visits the next control and finally wraps back to the first.
        foreach (var next in new Selectable[] { start.password, start.demo, start.register, start.login, start.userName })
        {
            Tap(Key.Tab);
            Assert.Equal(next.gameObject, Focus);
        }

        Click(UI.startMenu, "Register");
        var create = UI.createAccount.GetComponent<CreateUserController>();
        Assert.Equal(create.userName.gameObject, Focus);
        foreach (var next in new Selectable[] { create.password, create.confirmPassword, create.firstName, create.lastName, create.email, create.cancel, create.submit, create.userName })
        {
            Tap(Key.Tab);
            Assert.Equal(next.gameObject, Focus);
        }
    }

    [Fact]
    public void DemoModeOffersTheLocalSaveOnlyWhenOneExists()
    {
        // With no local save yet, Demo goes straight to the introduction, and the save file exists
        // once the introduction ends.
        Start();
        Click(UI.startMenu, "Demo");
        Assert.True(UI.introduction.activeSelf);
        Assert.True(GSM.savingWrapper.saveLocal);
        Seconds(12);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "save.sav")));

        Tap(Key.Escape);
        Click(UI.inGameMenu, "Quit");
        // On the second visit a save exists, so the local load panel opens instead of the
        // introduction.
        Click(UI.startMenu, "Demo");
        Assert.True(UI.localLoad.activeSelf);
        Assert.False(UI.introduction.activeSelf);
    }

    [Fact]
    public void SettingsSetTheSoundVolumesAndTheAvatar()
    {
        NewGame();
        Tap(Key.Escape);
        Click(UI.inGameMenu, "Settings");
        // Waiting out commentary keeps it from lowering the music volume read below.
        Until(() => !GSM.soundManager.isCommentaryPlaying);
        var sliders = new[] { "MasterVolume", "MusicVolume", "SoundEffectsVolume", "CommentaryVolume" }.Select(n => UI.settings.transform.Find(n).GetComponent<Slider>().value);
        Assert.Equal(new[] { 1f, 0.5f, 0.5f, 0.5f }, sliders);
        var music = GSM.soundManager.currentMusicTrack;
        Assert.Equal("level1Music", music.name);
        // Music volume follows master times music slider: 0 silences it, and 0.5 × 0.8 gives 0.4.
        UI.settings.transform.Find("MasterVolume").GetComponent<Slider>().value = 0;
        Assert.Equal(0, music.source.volume);
        UI.settings.transform.Find("MasterVolume").GetComponent<Slider>().value = 0.5f;
        UI.settings.transform.Find("MusicVolume").GetComponent<Slider>().value = 0.8f;
        Assert.Equal(0.4f, GSM.soundManager.musicVolume, 3);
        Assert.Equal(0.4f, music.source.volume, 3);

        // Choosing the female avatar swaps both the HUD head and the player's body model.
        Click(UI.settings, "FemaleAvatar");
        var hud = UI.HUD.GetComponent<HudController>();
        var body = Player.GetComponent<WeaponController>();
        Assert.True(GSM.settings.IsFemaleAvatar());
        Assert.True(hud.femaleHead.activeSelf && !hud.maleHead.activeSelf);
        Assert.True(body.femaleBody.activeSelf && !body.maleBody.activeSelf);
        Click(UI.settings, "Back");
        Assert.True(UI.inGameMenu.activeSelf);
    }

    [Fact]
    public void TheMenuKeyPausesAndTheMenuButtonsDoTheirWork()
    {
        NewGame();
        Assert.False(GSM.gameState.isPaused);
        Tap(Key.Escape);
        Assert.True(UI.inGameMenu.activeSelf && GSM.gameState.isPaused);
        Assert.Equal("0", UI.levelZombiesKilled.GetComponent<TextMeshProUGUI>().text);
        Click(UI.inGameMenu, "Close");
        Assert.True(UI.HUD.activeSelf && !GSM.gameState.isPaused);

        Tap(Key.Escape);
        // Deleting the file first proves that the Save button writes it.
        File.Delete(Path.Combine(Application.persistentDataPath, "save.sav"));
        Click(UI.inGameMenu, "Save");
        Assert.True(UI.saveConfirmation.activeSelf);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "save.sav")));
        Click(UI.saveConfirmation, "Ok");
        // No closes the exit dialog; Yes requests quit, and the in-game menu is still used for the
        // next step.
        Click(UI.inGameMenu, "Exit");
        Click(UI.exitConfirmation, "No");
        Assert.False(UI.exitConfirmation.activeSelf);
        Click(UI.inGameMenu, "Exit");
        Click(UI.exitConfirmation, "Yes");
        Assert.True(Engine.quitRequested);

        Click(UI.inGameMenu, "QuitAndSave");
        Assert.True(UI.startMenu.activeSelf);
        Assert.Equal("openingMenuMusic", GSM.soundManager.currentMusicTrack.name);
    }
}
