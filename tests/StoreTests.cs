using System;
using System.Linq;
using CalviVex.Models;
using UnityEngine;
using Xunit;
using static Play;

public class StoreTests
{
    static string NewName() => "player" + Guid.NewGuid().ToString("N").Substring(0, 10);

    [Fact]
    public void AccountAndSaveGoThroughTheStore()
    {
        Start();
        Frames();
        var remote = GSM.savingWrapper.remoteSavingSystem;
        string name = NewName();
        remote.CreateNewUser(new ApplicationUser { Username = name, Password = "secret", Email = name + "@mail.com", CreationDate = DateTime.Now, IsActive = true });
        ApplicationUser user = null;
        Until(() => (user = new ApplicationUserRepository().GetApplicationUserByName(name).Result) != null);
        Assert.Equal("secret", user.Password);

        GSM.savingWrapper.saveLocal = false;
        remote.Save(user.Id);
        Until(() => new SavedGameRepository().GetUserSavedGames(user.Id).Result.Any());
        var saved = new SavedGameRepository().GetUserSavedGames(user.Id).Result.Single();
        Assert.Contains("player-0", saved.GameData);
        Assert.Contains("game-system", saved.GameData);
        Assert.Empty(Engine.exceptions);
    }
}
