/*
 * Maps one ingredient row for NPoco, with up to three linked allergen ids. Its two result columns
 * are filled only by queries that join tag and allergen names, and they are never written back.
 */
using NPoco;

namespace Obderen.Contracts.NPoco
{
    [PrimaryKey("Id")]
    public class Ingredient : NPocoBaseType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int EmTagId { get; set; }
        public int? AllergenId { get; set; }
        public int? AllergenId2 { get; set; }
        public int? AllergenId3 { get; set; }
        public bool? LocalProduction { get; set; }
        public bool? OrganicProduction { get; set; }

        [ResultColumn]
        public string EmTagName { get; set; }

        [ResultColumn]
        public string AllergenName { get; set; }
    }
}
