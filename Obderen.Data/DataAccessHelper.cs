/*
 * Static helpers that run raw SQL text on the connection of a named transaction scope; on failure
 * they log the error with the SQL and rethrow. Other helpers format commands for logs, convert
 * database values to strings and escape text for LIKE literals. ExecuteNonQuery commits through
 * the manager; ExecuteDataTable and ExecuteScalar do not call Commit.
 */
using Obderen.Base;
using Obderen.Base.Data;
using Obderen.Base.Manager;
using Obderen.Contracts;
using Obderen.Data.DAL;
using Obderen.Data.Transaction;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Obderen.Data
{
    public class DataAccessHelper
    {
        /// <summary>
        /// One shared static logger, used for the SQL failures below.
        /// </summary>
        private static ILog log = new Logger("DataAccessHelper", null, null, true); 

        /// <summary>
        /// Treats both null and DBNull.Value as missing and returns ifNull instead. For example,
        /// ToString(DBNull.Value, "-") gives "-".
        /// </summary>
        public static string ToString(object o, string ifNull = "")
        {
            if (o == null || o == DBNull.Value)
            {
                return ifNull;
            }
            return o.ToString();
        }

        public static DataTable ExecuteDataTable(string sql)
        {
            try
            {
                DataTable det = null;

                using (var man = TransactionManager.GetManager("DataAccessHelper.ExecuteDataTable"))
                {
                    using (var cm = man.GetConnection().CreateCommand())
                    {
                        cm.CommandText = sql;
                        det = new DataTable();
                        using (var sr = cm.ExecuteReader())
                        {
                            // DataTable.Load reads the whole result set into memory before the
                            // reader is closed.
                            det.Load(sr);
                            sr.Close();
                        }
                    }
                }
                // The table is returned after the scope is disposed; its rows are already loaded,
                // so it no longer needs the connection.
                return det;
            }
            catch(Exception e)
            {
                // throw; rethrows the exception with its original stack trace after it is logged.
                log.Error("ExecuteDataTable:" + sql, e);
                throw;
            }
        }

        public static object ExecuteScalar(string sql)
        {
            try
            {
                using (var man = TransactionManager.GetManager("DataAccessHelper.ExecuteScalar"))
                {
                    using (var cm = man.GetConnection().CreateCommand())
                    {
                        cm.CommandText = sql;
                        // Returns the first column of the first row. The result is null when there
                        // are no rows and DBNull.Value when that value is a SQL null.
                        return cm.ExecuteScalar();
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("ExecuteScalar:" + sql, e);
                throw;
            }
        }

        public static int ExecuteNonQuery(string sql)
        {
            try
            {
                using (var man = TransactionManager.GetManager("DataAccessHelper.ExecuteScalar"))
                {
                    using (var cm = man.GetConnection().CreateCommand())
                    {
                        cm.CommandText = sql;
                        // Returns the number of affected rows. Commit is reached only if the
                        // statement succeeds, so an exception skips it.
                        var ret = cm.ExecuteNonQuery();
                        man.Commit();
                        return ret;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("ExecuteNonQuery:" + sql, e);
                throw;
            }
        }
        public static string GetCommandLog(SqlCommand comm)
        {
            if (comm == null)
            {
                return "";
            }
            var ret = "";
            if (comm.Parameters != null)
            {
                foreach (SqlParameter p in comm.Parameters)
                {
                    ret += p.ParameterName + ":" + p.Value + "; ";
                }
            }

            return ret + comm.CommandText;
        }

        public static string GetCommandLog(IDbCommand comm)
        {
            if (comm == null)
            {
                return "";
            }
            var ret = "";
            if (comm.Parameters != null)
            {
                foreach (IDataParameter p in comm.Parameters)
                {
                    ret += p.ParameterName + ":" + p.Value + "; ";
                }
            }

            return ret + comm.CommandText;
        }

        /// <summary>
        /// Brackets the LIKE wildcards and doubles single quotes, so that user text matches
        /// literally. For example, "50%" becomes "50[%]" and "a_b" becomes "a[_]b".
        /// </summary>
        public static string EscapeLikeValue(string value)
        {
            // A null value throws at value.Length, while an empty string returns an empty string.
            // ']' and '*' are bracketed as well, so "a]b" becomes "a[]]b".
            StringBuilder sb = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                switch (c)
                {
                    case ']':
                    case '[':
                    case '%':
                    case '_':
                    case '*':
                        sb.Append("[").Append(c).Append("]");
                        break;
                    case '\'':
                        sb.Append("''");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
