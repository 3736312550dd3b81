/*
 * Lists ingredients with their EM tag short description and allergen name, filtered by an optional
 * tag id and optional name text.
 */
using Obderen.Base.Manager;
using Obderen.Contracts.NPoco;
using Obderen.Data.Transaction;
using System.Collections.Generic;
using NPoco;

namespace Obderen.Data.DAL
{
    public class IngredientDal
    {
		public List<Ingredient> GetList(string txt, int? emTagId)
		{
			using (var man = TransactionManager.GetManager("IngredientDal.GetList"))
			{
				using (var db = man.GetDatabase())
				{
					var sql = new SqlBuilder();
					// The inner join on EMTag leaves out ingredients with no matching tag. The
					// left join keeps ingredients without an allergen, and their AllergenName is
					// null.
					var template = sql.AddTemplate($@"
                    select i.*, e.ShortDesc as EmTagName , a.Name as AllergenName
                    from Ingredient i
                    inner
                    join EMTag e on e.Id = i.EmTagId
                    left join Allergen a on a.Id = i.AllergenId where /**where**/ order by i.Name");
					if (emTagId != null)
					{
						sql.Where("i.EmTagId = @0", emTagId.Value);
					}
					if (!string.IsNullOrWhiteSpace(txt))
					{
						// Matches txt anywhere in the name. When both filters are given, they are
						// combined with AND.
						sql.Where("i.Name like @0", "%" + txt + "%");
					}
					return db.Fetch<Ingredient>(template);
				}
			}
		}
    }
}
