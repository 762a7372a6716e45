/*
 * Round-trips an account and a saved game through the remote store behind the game's saving
 * system. The test creates a uniquely named user through the remote saving system and polls the
 * repository until that user appears. It then checks password handling directly against the
 * PostgreSQL table with Npgsql. Finally it turns off local saving, saves remotely and waits for
 * the saved-game record. A reachable database is needed, taken from GAME_DB_CONNECTION or a local
 * default.
 */
using System;
using System.Linq;
using CalviVex.Models;
using UnityEngine;
using Xunit;
using static Play;

public class StoreTests
{
    /// <summary>
    /// "player" plus the first 10 hex digits of a dash-free GUID keeps names distinct across runs
    /// on a shared database, so the lookup by name finds this run's user.
    /// </summary>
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
        // CreateNewUser does not wait for the store, so the lookup is polled. Assigning inside the
        // lambda keeps the user that was found.
        Until(() => (user = new ApplicationUserRepository().GetApplicationUserByName(name).Result) != null);
        // The store keeps a bcrypt hash, checks it itself and hands no password out.
        Assert.Null(user.Password);
        using (var store = Npgsql.NpgsqlDataSource.Create(Environment.GetEnvironmentVariable("GAME_DB_CONNECTION") ?? "Host=localhost;Port=5432;Username=game;Password=game;Database=zombiegame"))
        using (var query = store.CreateCommand("SELECT password FROM application_users WHERE id = $1"))
        {
            query.Parameters.Add(new Npgsql.NpgsqlParameter { Value = user.Id });
            // Reads the stored column directly and expects the bcrypt "$2a$" prefix.
            Assert.StartsWith("$2a$", (string)query.ExecuteScalar());
        }
        Assert.Equal(user.Id, new ApplicationUserRepository().GetApplicationUserByLogin(name, "secret").Result.Id);
        // The same password in a different letter case gives no user, so the check is
        // case-sensitive.
        Assert.Null(new ApplicationUserRepository().GetApplicationUserByLogin(name, "Secret").Result);

        // Local saving is turned off before Save, so the record is expected to come from the
        // remote store.
        GSM.savingWrapper.saveLocal = false;
        remote.Save(user.Id);
        Until(() => new SavedGameRepository().GetUserSavedGames(user.Id).Result.Any());
        var saved = new SavedGameRepository().GetUserSavedGames(user.Id).Result.Single();
        Assert.Contains("player-0", saved.GameData);
        Assert.Contains("game-system", saved.GameData);
        Assert.Empty(Engine.exceptions);
    }
}
