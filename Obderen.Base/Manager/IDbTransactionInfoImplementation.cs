/*
 * Declares nested info that validates a TransactionManager, returning a Boolean result and an
 * error message.
 */
using System;
using Obderen.Contracts;
using Obderen.Contracts.Nested;

namespace Obderen.Base.Manager
{
    public interface IDbTransactionInfoImplementation : INestedInfo
    {
        Boolean ValidateManager(TransactionManager manager, out String errorMessage);
    }
}
