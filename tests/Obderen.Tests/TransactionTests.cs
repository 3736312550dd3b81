/*
 * Checks TransactionManager's scopes against a new database, which the constructor creates for
 * each test because xUnit builds a fresh instance per test. GetManager joins the scope already
 * open on the current thread or opens a new one, and only the outermost scope's Commit keeps the
 * work; GetNewManager opens a separate scope. Actions registered with BeforeCommit and AfterCommit
 * wait for the outermost commit and are dropped on rollback. Meals are counted through
 * GeneralDal<Meal> to see what was kept.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Obderen.Base.Manager;
using Obderen.Contracts.NPoco;
using Obderen.Data.DAL;
using Obderen.Data.Transaction;
using Xunit;

namespace Obderen.Tests
{
    public class TransactionTests
    {
        private readonly GeneralDal<Meal> meals = new GeneralDal<Meal>();

        public TransactionTests()
        {
            TestDatabase.Start();
        }

        [Fact]
        public void OnlyTheOutermostScopesCommitKeepsTheWork()
        {
            using (TransactionManager.GetManager("outer"))
            {
                // Save's work joins the uncommitted outer scope: it is visible inside that scope
                // and is rolled back when the scope is disposed without Commit.
                meals.Save(new Meal { Name = "inner commit" });
                Assert.Single(meals.GetList());
            }
            Assert.Empty(meals.GetList());

            using (var outer = TransactionManager.GetManager("outer"))
            {
                meals.Save(new Meal { Name = "outer commit" });
                outer.Commit();
            }
            Assert.Equal("outer commit", Assert.Single(meals.GetList()).Name);

            // Work done through GetDatabase without a Commit is discarded as well, leaving only
            // the one committed meal.
            using (var tm = TransactionManager.GetManager("alone"))
            using (var db = tm.GetDatabase())
            {
                db.Insert(new Meal { Name = "no commit" });
            }
            Assert.Single(meals.GetList());
        }

        [Fact]
        public void AScopeOfItsOwnLeavesTheOpenScopeInPlay()
        {
            using (var outer = TransactionManager.GetManager("outer"))
            {
                // A scope from GetNewManager does not replace the thread's open scope, so after it
                // is disposed GetManager still joins outer.
                using (var own = TransactionManager.GetNewManager("own"))
                    Assert.NotSame(outer, own);
                using (var inner = TransactionManager.GetManager("inner"))
                    Assert.Same(outer, inner);
            }
        }

        [Fact]
        public void EachThreadHasItsOwnScopes()
        {
            using (var outer = TransactionManager.GetManager("outer"))
            {
                TransactionManager other = null;
                // A scope opened on another thread does not join the scope open on this thread.
                var thread = new Thread(() =>
                {
                    using (var manager = TransactionManager.GetManager("other thread"))
                        other = manager;
                });
                thread.Start();
                thread.Join();
                Assert.NotNull(other);
                Assert.NotSame(outer, other);
            }
        }

        [Fact]
        public void CommitActionsRunAroundTheOutermostCommitOnly()
        {
            var order = new List<string>();
            TransactionManager removed;
            using (var outer = TransactionManager.GetManager("outer"))
            {
                removed = outer;
                using (var inner = TransactionManager.GetManager("inner"))
                {
                    inner.BeforeCommit(() => order.Add("before"));
                    inner.AfterCommit(() => order.Add("after"));
                    // The inner Commit runs no actions, and the actions it registered wait for the
                    // outermost Commit.
                    inner.Commit();
                }
                Assert.Empty(order);
                outer.BeforeCommit(() => order.Add("before outer"));
                outer.Commit();
            }
            // Before-actions run in registration order across the nested scopes, and after-actions
            // run only once all of them have finished.
            Assert.Equal(new[] { "before", "before outer", "after" }, order);
            // Once disposed, a manager refuses new actions with an InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => removed.BeforeCommit(() => { }));

            order.Clear();
            // Disposing a scope without Commit runs neither kind of action.
            using (var tm = TransactionManager.GetManager("rolled back"))
            {
                tm.BeforeCommit(() => order.Add("before"));
                tm.AfterCommit(() => order.Add("after"));
            }
            Assert.Empty(order);

            using (var tm = TransactionManager.GetManager("failing"))
            {
                tm.GetDatabase().Insert(new Meal { Name = "failed" });
                tm.BeforeCommit(() => throw new InvalidOperationException("stop"));
                tm.AfterCommit(() => order.Add("after"));
                // Commit does not throw here; the failing before-action surfaces when the scope is
                // disposed, the after-action is skipped and the insert is discarded. The using
                // block's own Dispose then runs without a further exception.
                tm.Commit();
                Assert.Throws<InvalidOperationException>(() => tm.Dispose());
            }
            Assert.Empty(order);
            Assert.Empty(meals.GetList());
        }
    }
}
