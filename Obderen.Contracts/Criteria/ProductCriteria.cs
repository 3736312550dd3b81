/*
 * Holds product filter values as plain settable properties, with no logic of its own. Every
 * property is either nullable or a reference type, so a new instance starts with all of them null.
 */
using System;
using System.Collections.Generic;

namespace Obderen.Contracts.Criteria
{
    public class ProductCriteria
    {
        public bool? Active { get; set; }
        public bool? Selling { get; set; }
        public bool? Buying { get; set; }
        public bool? SellingIsNull { get; set; }
        public bool? BuyingIsNull { get; set; }
        public int? ProductCategoryId { get; set; }
        public string TxtSearchFull { get; set; }
        public string TxtSearch { get; set; }
        public string BarCode { get; set; }
        public string Name { get; set; }
        public bool? IsPacket { get; set; }
        public DateTime? ChangedAfter { get; set; }
        public bool? OrderById { get; set; }
        /// <summary>
        /// A single BaseType and a BaseTypeList are both present as separate properties.
        /// </summary>
        public int? BaseType { get; set; }
        public List<int> BaseTypeList { get; set; }
        /// <summary>
        /// These initializers set the same null that the type would have by default.
        /// </summary>
        public int? Top { get; set; } = null;
        public bool? LowStock { get; set; } = null;
    }
}
