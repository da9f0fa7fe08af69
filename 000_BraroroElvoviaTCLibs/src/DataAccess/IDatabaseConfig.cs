using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Libs.DataAccess
{
    /// <summary>
    /// The database connections of a service.
    /// </summary>
    public interface IDatabaseConfig
    {
        IEnumerable<DatabaseConnection> Connections { get; }
    }
}
