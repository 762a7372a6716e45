/*
 * Reads and writes game accounts and saved games in PostgreSQL through one shared connection
 * source. Both repositories build SQL with positional placeholders and pass their values in order
 * to GameDatabase.Query, which maps each result row with the reader function it is given. Inserts
 * read back the new id with RETURNING and write it onto the object passed in. Password hashing and
 * checking happen inside the SQL with pgcrypto's crypt, so no hash is ever handled in C#.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Npgsql;

namespace CalviVex.Models
{
    /// <summary>The account and save store on PostgreSQL; GAME_DB_CONNECTION overrides the connection string.</summary>
    static class GameDatabase
    {
        /// <summary>
        /// A single data source is created when the class is first used and pools connections for
        /// every query. Without the environment variable, it falls back to a local default.
        /// </summary>
        static readonly NpgsqlDataSource dataSource = NpgsqlDataSource.Create(
            Environment.GetEnvironmentVariable("GAME_DB_CONNECTION") ?? "Host=localhost;Port=5432;Username=game;Password=game;Database=zombiegame");

        /// <summary>
        /// Values are bound in order to $1, $2 and so on, so the order of the arguments must match
        /// the placeholders. A null is sent as a database NULL. Command and reader are disposed
        /// when the method returns. The read function is called once per row while the reader sits
        /// on that row, and rows keep the server's order.
        /// </summary>
        internal static async Task<List<T>> Query<T>(string sql, Func<NpgsqlDataReader, T> read, params object[] values)
        {
            await using var command = dataSource.CreateCommand(sql);
            foreach (var value in values) command.Parameters.Add(new NpgsqlParameter { Value = value ?? DBNull.Value });
            await using var reader = await command.ExecuteReaderAsync().ConfigureAwait(false);
            var rows = new List<T>();
            while (await reader.ReadAsync().ConfigureAwait(false)) rows.Add(read(reader));
            return rows;
        }

        /// <summary>
        /// Turns a database NULL into a C# null; GetString alone would throw on it.
        /// </summary>
        internal static string Text(NpgsqlDataReader r, int i) => r.IsDBNull(i) ? null : r.GetString(i);
    }

    /// <summary>Passwords are stored as bcrypt hashes made and checked by the server (pgcrypto); a
    /// user read from the store carries no password.</summary>
    public class ApplicationUserRepository
    {
        /// <summary>
        /// Column order here fixes the indexes used by Read. The password column is left out, so
        /// loaded users never carry a hash.
        /// </summary>
        const string Columns = "SELECT id, username, email, first_name, last_name, phone_number, address1, address2, city, state, zip, creation_date, is_active FROM application_users";

        static ApplicationUser Read(NpgsqlDataReader r) => new ApplicationUser
        {
            Id = r.GetInt32(0), Username = r.GetString(1), Email = GameDatabase.Text(r, 2),
            FirstName = GameDatabase.Text(r, 3), LastName = GameDatabase.Text(r, 4), PhoneNumber = GameDatabase.Text(r, 5),
            Address1 = GameDatabase.Text(r, 6), Address2 = GameDatabase.Text(r, 7), City = GameDatabase.Text(r, 8),
            State = GameDatabase.Text(r, 9), Zip = GameDatabase.Text(r, 10), CreationDate = r.GetDateTime(11), IsActive = r.GetBoolean(12),
        };

        /// <summary>The user with that name, or null when there is none.</summary>
        public async Task<ApplicationUser> GetApplicationUserByName(string username)
        {
            // LIMIT 1 with ORDER BY id returns the lowest id if several rows share the name.
            var users = await GameDatabase.Query(Columns + " WHERE username = $1 ORDER BY id LIMIT 1", Read, username).ConfigureAwait(false);
            return users.Count > 0 ? users[0] : null;
        }

        /// <summary>The user with that name and password, or null when they do not match.</summary>
        public async Task<ApplicationUser> GetApplicationUserByLogin(string username, string password)
        {
            // crypt(password attempt, stored hash) rehashes the attempt with the salt held in the
            // stored hash; the row matches only when the result equals the stored hash. A wrong
            // name or a wrong password both give null.
            var users = await GameDatabase.Query(Columns + " WHERE username = $1 AND password = crypt($2, password) ORDER BY id LIMIT 1", Read, username, password).ConfigureAwait(false);
            return users.Count > 0 ? users[0] : null;
        }

        /// <summary>The users holding that name or that email.</summary>
        public async Task<IEnumerable<ApplicationUser>> GetApplicationUsersByNameOrEmail(string username, string email) =>
            await GameDatabase.Query(Columns + " WHERE username = $1 OR email = $2 ORDER BY id", Read, username, email).ConfigureAwait(false);

        public async Task<ApplicationUser> GetApplicationUserById(int id)
        {
            // Without a LIMIT, the first row returned is used if more than one row matched.
            var users = await GameDatabase.Query(Columns + " WHERE id = $1", Read, id).ConfigureAwait(false);
            return users.Count > 0 ? users[0] : null;
        }

        public async Task<IEnumerable<ApplicationUser>> GetAllApplicationUsers() =>
            await GameDatabase.Query(Columns + " ORDER BY id", Read).ConfigureAwait(false);

        public async Task Add(ApplicationUser user)
        {
            // gen_salt('bf') makes a fresh bcrypt salt for each insert, so equal passwords get
            // different hashes.
            var ids = await GameDatabase.Query(
                "INSERT INTO application_users (username, password, email, first_name, last_name, phone_number, address1, address2, city, state, zip, creation_date, is_active) " +
                "VALUES ($1, crypt($2, gen_salt('bf')), $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13) RETURNING id", r => r.GetInt32(0),
                user.Username, user.Password, user.Email, user.FirstName, user.LastName, user.PhoneNumber, user.Address1,
                user.Address2, user.City, user.State, user.Zip, user.CreationDate, user.IsActive).ConfigureAwait(false);
            // RETURNING id gives one row for the single inserted row, and its id is written back
            // onto the object passed in.
            user.Id = ids[0];
        }

        /// <summary>Writes the user back; the password changes only when the user carries one.</summary>
        public async Task Update(ApplicationUser user) =>
            await GameDatabase.Query(
                "UPDATE application_users SET username = $2, password = COALESCE(crypt($3, gen_salt('bf')), password), email = $4, first_name = $5, last_name = $6, phone_number = $7, " +
                "address1 = $8, address2 = $9, city = $10, state = $11, zip = $12, is_active = $13 WHERE id = $1 RETURNING id", r => r.GetInt32(0),
                user.Id, user.Username, user.Password, user.Email, user.FirstName, user.LastName, user.PhoneNumber, user.Address1,
                user.Address2, user.City, user.State, user.Zip, user.IsActive).ConfigureAwait(false);
    }

    public class SavedGameRepository
    {
        const string Columns = "SELECT id, game_id, user_id, save_time, game_data FROM saved_games";

        /// <summary>
        /// Indexes follow Columns; a NULL in any column makes these getters throw.
        /// </summary>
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
            // Same insert pattern as the user repository: the generated id is read back and stored
            // on the object passed in.
            var ids = await GameDatabase.Query(
                "INSERT INTO saved_games (game_id, user_id, save_time, game_data) VALUES ($1, $2, $3, $4) RETURNING id", r => r.GetInt32(0),
                game.GameId, game.UserId, game.SaveTime, game.GameData).ConfigureAwait(false);
            game.Id = ids[0];
        }
    }
}
