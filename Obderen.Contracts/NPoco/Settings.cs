/*
 * Maps four small tables for NPoco: key/value settings, applied database upgrade packages, named
 * sequence counters and event log entries.
 */
using System;
using NPoco;

namespace Obderen.Contracts.NPoco
{
    /// <summary>
    /// AutoIncrement is off because the caller chooses the string Key, so NPoco inserts it as given
    /// instead of reading back a generated id.
    /// </summary>
    [PrimaryKey("Key", AutoIncrement = false)]
    public class Settings : NPocoBaseType
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// One applied database upgrade package.
    /// </summary>
    [PrimaryKey("Id")]
    public class DBVersion : NPocoBaseType
    {
        public int Id { get; set; }
        public string Ver { get; set; }
        public DateTime? Applied { get; set; }
        public string Source { get; set; }
        public int? ShowMsg { get; set; }
    }

    [PrimaryKey("Id")]
    public class Sequence : NPocoBaseType
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public int Seq { get; set; }
        public DateTime? Changed { get; set; }
    }

    [PrimaryKey("Id")]
    public class EventLog : NPocoBaseType
    {
        public int Id { get; set; }
        public string TypeName { get; set; }
        public int TypeId { get; set; }
        public string DocumentId { get; set; }
        public DateTime? Created { get; set; }
        public int EmployeeId { get; set; }

        /// <summary>
        /// Filled by queries that join the employee; NPoco never writes it.
        /// </summary>
        [ResultColumn]
        public string EmployeeName { get; set; }
    }
}
