/*
 * Maps a menu and its ingredient lines for NPoco. NPoco ignores Menu.MenuItems, so the items are
 * loaded and saved as separate MenuItem rows linked by MenuId. MenuItem's result columns copy
 * ingredient columns and are filled only by queries that join them; NPoco never writes them.
 */
using System;
using System.Collections.Generic;
using NPoco;

namespace Obderen.Contracts.NPoco
{
    /// <summary>
    /// A dish cooked for Persons people from its MenuItems.
    /// </summary>
    [PrimaryKey("Id")]
    public class Menu : NPocoBaseType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int CategoryId { get; set; }
        public decimal Persons { get; set; }
        public string Description { get; set; }
        public DateTime? Created { get; set; }
        public DateTime? Modified { get; set; }

        [ResultColumn]
        public string CategoryName { get; set; }

        [Ignore]
        public List<MenuItem> MenuItems { get; set; }
    }

    /// <summary>
    /// The quantity of one ingredient in a menu; the ingredient's columns come from the list query.
    /// </summary>
    [PrimaryKey("Id")]
    public class MenuItem : NPocoBaseType
    {
        public int Id { get; set; }
        public int MenuId { get; set; }
        public int IngredientId { get; set; }
        /// <summary>
        /// This amount is for the menu's Persons. Calculation multiplies it by PlanItem.Persons and
        /// divides by PlanItem.MenuPersons.
        /// </summary>
        public decimal Quantity { get; set; }
        public string Description { get; set; }
        public DateTime? Created { get; set; }
        public DateTime? Modified { get; set; }

        [ResultColumn]
        public string IngredientName { get; set; }

        [ResultColumn]
        public string IngredientEMName { get; set; }

        [ResultColumn]
        public bool? LocalProduction { get; set; }

        [ResultColumn]
        public bool? OrganicProduction { get; set; }

        [ResultColumn]
        public int? AllergenId { get; set; }

        [ResultColumn]
        public int? AllergenId2 { get; set; }

        [ResultColumn]
        public int? AllergenId3 { get; set; }
    }
}
