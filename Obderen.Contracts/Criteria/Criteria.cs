/*
 * Holds the filter sets for the supplier, planned meal, menu and event log list queries. Each
 * class is a plain property bag that the data access list methods read.
 */
using System;
using System.Collections.Generic;

namespace Obderen.Contracts.Criteria
{
    /// <summary>
    /// Filters of the DAL list methods; a member left null adds no condition.
    /// </summary>
    public class CustomerCriteria
    {
        public int? Id { get; set; }
        public string SearchTxt { get; set; }
        public int? Top { get; set; }
        public bool? OrderById { get; set; }
    }

    public class MealCriteria
    {
        /// <summary>
        /// Calculation fills this with the start of the first day and DateTo with the last tick of
        /// the last day.
        /// </summary>
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
    }

    public class MenuCriteria
    {
        public int? CategoryId { get; set; }
        public string SearchTxt { get; set; }
        public List<int> ExcludeAlergenIds { get; set; }
        public bool? HasLocalProduction { get; set; }
        public bool? HasOrganicProduction { get; set; }
    }

    public class EventLogCriteria
    {
        public int? EmployeeId { get; set; }
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public List<int> TypeList { get; set; }
    }
}
