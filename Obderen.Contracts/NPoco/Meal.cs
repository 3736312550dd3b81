using System;
using System.Collections.Generic;
using NPoco;

namespace Obderen.Contracts.NPoco
{
    [PrimaryKey("Id")]
    public class Meal : NPocoBaseType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int? Hour { get; set; }
        public int? Minutes { get; set; }
    }

    /// <summary>
    /// A meal served at a time; its MealItems are the plan items.
    /// </summary>
    [PrimaryKey("Id")]
    public class PlannedMeal : NPocoBaseType
    {
        public int Id { get; set; }
        public int MealId { get; set; }
        public DateTime? Time { get; set; }
        public decimal Quantity { get; set; }
        public string Description { get; set; }
        public DateTime? Created { get; set; }
        public DateTime? Modified { get; set; }

        [ResultColumn]
        public string MealName { get; set; }

        [Ignore]
        public List<PlanItem> MealItems { get; set; }
    }

    /// <summary>
    /// A menu planned for a number of persons; the menu's own persons come from the list query.
    /// </summary>
    [PrimaryKey("Id")]
    public class PlanItem : NPocoBaseType
    {
        public int Id { get; set; }
        public int PlanId { get; set; }
        public int MenuId { get; set; }
        public decimal Persons { get; set; }
        public string Description { get; set; }

        [ResultColumn]
        public string MenuName { get; set; }

        [ResultColumn]
        public decimal MenuPersons { get; set; }

        [ResultColumn]
        public string CategoryName { get; set; }
    }
}
