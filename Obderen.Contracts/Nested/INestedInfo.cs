/*
 * Supplies a context name; ITransactionInfo extends this interface.
 */
namespace Obderen.Contracts.Nested
{
    public interface INestedInfo
    {
        string GetContextName();
    }
}
