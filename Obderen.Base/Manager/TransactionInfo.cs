/*
 * Describes a named database context and its user, and keeps a stack of nested infos that callers
 * append and remove. GetContextName supplies the key under which Nestable keeps its per-thread
 * stack of scopes.
 */
using System.Collections.Generic;

using Obderen.Contracts;
using Obderen.Contracts.Nested;

namespace Obderen.Base.Manager
{
	public class TransactionInfo : IDbTransactionInfoImplementation, INestedInfo, ITransactionInfo
	{
		public string Name { get; set; }

		public Stack<ITransactionInfo> TransactionInfoTrail { get; set; }

		public string User { get; set; }

		public int? ConnectionId { get; set; }

		protected TransactionInfo()
		{
			TransactionInfoTrail = new Stack<ITransactionInfo>();
		}

		public TransactionInfo(string name, string user, int? connectionId = null)
			: this()
		{
			Name = name;
			User = user;
			ConnectionId = connectionId;
		}

		public virtual string GetContextName()
		{
			return $"__dbName:{Name}";
		}

		public virtual string GetUser()
		{
			// With two or more entries, this user is joined to the most recently appended one as
			// "A/B"; with one or none, only User is returned.
			if (TransactionInfoTrail.Count > 1)
				return $"{User}/{TransactionInfoTrail.Peek().User}";
			return User;
		}

		public virtual bool ValidateManager(TransactionManager manager, out string errorMessage)
		{
			errorMessage = string.Empty;
			return true;
		}

		public virtual void AppendInfo(ITransactionInfo info)
		{
			TransactionInfoTrail.Push(info);
		}

		public virtual void RemoveInfo()
		{
			if (TransactionInfoTrail.Count > 0)
				TransactionInfoTrail.Pop();
		}
	}
}
