/*
 * Contract for looking up a connection string by name.
 */
namespace Obderen.Contracts.Base
{
    public interface IExternalConnectionStringProvider
    {
        string GetConnectionString(string name);
    }
}
