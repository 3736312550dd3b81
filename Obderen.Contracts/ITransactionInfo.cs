/*
 * Transaction description that is also an INestedInfo, adding a name, a user, an optional
 * connection id and a trail.
 */
using Obderen.Contracts.Nested;

using System.Collections.Generic;

namespace Obderen.Contracts
{
    public interface ITransactionInfo : INestedInfo
    {
        string Name { get; set; }
        /// <summary>
        /// The trail is a stack of this same interface, so one info can carry others.
        /// </summary>
        Stack<ITransactionInfo> TransactionInfoTrail { get; set; }
        string User { get; set; }
        int? ConnectionId { get; set; }
        string GetUser();
        void AppendInfo(ITransactionInfo info);
        void RemoveInfo();
    }
}
