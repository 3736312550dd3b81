using System;
using System.Collections.Generic;
using System.Linq;
using Ninject;
using Obderen.Base.Data;
using Obderen.Base.Nestable;
using Obderen.Contracts;
using Obderen.Contracts.Nested;

namespace Obderen.Base.Manager
{
    /// <summary>
    /// Base for nestable transaction scopes; callers get instances only through the static
    /// GetManager, GetSovereignManager and GetNewManager factories, which route through Nestable
    /// with a scope option.
    /// </summary>
    public abstract class TransactionManager : Nested
    {
        /// <summary>
        /// Set only by Commit on the outer scope, so a Commit on an inner scope never marks the
        /// work for committing.
        /// </summary>
        protected bool DoCommit = false;
        /// <summary>
        /// Set once OnRemoved has run; after that BeforeCommit refuses new actions because the
        /// commit step they would join has already happened.
        /// </summary>
        protected bool RemoveCalled = false;
        const string DefaultName = "Main";

        /// <summary>
        /// Created lazily on the first AfterCommit call, so it stays null when no action was ever
        /// registered.
        /// </summary>
        private ICollection<Action> AfterCommitActions = null;

        private ICollection<Action> BeforeCommitActions = null;

        /// <summary>
        /// Hides the base Info with a typed view; returns null if the base info is not a
        /// TransactionInfo.
        /// </summary>
        new public TransactionInfo Info {
            get => base.Info as TransactionInfo;
            protected set => base.Info = value;
        }

        #region sovereign manager
        /// <summary>
        /// Retrieves a sovereign manager.
        /// </summary>
        /// <param name="user">The user name.</param>
        /// <returns>The retrieved sovereign manager.</returns>
        public static TransactionManager GetSovereignManager(string user)
        {
            // Defaults connection-state logging to true.
            return GetSovereignManager(user, true);
        }

        /// <summary>
        /// Retrieves a sovereign manager.
        /// </summary>
        /// <param name="user">The user name.</param>
        /// <param name="logConnectionState">A value indicating if the state of the connection should be logged.</param>
        /// <returns>The retrieved sovereign manager.</returns>
        public static TransactionManager GetSovereignManager(string user, bool logConnectionState)
        {
            return GetSovereignManager(user, null, logConnectionState);
        }

        /// <summary>
        /// Retrieves a sovereign manager.
        /// </summary>
        /// <param name="user">The user name.</param>
        /// <param name="connectionId">The id of the connection.</param>
        /// <returns>The retrieved sovereign manager.</returns>
        public static TransactionManager GetSovereignManager(string user, int? connectionId)
        {
            return GetSovereignManager(user, connectionId, true);
        }

        /// <summary>
        /// Retrieves a sovereign manager.
        /// </summary>
        /// <param name="user">The user name.</param>
        /// <param name="connectionId">The id of the connection.</param>
        /// <param name="logConnectionState">A value indicating if the state of the connection should be logged.</param>
        /// <returns>The retrieved sovereign manager.</returns>
        public static TransactionManager GetSovereignManager(string user, int? connectionId, bool logConnectionState)
        {
            // Uses the default transaction name "Main" when no name is given.
            return GetSovereignManager(DefaultName, user, logConnectionState, connectionId);
        }

        /// <summary>
        /// Retrieves a sovereign manager.
        /// </summary>
        /// <param name="name">The name of the transaction.</param>
        /// <param name="user">The user name.</param>
        /// <param name="connectionId">The id of the connection.</param>
        /// <returns>The retrieved sovereign manager.</returns>
        public static TransactionManager GetSovereignManager(string name, string user, int? connectionId = null)
        {
            return GetSovereignManager(name, user, true, connectionId);
        }

        /// <summary>
        /// Retrieves a sovereign manager.
        /// </summary>
        /// <param name="name">The name of the transaction.</param>
        /// <param name="user">The user name.</param>
        /// <param name="logConnectionState">A value indicating if the state of the connection should be logged.</param>
        /// <param name="connectionId">The id of the connection.</param>
        /// <returns>The retrieved sovereign manager.</returns>
        public static TransactionManager GetSovereignManager(string name, string user, bool logConnectionState, int? connectionId = null)
        {
            // The constructor arguments are matched by parameter name, so TransactionInfo's
            // constructor must keep the names name, user, logConnectionState and connectionId.
            return GetSovereignManager(NinjectKernel.Instance.Get<TransactionInfo>(
                new Ninject.Parameters.ConstructorArgument(nameof(name), name),
                new Ninject.Parameters.ConstructorArgument(nameof(user), user),
                new Ninject.Parameters.ConstructorArgument(nameof(logConnectionState), logConnectionState),
                new Ninject.Parameters.ConstructorArgument(nameof(connectionId), connectionId)));
        }

        /// <summary>
        /// Retrieves a sovereign manager by the given manager's info.
        /// </summary>
        /// <param name="info">The info from which the manager will be retrieved.</param>
        /// <returns>The retrieved manager.</returns>
        public static TransactionManager GetSovereignManager(ITransactionInfo info)
        {
            // Sovereign asks Nestable for a scope standing on its own rather than joining an open
            // one.
            return GetManager(info, NestableScopeOptions.Sovereign);
        }
        #endregion sovereign manager

        #region regular manager
        /// <summary>
        /// Retrieves a manager.
        /// </summary>
        /// <param name="user">The user name.</param>
        /// <returns>The retrieved manager.</returns>
        public static TransactionManager GetManager(string user)
        {
            return GetManager(user, null);
        }

        /// <summary>
        /// Retrieves a manager.
        /// </summary>
        /// <param name="user">The user name.</param>
        /// <returns>The retrieved manager.</returns>
        public static TransactionManager GetManager(string user, int? connectionId)
        {
            return GetManager(DefaultName, user, connectionId);
        }

        /// <summary>
        /// Retrieves a manager.
        /// </summary>
        /// <param name="name">The name of the transaction.</param>
        /// <param name="user">The user name.</param>
        /// <param name="connectionId">The id of the connection.</param>
        /// <returns>The retrieved manager.</returns>
        public static TransactionManager GetManager(string name, string user, int? connectionId = null)
        {
            // Same name-matched binding as for the sovereign manager; renaming these parameters
            // breaks the injection.
            return GetManager(NinjectKernel.Instance.Get<TransactionInfo>(
                new Ninject.Parameters.ConstructorArgument(nameof(name), name),
                new Ninject.Parameters.ConstructorArgument(nameof(user), user),
                new Ninject.Parameters.ConstructorArgument(nameof(connectionId), connectionId)));
        }

        /// <summary>
        /// Retrieves a manager.
        /// </summary>
        /// <param name="connection">The connection to add a transaction to.</param>
        /// <returns>The retrieved manager.</returns>
        public static TransactionManager GetManager(IDataConnection connection)
        {
            // Binds only a connection argument, so TransactionInfo needs a constructor taking a
            // parameter named connection.
            return GetManager(NinjectKernel.Instance.Get<TransactionInfo>(
                new Ninject.Parameters.ConstructorArgument(nameof(connection), connection)));
        }

        /// <summary>
        /// Retrieves a manager by the given manager's info.
        /// </summary>
        /// <param name="info">The info from which the manager will be retrieved.</param>
        /// <returns>The retrieved manager.</returns>
        public static TransactionManager GetManager(ITransactionInfo info)
        {
            // Default lets Nestable reuse an open scope for this info or create one if none exists.
            return GetManager(info, NestableScopeOptions.Default);
        }
        #endregion regular manager

        #region new manager
        /// <summary>
        /// Retrieves a new manager.
        /// </summary>
        /// <param name="user">The user name.</param>
        /// <returns>The retrieved manager.</returns>
        public static TransactionManager GetNewManager(string user)
        {
            return GetNewManager(user, true);
        }

        /// <summary>
        /// Retrieves a new manager.
        /// </summary>
        /// <param name="user">The user name.</param>
        /// <param name="logConnectionState">A value indicating if the state of the connection should be logged.</param>
        /// <returns>The retrieved manager.</returns>
        public static TransactionManager GetNewManager(string user, bool logConnectionState)
        {
            return GetNewManager(user, null, logConnectionState);
        }

        /// <summary>
        /// Retrieves a new manager.
        /// </summary>
        /// <param name="user">The user name.</param>
        /// <param name="connectionId">The id of the connection.</param>
        /// <returns>The retrieved manager.</returns>
        public static TransactionManager GetNewManager(string user, int? connectionId)
        {
            return GetNewManager(user, connectionId, true);
        }

        /// <summary>
        /// Retrieves a new manager.
        /// </summary>
        /// <param name="user">The user name.</param>
        /// <param name="logConnectionState">A value indicating if the state of the connection should be logged.</param>
        /// <param name="connectionId">The id of the connection.</param>
        /// <returns>The retrieved manager.</returns>
        public static TransactionManager GetNewManager(string user, int? connectionId, bool logConnectionState)
        {
            return GetNewManager(DefaultName, user, logConnectionState, connectionId);
        }

        /// <summary>
        /// Retrieves a new manager.
        /// </summary>
        /// <param name="name">The name of the transaction.</param>
        /// <param name="user">The user name.</param>
        /// <param name="connectionId">The id of the connection.</param>
        /// <returns>The retrieved manager.</returns>
        public static TransactionManager GetNewManager(string name, string user, int? connectionId = null)
        {
            return GetNewManager(name, user, true, connectionId);
        }

        /// <summary>
        /// Retrieves a new manager.
        /// </summary>
        /// <param name="name">The name of the transaction.</param>
        /// <param name="user">The user name.</param>
        /// <param name="logConnectionState">A value indicating if the state of the connection should be logged.</param>
        /// <param name="connectionId">The id of the connection.</param>
        /// <returns>The retrieved manager.</returns>
        public static TransactionManager GetNewManager(string name, string user, bool logConnectionState, int? connectionId = null)
        {
            // Arguments are matched by parameter name, as in the other factories.
            return GetNewManager(NinjectKernel.Instance.Get<TransactionInfo>(
                new Ninject.Parameters.ConstructorArgument(nameof(name), name),
                new Ninject.Parameters.ConstructorArgument(nameof(user), user),
                new Ninject.Parameters.ConstructorArgument(nameof(logConnectionState), logConnectionState),
                new Ninject.Parameters.ConstructorArgument(nameof(connectionId), connectionId)));
        }

        /// <summary>
        /// Retrieves a manager by the given manager's info.
        /// </summary>
        /// <param name="info">The info from which the manager will be retrieved.</param>
        /// <returns>The retrieved manager.</returns>
        public static TransactionManager GetNewManager(ITransactionInfo info)
        {
            // New always opens a fresh scope, even when a matching one is already open.
            return GetManager(info, NestableScopeOptions.New);
        }
        #endregion new manager

        /// <summary>
        /// Retrieves a manager by the given manager's info.
        /// </summary>
        /// <param name="info">The info from which the manager will be retrieved.</param>
        /// <returns>The retrieved manager.</returns>
        public static TransactionManager GetManager(ITransactionInfo info, NestableScopeOptions option)
        {
            // Every factory overload ends here; the scope option decides whether an open scope is
            // reused or a new one is made.
            return Nestable<TransactionManager>.CreateNestable(info, option);
        }

        protected TransactionManager(ITransactionInfo info) : base(info)
        {
        }

        /// <summary>
        /// Commits the transaction.
        /// </summary>
        public void Commit()
        {
            // Only the outermost scope records the request, so work commits once at the outermost
            // level.
            if (IsOuter)
                DoCommit = true;
        }

        protected virtual void AppendInfo(TransactionInfo info)
        {
            // Merges the incoming info into this manager's info whenever the scope is created or
            // retrieved.
            Info.AppendInfo(info);
        }

        protected virtual void RemoveInfo()
        {
            Info.RemoveInfo();
        }

        public override void OnCreated(INestedInfo info)
        {
            // A non-TransactionInfo argument arrives here as null through the as cast.
            AppendInfo(info as TransactionInfo);
        }

        public override void OnRetrieved(INestedInfo info)
        {
            // Retrieval appends info just like creation, so each reuse adds to the info that
            // InnerClose later removes.
            AppendInfo(info as TransactionInfo);
        }

        public override void InnerOpen()
        {
        }

        public override void InnerClose()
        {
            // Undoes the AppendInfo made when this inner level was retrieved.
            RemoveInfo();
        }

        public override void OuterOpen()
        {
        }

        public override void OnRemoved(INestedInfo info)
        {
            // Only flags removal; later BeforeCommit calls throw because of this flag.
            RemoveCalled = true;
        }

        public override void OuterClose()
        {
            RemoveInfo();
        }

        protected static string GetContextNameConnectionId() => "__connectionId";

        public void BeforeCommit(Action beforeCommitAction)
        {
            // Before-commit actions registered after removal would never run, so they are rejected
            // here.
            if (RemoveCalled)
                throw new InvalidOperationException("Cannot add before commit action after commit is executed");

            if (BeforeCommitActions == null)
                BeforeCommitActions = new List<Action>();
            BeforeCommitActions.Add(beforeCommitAction);
        }

        /// <summary>
        /// Unlike BeforeCommit this has no removal check, so actions can still be added after the
        /// commit.
        /// </summary>
        public void AfterCommit(Action afterCommitAction)
        {
            if (AfterCommitActions == null)
                AfterCommitActions = new List<Action>();
            AfterCommitActions.Add(afterCommitAction);
        }

        protected void ExecuteAfterCommitActions()
        {
            if (AfterCommitActions != null)
            {
                // Loops until the list is empty, so actions added by a running action are also
                // run, in later passes.
                while (AfterCommitActions.Any())
                {
                    // Runs over a snapshot and clears first, so actions may add to the list
                    // without changing it mid-enumeration; if an action throws, the rest of that
                    // snapshot is lost.
                    var actions = AfterCommitActions.ToList();
                    AfterCommitActions.Clear();
                    foreach (var action in actions)
                    {
                        action();
                    }
                }
            }
        }

        protected void ExecuteBeforeCommitActions()
        {
            if (BeforeCommitActions != null)
            {
                // Same drain pattern as the after-commit actions: repeat passes until no action
                // adds more.
                while (BeforeCommitActions.Any())
                {
                    var actions = BeforeCommitActions.ToList();
                    BeforeCommitActions.Clear();
                    foreach (var action in actions)
                    {
                        action();
                    }
                }
            }
        }
    }
}
