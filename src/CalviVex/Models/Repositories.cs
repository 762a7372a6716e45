using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Npgsql;

namespace CalviVex.Models
{
    /// <summary>The account and save store on PostgreSQL; GAME_DB_CONNECTION overrides the connection string.</summary>
    static class GameDatabase
    {
        static readonly NpgsqlDataSource dataSource = NpgsqlDataSource.Create(
            Environment.GetEnvironmentVariable("GAME_DB_CONNECTION") ?? "Host=localhost;Port=5432;Username=game;Password=game;Database=zombiegame");

        internal static async Task<List<T>> Query<T>(string sql, Func<NpgsqlDataReader, T> read, params object[] values)
        {
            await using var command = dataSource.CreateCommand(sql);
            foreach (var value in values) command.Parameters.Add(new NpgsqlParameter { Value = value ?? DBNull.Value });
            await using var reader = await command.ExecuteReaderAsync().ConfigureAwait(false);
            var rows = new List<T>();
            while (await reader.ReadAsync().ConfigureAwait(false)) rows.Add(read(reader));
            return rows;
        }

        internal static string Text(NpgsqlDataReader r, int i) => r.IsDBNull(i) ? null : r.GetString(i);
    }

    public class ApplicationUserRepository
    {
        const string Columns = "SELECT id, username, password, email, first_name, last_name, phone_number, address1, address2, city, state, zip, creation_date, is_active FROM application_users";

        static ApplicationUser Read(NpgsqlDataReader r) => new ApplicationUser
        {
            Id = r.GetInt32(0), Username = r.GetString(1), Password = r.GetString(2), Email = GameDatabase.Text(r, 3),
            FirstName = GameDatabase.Text(r, 4), LastName = GameDatabase.Text(r, 5), PhoneNumber = GameDatabase.Text(r, 6),
            Address1 = GameDatabase.Text(r, 7), Address2 = GameDatabase.Text(r, 8), City = GameDatabase.Text(r, 9),
            State = GameDatabase.Text(r, 10), Zip = GameDatabase.Text(r, 11), CreationDate = r.GetDateTime(12), IsActive = r.GetBoolean(13),
        };

        /// <summary>The user with that name, or null when there is none.</summary>
        public async Task<ApplicationUser> GetApplicationUserByName(string username)
        {
            var users = await GameDatabase.Query(Columns + " WHERE username = $1 ORDER BY id LIMIT 1", Read, username).ConfigureAwait(false);
            return users.Count > 0 ? users[0] : null;
        }

        public async Task<ApplicationUser> GetApplicationUserById(int id)
        {
            var users = await GameDatabase.Query(Columns + " WHERE id = $1", Read, id).ConfigureAwait(false);
            return users.Count > 0 ? users[0] : null;
        }

        public async Task<IEnumerable<ApplicationUser>> GetAllApplicationUsers() =>
            await GameDatabase.Query(Columns + " ORDER BY id", Read).ConfigureAwait(false);

        public async Task Add(ApplicationUser user)
        {
            var ids = await GameDatabase.Query(
                "INSERT INTO application_users (username, password, email, first_name, last_name, phone_number, address1, address2, city, state, zip, creation_date, is_active) " +
                "VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13) RETURNING id", r => r.GetInt32(0),
                user.Username, user.Password, user.Email, user.FirstName, user.LastName, user.PhoneNumber, user.Address1,
                user.Address2, user.City, user.State, user.Zip, user.CreationDate, user.IsActive).ConfigureAwait(false);
            user.Id = ids[0];
        }

        public async Task Update(ApplicationUser user) =>
            await GameDatabase.Query(
                "UPDATE application_users SET username = $2, password = $3, email = $4, first_name = $5, last_name = $6, phone_number = $7, " +
                "address1 = $8, address2 = $9, city = $10, state = $11, zip = $12, is_active = $13 WHERE id = $1 RETURNING id", r => r.GetInt32(0),
                user.Id, user.Username, user.Password, user.Email, user.FirstName, user.LastName, user.PhoneNumber, user.Address1,
                user.Address2, user.City, user.State, user.Zip, user.IsActive).ConfigureAwait(false);
    }

    public class SavedGameRepository
    {
        const string Columns = "SELECT id, game_id, user_id, save_time, game_data FROM saved_games";

        static SavedGame Read(NpgsqlDataReader r) => new SavedGame
        {
            Id = r.GetInt32(0), GameId = r.GetInt32(1), UserId = r.GetInt32(2), SaveTime = r.GetDateTime(3), GameData = r.GetString(4),
        };

        public async Task<IEnumerable<SavedGame>> GetAllSavedGames() =>
            await GameDatabase.Query(Columns + " ORDER BY id", Read).ConfigureAwait(false);

        public async Task<IEnumerable<SavedGame>> GetUserSavedGames(int userId) =>
            await GameDatabase.Query(Columns + " WHERE user_id = $1 ORDER BY id", Read, userId).ConfigureAwait(false);

        public async Task Add(SavedGame game)
        {
            var ids = await GameDatabase.Query(
                "INSERT INTO saved_games (game_id, user_id, save_time, game_data) VALUES ($1, $2, $3, $4) RETURNING id", r => r.GetInt32(0),
                game.GameId, game.UserId, game.SaveTime, game.GameData).ConfigureAwait(false);
            game.Id = ids[0];
        }
    }
}
