using System;
using NPoco;

namespace Obderen.Contracts.NPoco
{
    /// <summary>
    /// A supplier. VersionInt is NPoco's version column, so an update of a stale row throws
    /// DBConcurrencyException.
    /// </summary>
    [PrimaryKey("Id")]
    public class Customer : NPocoBaseType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Street { get; set; }
        public string PostNumber { get; set; }
        public string City { get; set; }
        public DateTime? Entered { get; set; }
        public string Email { get; set; }
        public string Telephone { get; set; }
        public string Fax { get; set; }
        public string TaxNumber { get; set; }
        public int? TaxPayer { get; set; }
        public bool? Public { get; set; }
        public bool? Local { get; set; }
        public string GSM { get; set; }
        public string URL { get; set; }
        public string Country { get; set; }
        public string Note { get; set; }

        [VersionColumn("VersionInt", VersionColumnType.Number)]
        public long VersionInt { get; set; }
    }

    /// <summary>
    /// An ingredient a supplier delivers; IngredientName and Selected come from the list query.
    /// </summary>
    [PrimaryKey("Id")]
    public class CustomerIngredient : NPocoBaseType
    {
        public int Id { get; set; }
        public int CustomerId { get; set; }
        public int IngredientId { get; set; }
        public DateTime? Created { get; set; }
        public DateTime? Modified { get; set; }

        [ResultColumn]
        public string IngredientName { get; set; }

        [ResultColumn]
        public bool Selected { get; set; }
    }
}
