/*
 * Holds database connection settings: server, user name, password, database name, and minimum and
 * maximum pool sizes.
 */
using System;
namespace Ac.Model.System
{
    [Serializable]
    public class DbConnectionModel
    {
        public string Server { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public int MaxPool { get; set; }
        public int MinPool { get; set; }
    }
}
