/*
 * Holds the connections as a settable List for configuration binding, exposed as an enumerable
 * through the interface.
 */
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Libs.DataAccess
{
    /// <inheritdoc/>
    public class DatabaseConfig : IDatabaseConfig
    {
        public List<DatabaseConnection> Connections { get; set; } = new List<DatabaseConnection>();

        IEnumerable<DatabaseConnection> IDatabaseConfig.Connections => Connections;
    }
}
