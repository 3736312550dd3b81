/*
 * Maps one employee row for NPoco, keyed by the generated Id. Active and Hide are nullable
 * numbers, not booleans.
 */
using NPoco;

namespace Obderen.Contracts.NPoco
{
    [PrimaryKey("Id")]
    public class Employee : NPocoBaseType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Password { get; set; }
        public string Address { get; set; }
        public int? EmployeeGroupId { get; set; }
        public int? Active { get; set; }
        public string Email { get; set; }
        public int? Sort { get; set; }
        public int? Hide { get; set; }
    }
}
