/*
 * Wraps an injected INested object in a reference-counted scope and shares scopes per thread
 * through ApplicationContext.LocalContext, keyed by the info's context name. CreateNestable either
 * builds a new object or reuses the innermost one, takes a reference, then calls OnCreated or
 * OnRetrieved. Each Dispose releases one reference; the last one closes, disposes and unregisters
 * the object.
 */
using System;
using System.Collections.Generic;

using Ninject;

using Obderen.Contracts.Nested;

namespace Obderen.Base.Nestable
{
	public class Nestable<T> : INestable, IDisposable where T : class, INested
	{
		public T Nested { get; private set; }

		public NestableScopeOptions ScopeOption { get; private set; }

		protected Nestable(T nested, NestableScopeOptions option)
		{
			Nested = nested;
			// Parent lets the explicit conversion below get back from the nested object to this
			// wrapper.
			Nested.Parent = this;
			ScopeOption = option;
		}

		public static T CreateSovereignNestable(INestedInfo info)
		{
			return CreateNestable(info, NestableScopeOptions.Sovereign);
		}

		public static T CreateNewNestable(INestedInfo info)
		{
			return CreateNestable(info, NestableScopeOptions.New);
		}

		public static T CreateNestable(INestedInfo info)
		{
			return CreateNestable(info, NestableScopeOptions.Default);
		}

		public static T CreateNestable(INestedInfo info, NestableScopeOptions option)
		{
			Nestable<T> nestable = null;

			string contextName = info.GetContextName();

			bool isCreated = false;
			// Sovereign and New always get a fresh object; Default builds one only when no stack
			// exists yet for this context.
			if (option != NestableScopeOptions.Default)
			{
				nestable = new Nestable<T>(NinjectKernel.Instance.Get<T>(new Ninject.Parameters.ConstructorArgument("info", info)), option);
				isCreated = true;
			}

			if (ApplicationContext.LocalContext.Contains(contextName))
			{
				var nestables = (Stack<Nestable<T>>)ApplicationContext.LocalContext[contextName];
				switch (option)
				{
					// A sovereign scope is never pushed on the stack, so later Default calls do
					// not find it.
					case NestableScopeOptions.Sovereign:
						//Set aside everything in play
						break;
					case NestableScopeOptions.Default:
						// Reuse inner most transaction
						nestable = nestables.Peek();
						break;
					case NestableScopeOptions.New:
						// Stack up a new connection on the top of the current inner most
						nestables.Push(nestable);
						break;
					default:
						throw new ArgumentOutOfRangeException("option");
				}
			}
			else
			{
				switch (option)
				{
					case NestableScopeOptions.Default:
						nestable = new Nestable<T>(NinjectKernel.Instance.Get<T>(new Ninject.Parameters.ConstructorArgument("info", info)), option);
						isCreated = true;
						var nestablesDefault = new Stack<Nestable<T>>();
						nestablesDefault.Push(nestable);
						ApplicationContext.LocalContext[contextName] = nestablesDefault;
						break;
					case NestableScopeOptions.New:
						var nestableNew = new Stack<Nestable<T>>();
						nestableNew.Push(nestable);
						ApplicationContext.LocalContext[contextName] = nestableNew;
						break;
					case NestableScopeOptions.Sovereign:
						break;
					default:
						throw new ArgumentOutOfRangeException("option");
				}
			}

			PushNestable(nestable);

			try
			{
				if (isCreated)
					nestable.Nested.OnCreated(info);
				else
					nestable.Nested.OnRetrieved(info);
			}
			catch
			{
				if (nestable != null)
					nestable.Dispose();
				throw;
			}

			// Returned through the implicit conversion, so callers receive the nested object, not
			// the wrapper.
			return nestable;
		}

		private static void PushNestable(Nestable<T> nestable)
		{
			nestable.AddRef();
		}

		private static void PopNestable(Nestable<T> nestable)
		{
			nestable.DeRef();
		}

		public int RefCount { get; private set; }

		private void AddRef()
		{
			RefCount += 1;
			try
			{
				// The first reference opens the outer scope; each later one opens an inner scope,
				// e.g. a Default scope retrieved twice gets OuterOpen once and InnerOpen once.
				if (RefCount > 1)
				{
					Nested.InnerOpen();
					return;
				}
				Nested.OuterOpen();
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		private void DeRef()
		{
			// Only releasing the last reference closes the outer scope; the finally block still
			// cleans up if OuterClose throws.
			if (RefCount == 1)
			{
				try
				{
					Nested.OuterClose();
				}
				finally
				{
					RefCount -= 1;
					Nested.Dispose(true);
					string contextName = Nested.Info.GetContextName();
					// Sovereign scopes were never put on the stack, so there is nothing to pop.
					if (ScopeOption != NestableScopeOptions.Sovereign)
						if (ApplicationContext.LocalContext.Contains(contextName))
						{
							// Only this scope leaves the context's stack; an outer one stays in play.
							var nestables = (Stack<Nestable<T>>)ApplicationContext.LocalContext[contextName];
							nestables.Pop();
							if (nestables.Count == 0)
								ApplicationContext.LocalContext.Remove(Nested.Info.GetContextName());
						}
					Nested.OnRemoved(Nested.Info);
				}
				return;
			}
			try
			{
				Nested.InnerClose();
			}
			finally
			{
				RefCount -= 1;
			}
		}

		public void Dispose()
		{
			PopNestable(this);
		}

		public static implicit operator T(Nestable<T> value)
		{
			return value.Nested;
		}

		/// <summary>
		/// Recovers the wrapper from Parent; yields null if Parent is not a Nestable&lt;T&gt;.
		/// </summary>
		public static explicit operator Nestable<T>(T value)
		{
			return value.Parent as Nestable<T>;
		}
	}
}
