/*
 * Keeps named counters in the Sequence table, one row per Code. GetNextSequence hands out the next
 * value for a code with an optimistic update: it reads Seq, writes Seq + 1 only if the stored
 * value is still the one read, and tries again when another writer moved it first. GetList and
 * GetByCode are plain reads.
 */
using System;
using System.Collections.Generic;
using Obderen.Base.Manager;
using Obderen.Contracts.NPoco;
using Obderen.Data.Transaction;
using Obderen.Contracts;

namespace Obderen.Data.DAL
{
    public class SequenceDal
    {
        public List<Sequence> GetList()
        {
            using (TransactionManager tm = TransactionManager.GetManager("SequenceDal.GetList"))
            using (var db = tm.GetDatabase())
            {
                return db.Fetch<Sequence>("select * from Sequence");
            }
        }

        public Sequence GetByCode(String code)
        {
            using (TransactionManager tm = TransactionManager.GetManager("SequenceDal.GetByCode"))
            using (var db = tm.GetDatabase())
            {
                // Returns null when no row has this code.
                return db.SingleOrDefault<Sequence>("select * from Sequence where code = @code", new { code });
            }
        }
        //log je interface

        public int GetNextSequence(String code, ILog log, int? maxValue = null)
        {
            // Returns the next value for code, creating the counter at 1 on first use; with
            // maxValue the value after maxValue wraps to 1 (maxValue 99: stored 99 becomes 100,
            // which is reset and returned as 1).
            int seq;
            int tryCounter = 0;

            // Each pass opens a new manager and database; a lost race leaves the pass through
            // continue without reaching Commit and starts over with a fresh read.
            while (true)
            {
                using (TransactionManager tm = TransactionManager.GetManager("SequenceDal.GetNextSequence"))
                using (var db = tm.GetDatabase())
                {
                    int? seqNullable = db.ExecuteScalar<int?>("select Seq from Sequence where Code = @code", new { code });
                
                    if (seqNullable == null)
                    {
                        // No row yet: the counter starts at 1 and 1 is returned; an insert
                        // affecting no rows is logged and ends in an exception.
                        if (db.Execute("insert Sequence (Code, Seq, Changed) values (@code, 1, getdate())", new { code }) != 0)
                            seqNullable = 1;
                        else
                        {
                            log.Error("GetNextSequence: insert returned null seq:" + seqNullable);
                            throw new Exception("GetNextSequence:");
                        }
                    }
                    else
                    {
                        seqNullable = seqNullable + 1;
                        // The Seq = @oldseq guard makes the update affect zero rows when the
                        // stored value has changed since the read, so a caller with a stale read
                        // retries instead of reusing a value.
                        if (db.Execute("update Sequence set Seq = @seq, Changed = getdate() where Code = @code and Seq = @oldseq", new { code, seq = seqNullable, oldseq = seqNullable - 1}) == 0)
                        {
                            tryCounter++;
                            // tryCounter reaches 6 on the sixth failed update, so six attempts are
                            // made in all before the exception.
                            if (tryCounter >5)
                            {
                                log.Error("GetNextSequence: update returned null seq:" + seqNullable);
                                throw new Exception("GetNextSequence:");
                            }
                            continue; //tezava, če je v isti transakciji itd.
                        }
                        else
                        {
                            log.Error("GetNextSequence - notError: update to:" + seqNullable);
                            if (maxValue != null)
                            {
                                // The reset writes 1 without the Seq guard, in the same pass and
                                // before Commit.
                                if (seqNullable > maxValue && seqNullable != null)
                                {
                                    seqNullable = 1;
                                    db.Execute("update Sequence set Seq = @seq, Changed = getdate() where Code = @code", new { code, seq = seqNullable});
                                    log.Error("GetNextSequence - notError: MaxValue reached; Update to:" + seqNullable);
                                }
                            }
                        }
                    }
                    tm.Commit();
                    seq = seqNullable.Value;
                    break;
                }
            }
            return seq;
        }
    }
}
