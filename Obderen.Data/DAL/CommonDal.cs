/*
 * Declares an empty public class in the data-access namespace, with no members or behaviour.
 */
namespace Obderen.Data.DAL
{
	public class CommonDal
	{
	}
}
