/*
 * Contract for a nestable scope with inner and outer open and close steps, INestedInfo lifecycle
 * callbacks, and a parent.
 */
namespace Obderen.Contracts.Nested
{
    public interface INested
    {
        void InnerOpen();
        void OuterOpen();
        void InnerClose();
        void OuterClose();
        void OnRemoved(INestedInfo info);
        void OnCreated(INestedInfo info);
        void OnRetrieved(INestedInfo info);
        INestable Parent { get; set; }
        INestedInfo Info { get; }
        void Dispose(bool disposing);
    }
}
