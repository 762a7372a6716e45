using System;

namespace CalviVex.Models
{
    /// <summary>A player account, one row of application_users.</summary>
    public class ApplicationUser
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public DateTime CreationDate { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>One remote save, a row of saved_games holding the merged game state as JSON.</summary>
    public class SavedGame
    {
        public int Id { get; set; }
        public int GameId { get; set; }
        public int UserId { get; set; }
        public DateTime SaveTime { get; set; }
        public string GameData { get; set; }
    }
}
