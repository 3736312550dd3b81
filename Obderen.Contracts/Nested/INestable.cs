/*
 * Disposable nesting contract that exposes a reference count and one of three scope options.
 */
using System;

namespace Obderen.Contracts.Nested
{
    public enum NestableScopeOptions
    {
        Default,
        New,
        Sovereign
    }
    public interface INestable : IDisposable
    {
        int RefCount { get; }
        NestableScopeOptions ScopeOption { get; }
    }
}
