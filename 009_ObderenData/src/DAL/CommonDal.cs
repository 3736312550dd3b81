using Obderen.Base.Manager;
using Obderen.Contracts.NPoco;
using Obderen.Data.Transaction;
using NPoco;

namespace Obderen.Data.DAL
{
	/// <summary>
	/// Holds no members; the using directives are present but nothing uses them.
	/// </summary>
	public class CommonDal
	{
	}
}
