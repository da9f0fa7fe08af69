namespace Braroro.Elvovia.TC.Libs.DataAccess
{
    /// <summary>
    /// One database connection; the password is encrypted for the crypter.
    /// </summary>
    public class DatabaseConnection
    {
        /// <summary>The role of the database, such as "TC" or "Mistic".</summary>
        public string DataBase { get; set; }

        public string Server { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        /// <summary>The catalog name.</summary>
        public string Name { get; set; }
    }
}
