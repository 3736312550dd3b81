/*
 * Contract for looking up a localized string by key.
 */
namespace Obderen.Contracts.Base
{
    public interface IResourceProvider
    {
        string GetLocalizedString(string key);
    }
}
