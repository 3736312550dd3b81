using System;
using System.Data;

namespace Obderen.Base.Utils
{
    public static class DbCommandExtensions
    {
        /// <summary>
        /// Adds a parameter with the given name and value (null is sent as DBNull) to the command.
        /// </summary>
        public static IDbDataParameter AddWithValue(this IDbCommand cmd, string name, object value)
        {
            var p = cmd.CreateParameter();
            p.ParameterName = name;
            p.Value = value ?? DBNull.Value;
            cmd.Parameters.Add(p);
            return p;
        }
    }
}
