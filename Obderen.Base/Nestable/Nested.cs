/*
 * Base class for nested scopes. Its public Dispose passes disposal up to the parent nestable
 * instead of tearing itself down. Only the explicit Dispose(true) path clears the parent link and
 * runs OnDisposed.
 */
using Obderen.Contracts.Nested;

namespace Obderen.Base.Nestable
{
    public abstract class Nested : INested, System.IDisposable
    {
        protected Nested(INestedInfo info)
        {
            Info = info;
        }

        public INestedInfo Info { get; protected set; }

        /// <summary>
        /// Implemented explicitly, so only code that casts to INested can read or replace the
        /// parent link.
        /// </summary>
        INestable INested.Parent { get; set; }

        void INested.Dispose(bool disposing)
        {
            if (disposing)
            {
                ((INested) this).Parent = null;
                OnDisposed();
                return;
            }
            var parent = ((INested) this).Parent;
            parent?.Dispose();
        }

        public abstract void InnerOpen();

        public abstract void InnerClose();

        public abstract void OuterOpen();

        public abstract void OuterClose();

        /// <summary>
        /// Parent must already be set. This is true only when the parent's reference count is
        /// exactly 1.
        /// </summary>
        public bool IsOuter => ((INested) this).Parent.RefCount == 1;

        public abstract void OnRemoved(INestedInfo info);

        public abstract void OnCreated(INestedInfo info);

        public abstract void OnRetrieved(INestedInfo info);

        public abstract void OnDisposed();

        public void Dispose() => ((INested) this).Dispose(false);
    }
}
