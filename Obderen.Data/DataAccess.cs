/*
 * Collects the SQL reads and writes for bills, cash documents, stock, print logs and fiscal
 * sending into one class of static methods. Most methods open a TransactionManager under a label
 * built from the method name, create a command on its connection, bind values with AddWithValue,
 * and return a scalar, a row count, or a reader loaded into a DataTable. The other methods pass a
 * finished SQL string to DataAccessHelper. Methods that write through a manager call Commit after
 * their last statement; the reads through a manager do not commit. For stock,
 * GetProductStockAnalyticsCoreSelect builds one union query. CreateProductStockRecap folds that
 * query into new ProductStockRecap rows, and GetProductStockAnalytics turns it into running
 * totals; the recap rows act as checkpoints the core query starts from.
 */
using Obderen.Base;
using Obderen.Base.Manager;
using NPoco;
using Ninject;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Obderen.Contracts;
using Obderen.Contracts.Consts;
using System.Reflection;
using Obderen.Data.DAL;
using Obderen.Base.Utils;
using System.Resources;
using Obderen.Data.Transaction;

namespace Obderen.Data
{
    /// <summary>
    /// Holds only static members. Callers use it without an instance, and no method keeps state
    /// between calls apart from the two static fields.
    /// </summary>
    public class DataAccess
    {
        /// <summary>
        /// Shared logger named "DataAccess". It is passed to SequenceDal when a sequence number is
        /// drawn, and it records the exceptions caught in InsertBillPrintLog and GetBillPrintLog.
        /// </summary>
        private static ILog log = new Logger("DataAccess", null, null, true);
        /// <summary>
        /// Looks up the "Obderen.Strings" resource set embedded in the executing assembly. It is
        /// protected static, so this class and any derived class share one instance.
        /// </summary>
        protected static ResourceManager LocRM = new ResourceManager("Obderen.Strings", Assembly.GetExecutingAssembly());
        #region Static methods

        /// <summary>
        /// Asks SequenceDal for the next number of a counter that is kept separately for each
        /// calendar year. Only the year of dt matters; the month, day and time have no effect.
        /// </summary>
        public static int GetNextSequence(string code, DateTime dt, int? maxValue = null)
        {
            var year = dt.Year;
            // The counter key is the code, a hyphen, and the four-digit year of dt. A code "X" and
            // any moment in one year give "X-" plus that year, so every call within the same year
            // advances the same counter.
            var codename = string.Format("{0}-{1}", code, year);

            var sdal = new SequenceDal();
            // The limit in maxValue and the logging both go to SequenceDal unchanged; what happens
            // when the limit is reached is decided there.
            return sdal.GetNextSequence(codename, log, maxValue);
        }

        /// <summary>
        /// Counts the bills with Type 0 that use the given payment method, across all dates.
        /// </summary>
        public static int GetNumberOfAllBills(int paymentMethodId)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetNumberOfAllBills"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    cmd.CommandText = "select count(*) from bill where PaymentMethod = @paymentMethodId and Type=0";
                    cmd.AddWithValue("@paymentMethodId", paymentMethodId);
                    // The direct int cast relies on count(*) coming back as an int. This is how
                    // SQL Server returns count(*), and the same pattern is used by the other count
                    // methods that do not check the type.
                    int nob = (int)cmd.ExecuteScalar();
                    return nob;
                }
            }
        }


        /// <summary>
        /// Finds the latest menuselection entry for one RFID card that falls before the day of dt.
        /// Entries made earlier on the same day as dt do not count.
        /// </summary>
        public static DateTime GetLastMaxDate(DateTime dt, string rfidid)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetLastMaxDate"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    // Truncates dt to midnight, so the "entered < @from" test excludes the whole
                    // day of dt, whatever time of day dt carries.
                    DateTime dt1 = new DateTime(dt.Year, dt.Month, dt.Day);

                    // When the card has no earlier entry, MAX gives NULL and coalesce replaces it
                    // with the database server's current time. The method therefore returns a
                    // DateTime and never DBNull.
                    cmd.CommandText = "select coalesce(MAX(entered),getdate()) from menuselection where RFIDCardid=@rfidid and entered < @from";
                    cmd.AddWithValue("@from", dt1);
                    cmd.AddWithValue("@rfidid", rfidid);
                    return (DateTime)cmd.ExecuteScalar();

                }
            }
        }

        /// <summary>
        /// Counts the delivery notes whose SupplierDate falls in the calendar year of dt. Notes
        /// with a NULL SupplierDate match neither bound, so they are not counted.
        /// </summary>
        public static int GetNumberOfDeliveryNotes(DateTime dt)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetNumberOfDeliveryNotes"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    // The range starts at midnight on the first day of the year and ends at
                    // 23:59:59 on its last day; both bounds are inclusive in the query.
                    DateTime dt1 = new DateTime(dt.Year, 1, 1);
                    DateTime dt2 = new DateTime(dt.Year, 12, 31, 23, 59, 59);

                    cmd.CommandText = "select count(*) from DeliveryNote where SupplierDate >= @from and SupplierDate <= @to ";
                    cmd.AddWithValue("@from", dt1);
                    cmd.AddWithValue("@to", dt2);
                    int noBills = (int)cmd.ExecuteScalar();
                    return noBills;
                }
            }
        }

        /// <summary>
        /// Returns the creation time of the newest bill with Type 0, leaving out bills whose box
        /// office has ExcludeDateCheck set to a non-zero value.
        /// </summary>
        public static DateTime GetMaxBillDate()
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetMaxBillDate"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    // The left join keeps bills without a box office: for them bo.ExcludeDateCheck
                    // is NULL, and coalesce turns it into 0, so they pass the filter. The
                    // unqualified Type column resolves to Bill.Type.
                    cmd.CommandText = @"
            select max(b.created) as created
            from Bill b
            left outer join BoxOffice bo on bo.Id = b.BoxOfficeId
            where coalesce(bo.ExcludeDateCheck, 0) = 0 and Type=0";
                    object o = cmd.ExecuteScalar();
                    // MAX over no rows gives DBNull, and that case becomes DateTime.MinValue.
                    // Callers comparing dates against the result then see a value earlier than any
                    // real bill.
                    if (o == DBNull.Value || o == null)
                        return DateTime.MinValue;
                    return (DateTime)o;
                }
            }
        }

        /// <summary>
        /// Counts the travel orders whose travelDate falls in the calendar year of dt, using the
        /// same inclusive year range as GetNumberOfDeliveryNotes.
        /// </summary>
        public static int GetNumberOfTravelOrders(DateTime dt)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetNumberOfTravelOrders"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    DateTime dt1 = new DateTime(dt.Year, 1, 1);
                    DateTime dt2 = new DateTime(dt.Year, 12, 31, 23, 59, 59);

                    cmd.CommandText = "select count(*) from TravelOrder where travelDate >= @from and travelDate <= @to";
                    cmd.AddWithValue("@from", dt1);
                    cmd.AddWithValue("@to", dt2);
                    int noBills = (int)cmd.ExecuteScalar();
                    return noBills;
                }
            }
        }

        /// <summary>
        /// Counts the CashLog rows created in the calendar year of dt, with the year range built as
        /// in the other yearly counters.
        /// </summary>
        public static int GetNumberOfCashLogs(DateTime dt)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetNumberOfCashLogs"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    DateTime dt1 = new DateTime(dt.Year, 1, 1);
                    DateTime dt2 = new DateTime(dt.Year, 12, 31, 23, 59, 59);

                    cmd.CommandText = "select count(*) from CashLog where created >= @from and created <= @to";
                    cmd.AddWithValue("@from", dt1);
                    cmd.AddWithValue("@to", dt2);
                    int noBills = (int)cmd.ExecuteScalar();
                    return noBills;
                }
            }
        }

        /// <summary>
        /// Counts the CashIncome rows created in the calendar year of dt.
        /// </summary>
        public static int GetNumberOfCashIncomes(DateTime dt)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetNumberOfCashIncomes"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    DateTime dt1 = new DateTime(dt.Year, 1, 1);
                    DateTime dt2 = new DateTime(dt.Year, 12, 31, 23, 59, 59);

                    cmd.CommandText = "select count(*) from CashIncome where created >= @from and created <= @to";
                    cmd.AddWithValue("@from", dt1);
                    cmd.AddWithValue("@to", dt2);
                    int noBills = (int)cmd.ExecuteScalar();
                    return noBills;
                }
            }
        }

        /// <summary>
        /// Counts the CashExpense rows created in the calendar year of dt.
        /// </summary>
        public static int GetNumberOfCashExpenses(DateTime dt)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetNumberOfCashExpenses"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    DateTime dt1 = new DateTime(dt.Year, 1, 1);
                    DateTime dt2 = new DateTime(dt.Year, 12, 31, 23, 59, 59);

                    cmd.CommandText = "select count(*) from CashExpense where created >= @from and created <= @to";
                    cmd.AddWithValue("@from", dt1);
                    cmd.AddWithValue("@to", dt2);
                    int noBills = (int)cmd.ExecuteScalar();
                    return noBills;
                }
            }
        }

        /// <summary>
        /// Counts all PubDesk rows. The unboxed int cast expects the count(*) result to come back
        /// from DataAccessHelper as an int.
        /// </summary>
        public static int GetNumberOfPubDesks()
        {
            return (int)DataAccessHelper.ExecuteScalar("select count(*) from PubDesk ");
        }

        /// <summary>
        /// Removes the bills with type 6 that no PubDesk row refers to, together with their items,
        /// and returns the total number of rows deleted from both tables.
        /// </summary>
        public static int DeleteOrphanedPubDeskBills()
        {
            using (var tm = TransactionManager.GetManager("DataAccess.DeleteOrphanedPubDeskBills"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    // Items go first, so no BillItem row is left pointing at a bill that is about
                    // to be deleted. Both statements pick out the same bills with the same left
                    // join on pubdesk.billid being NULL.
                    cmd.CommandText = @"delete billitem where billid in (
                select b.id from bill b
                left outer join pubdesk pd on pd.billid = b.id
                where b.type = 6 and pd.billid is null)";

                    int i = cmd.ExecuteNonQuery();
                    // Bills are selected again by the same condition, not from a stored list. This
                    // is possible because deleting the items leaves the Bill and PubDesk rows
                    // unchanged.
                    cmd.CommandText = @"delete bill where id in (
                select b.id from bill b
                left outer join pubdesk pd on pd.billid = b.id
                where b.type = 6 and pd.billid is null)";
                    // The returned figure adds both counts. For example, two orphaned bills with
                    // five items between them give 5 + 2 = 7.
                    i += cmd.ExecuteNonQuery();
                    // A single Commit covers both deletes, and it runs only after the second
                    // statement has finished.
                    tm.Commit();
                    return i;
                }
            }
        }

        /// <summary>
        /// vrne najstarejši datum nezaključenega računa - za dan zaključka
        /// </summary>
        /// <param name="employeeId"></param>
        /// <returns></returns>
        public static DateTime GetUnFinishedBillsDate(Int32 employeeId)
        {
            string strsql;

            // A negative employeeId means every employee. Zero or any positive value restricts the
            // search to bills of that employee, with the id formatted from the int straight into
            // the SQL text.
            if (employeeId < 0)
            {
                // Picks open bills: neither finished nor cancelled, Type 0, payment method not 3
                // or 6. A bill whose box office has ExcludeCLClosing = 1 is left out, while a bill
                // with no box office stays in.
                strsql = "select min(created) from Bill where finishDate is null and stornoDate is null and Type=0 and PaymentMethod not in (3, 6) and (BoxOfficeId is null or BoxOfficeId not in (select ID from BoxOffice where ExcludeCLClosing = 1))";             
            }
            else
            {
                strsql = "select min(created) from Bill where finishDate is null and stornoDate is null and Type=0 and PaymentMethod not in (3, 6) and (BoxOfficeId is null or BoxOfficeId not in (select ID from BoxOffice where ExcludeCLClosing = 1)) and EmployeeId = " + employeeId;
            }

            object o = DataAccessHelper.ExecuteScalar(strsql);

            // When no open bill matches, the method returns the current local time, not a sentinel
            // value. A caller therefore cannot tell "none open" apart from "one opened just now".
            if (o == DBNull.Value || o == null)
                return DateTime.Now;

            return (DateTime)o;
        }
        /// <summary>
        /// Works like GetUnFinishedBillsDate, but looks only at payment method 6 and does not apply
        /// the box office exclusion. A negative employeeId again means all employees, and
        /// DateTime.Now is returned when nothing matches.
        /// </summary>
        public static DateTime GetUnFinishedBillsCollectorsDate(Int32 employeeId)
        {
            string strsql;

            if (employeeId < 0)
            {
                strsql = "select min(created) from Bill where finishDate is null and stornoDate is null and Type=0 and PaymentMethod in (6)";
            }
            else
            {
                strsql = "select min(created) from Bill where finishDate is null and stornoDate is null and Type=0 and PaymentMethod in (6) and EmployeeId = " + employeeId;
            }
            object o = DataAccessHelper.ExecuteScalar(strsql);

            if (o == DBNull.Value || o == null)
                return DateTime.Now;

            return (DateTime)o;
        }
        /// <summary>
        /// Returns the distinct customer ids of open bills with Type 0 and payment method 6.
        /// Field&lt;int&gt; cannot take a NULL customerId and throws if such a row appears.
        /// </summary>
        public static int[] GetUnFinishedBillsCollectorsCustomersID()
        {
            return DataAccessHelper.ExecuteDataTable("select distinct customerId from Bill where finishDate is null and stornoDate is null and Type=0 and PaymentMethod in (6)").AsEnumerable().Select(x => x.Field<int>("customerId")).ToArray();
        }
        /// <summary>
        /// Works like GetUnFinishedBillsCollectorsCustomersID, but without the finishDate
        /// condition, so finished bills with payment method 6 are included too. Cancelled ones are
        /// still left out.
        /// </summary>
        public static int[] GetAllCollectorsCustomersID()
        {
            return DataAccessHelper.ExecuteDataTable("select distinct customerId from Bill where stornoDate is null and Type=0 and PaymentMethod in (6)").AsEnumerable().Select(x => x.Field<int>("customerId")).ToArray();
        }


        public static DateTime GetUnBilledRFIDTransactionDate(int customerId)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetUnBilledRFIDTransactionDate"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
            {
                // Looks for the oldest successful RFIDLog row not yet linked to a bill, across all
                // rows in the table. When there is none, DateTime.Now is returned.
                cmd.CommandText = "select min(created) from RFIDLog where billid is null and success =1";
                object o = cmd.ExecuteScalar();

                if (o == DBNull.Value || o == null)
                    return DateTime.Now;

                return (DateTime)o;
            }
        }
        }

        public static DateTime GetUnPrintedRFIDTransactionDate(int customerId)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetUnPrintedRFIDTransactionDate"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    // Adds the condition that the row has not been printed. The DBNull and null
                    // results fall back to DateTime.Now, as in the unbilled variant.
                    cmd.CommandText = "select min(created) from RFIDLog where billid is null and printed is null and success =1";
                    object o = cmd.ExecuteScalar();

                    if (o == DBNull.Value || o == null)
                        return DateTime.Now;

                    return (DateTime)o;
                }
            }
        }

        /// <summary>
        /// Returns the largest id in the named table, or 0 when the table is empty. The table name
        /// is joined straight into the SQL text and also into the manager label.
        /// </summary>
        public static int GetMaxId(string tableName)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetMaxId:" + tableName))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    // coalesce turns the NULL from an empty table into 0, so an empty table gives
                    // 0 without reaching the catch.
                    cmd.CommandText = "select coalesce(max(id), 0) from " + tableName;
                    object o = cmd.ExecuteScalar();
                    // The unboxing cast succeeds only when the id column comes back as int. A
                    // bigint column comes back as a long, the cast throws, and the catch returns 0
                    // instead of the real maximum.
                    try
                    {
                        return (int)o;
                    }
                    catch (Exception)
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Renames the Employee row with id 1 and returns the number of rows updated: 1 when the
        /// row exists, 0 when it does not. The change is committed before the method returns.
        /// </summary>
        public static int UpdateDefaultEmployee(string name, string surname)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.UpdateDefaultEmployee"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    cmd.CommandText = "update Employee set name = @name, surname = @surname where id = 1";
                    cmd.AddWithValue("@name", name);
                    cmd.AddWithValue("@surname", surname);
                    int i = cmd.ExecuteNonQuery();
                    tm.Commit();
                    return i;
                }
            }
        }

        /// <summary>
        /// Renames the PaymentType rows with ids 1 to 5, in that order, using the five arguments.
        /// All five updates run on one command and are committed together at the end.
        /// </summary>
        public static int UpdateDefaultPaymentTypes(string cash, string card, string trr, string ssk, string dobropis)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.UpdateDefaultPaymentTypes"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    cmd.CommandText = "update PaymentType set name = @name where id = 1";
                    cmd.AddWithValue("@name", cash);
                    cmd.ExecuteNonQuery();

                    // Parameters.Clear removes the previous @name binding before the next one is
                    // added, so each statement binds only its own value.
                    cmd.Parameters.Clear();
                    cmd.CommandText = "update PaymentType set name = @name where id = 2";
                    cmd.AddWithValue("@name", card);
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    cmd.CommandText = "update PaymentType set name = @name where id = 3";
                    cmd.AddWithValue("@name", trr);
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    cmd.CommandText = "update PaymentType set name = @name where id = 4";
                    cmd.AddWithValue("@name", ssk);
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    cmd.CommandText = "update PaymentType set name = @name where id = 5";
                    cmd.AddWithValue("@name", dobropis);

                    // Only the count from the last update, for id 5, is returned. The counts from
                    // the first four updates are discarded.
                    int i = cmd.ExecuteNonQuery();
                    tm.Commit();
                    return i;
                }
            }
        }

        /// <summary>
        /// Renames the customer row with id 1 and commits; the return value is the number of rows
        /// changed, 0 or 1.
        /// </summary>
        public static int UpdateDefaultCustomer(string name)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.UpdateDefaultCustomer"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    cmd.CommandText = "update customer set name = @name where id = 1";
                    cmd.AddWithValue("@name", name);
                    int i = cmd.ExecuteNonQuery();
                    tm.Commit();
                    return i;
                }
            }
        }

        /// <summary>
        /// Renames the Product rows with ids 1 to 4 from the four arguments, in the same
        /// clear-bind-execute pattern. Only the count from the id 4 update is returned.
        /// </summary>
        public static int UpdateDefaultDemoProducts(string service, string material, string sskFill, string ticket)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.UpdateDefaultDemoProducts"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    cmd.CommandText = "update Product set name = @name where id = 1";
                    cmd.AddWithValue("@name", service);
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    cmd.CommandText = "update Product set name = @name where id = 2";
                    cmd.AddWithValue("@name", material);
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    cmd.CommandText = "update Product set name = @name where id = 3";
                    cmd.AddWithValue("@name", sskFill);
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    cmd.CommandText = "update Product set name = @name where id = 4";
                    cmd.AddWithValue("@name", ticket);
                    int i = cmd.ExecuteNonQuery();
                    tm.Commit();
                    return i;
                }
            }
        }

        /// <summary>
        /// Renames the employeegroup rows with ids 1 to 5 from the first five arguments. The last
        /// argument renames every group from id 6 upward.
        /// </summary>
        public static int UpdateDefaultEmployeeGroup(string Administrator, string AdvancedUser, string User, string Cashier, string BillIssue, string Accounting)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.UpdateDefaultEmployeeGroup"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    cmd.CommandText = "update employeegroup set name = @name where id = 1";
                    cmd.AddWithValue("@name", Administrator);
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    cmd.CommandText = "update employeegroup set name = @name where id = 2";
                    cmd.AddWithValue("@name", AdvancedUser);
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    cmd.CommandText = "update employeegroup set name = @name where id = 3";
                    cmd.AddWithValue("@name", User);
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    cmd.CommandText = "update employeegroup set name = @name where id = 4";
                    cmd.AddWithValue("@name", Cashier);
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    cmd.CommandText = "update employeegroup set name = @name where id = 5";
                    cmd.AddWithValue("@name", BillIssue);
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    // Uses ">= 6" rather than a single id, so every group with id 6 or higher ends
                    // up with the same name. The returned count is the number of those rows, which
                    // can be 0 or more than 1.
                    cmd.CommandText = "update employeegroup set name = @name where id >= 6";
                    cmd.AddWithValue("@name", Accounting);
                    int i = cmd.ExecuteNonQuery();
                    tm.Commit();
                    return i;
                }
            }
        }

        /// <summary>
        /// Sets the Description and ShortDesc of the ProductType rows with ids 1 to 8. The
        /// arguments come in pairs: each description is followed by its short form, and the pairs
        /// are applied in id order.
        /// </summary>
        public static int UpdateProductType(string Material, string MaterialShort,
            string Service, string ServiceShort,
            string Ticket, string TicketShort,
            string SSCard, string SSCardShort,
            string Hour, string HourShort,
            string Piece, string PieceShort,
            string Kilogram, string KilogramShort,
            string Meter, string MeterShort)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.UpdateProductType"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    cmd.CommandText = "update ProductType set Description = @desc, ShortDesc = @short where id = 1";
                    cmd.AddWithValue("@desc", Material);
                    cmd.AddWithValue("@short", MaterialShort);
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    cmd.CommandText = "update ProductType set Description = @desc, ShortDesc = @short where id = 2";
                    cmd.AddWithValue("@desc", Service);
                    cmd.AddWithValue("@short", ServiceShort);
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    cmd.CommandText = "update ProductType set Description = @desc, ShortDesc = @short where id = 3";
                    cmd.AddWithValue("@desc", Ticket);
                    cmd.AddWithValue("@short", TicketShort);
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    cmd.CommandText = "update ProductType set Description = @desc, ShortDesc = @short where id = 4";
                    cmd.AddWithValue("@desc", SSCard);
                    cmd.AddWithValue("@short", SSCardShort);
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    cmd.CommandText = "update ProductType set Description = @desc, ShortDesc = @short where id = 5";
                    cmd.AddWithValue("@desc", Hour);
                    cmd.AddWithValue("@short", HourShort);
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    cmd.CommandText = "update ProductType set Description = @desc, ShortDesc = @short where id = 6";
                    cmd.AddWithValue("@desc", Piece);
                    cmd.AddWithValue("@short", PieceShort);
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    cmd.CommandText = "update ProductType set Description = @desc, ShortDesc = @short where id = 7";
                    cmd.AddWithValue("@desc", Kilogram);
                    cmd.AddWithValue("@short", KilogramShort);
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    cmd.CommandText = "update ProductType set Description = @desc, ShortDesc = @short where id = 8";
                    cmd.AddWithValue("@desc", Meter);
                    cmd.AddWithValue("@short", MeterShort);
                    // As in the other rename methods, only the count from the final statement (id
                    // 8) is returned, after a single Commit covering all eight updates.
                    int i = cmd.ExecuteNonQuery();
                    tm.Commit();
                    return i;
                }
            }
        }
        #endregion Static methods

        /// <summary>
        /// Pulls the file path out of a connection string whose first value is wrapped in double
        /// quotes, and expands the |DataDirectory| placeholder. For example, Data
        /// Source="C:\d\a.sdf";Max=1 becomes C:\d\a.sdf.
        /// </summary>
        public static string GetDBPath(string dbPath)
        {
            // Adding 2 skips both the "=" and the opening quote that follows it. A space or a
            // missing quote after "=" would shift the result by one character.
            dbPath = dbPath.Substring(dbPath.IndexOf("=") + 2);

            // Cuts off everything from the first ";", which leaves the path followed by its
            // closing quote, as in C:\d\a.sdf".
            if (dbPath.Contains(";"))
                dbPath = dbPath.Substring(0, dbPath.IndexOf(";"));

            //remove last char (")
            dbPath = dbPath.Remove(dbPath.Length - 1);
            //replace datadirrectory
            if (dbPath.Contains("|DataDirectory|"))
            {
                // A DataDirectory value set on the current AppDomain takes precedence; without
                // one, the placeholder becomes the application's base directory.
                if (AppDomain.CurrentDomain.GetData("DataDirectory") != null)
                {
                    dbPath = dbPath.Replace("|DataDirectory|", AppDomain.CurrentDomain.GetData("DataDirectory").ToString());
                }
                else
                {
                    dbPath = dbPath.Replace("|DataDirectory|", AppDomain.CurrentDomain.BaseDirectory);
                }
            }

            return dbPath;
        }

        #region ProductStockAnalytics

        /// <summary>
        /// Builds the shared stock-movement query as a union of three parts. The first is receipts
        /// from delivery notes with Status 1; the second is stock usages such as bills, inventories
        /// and write-offs; the third is the stored ProductStockRecap rows, labelled 'Stanje'. All
        /// three return the same eleven columns, so callers can wrap the query as a derived table.
        /// </summary>
        protected static string GetProductStockAnalyticsCoreSelect(int? productId, DateTime? dateTo)
        {
            // Placeholders: {0} is the product filter for the first two parts, {1} the WHERE on
            // ProductStockRecap, {2} the date limit on receipts, {3} the date limit on usages.
            // Each is an empty string when its argument has no value, so a null productId and a
            // null dateTo give an unfiltered query.
            return String.Format(@"
select 
    case when dn.Type = 3 then 'Inventura' else 'Prevzemnica' end as DocumentType, 
dn.CustomId as Document, coalesce(dn.SupplierDate, dn.created) as CreatedD, coalesce(sum(psi.Quantity),0) as BuyQ, 0 as SellQ, psi.ProductId, coalesce(psi.ProductSellPriceTax,0) as ProductOrigPrice, coalesce(sum(psi.Quantity),0) * psi.PriceTax as BuyValue, 0 as SellValue
,case when dn.Type = 3 then 2 else 0 end as DocumentTypeId, dn.Id as DocumentId
from ProductStockItem psi
inner join DeliveryNote dn on dn.Id = psi.DeliveryNoteId
outer apply (select coalesce(MAX(DateTo),'19990101') as DateTo from ProductStockRecap where ProductId = psi.ProductId) maxd
where dn.Status = 1 {0} 
    and coalesce(dn.SupplierDate, dn.created) > coalesce(maxd.DateTo,'19990101')  /*(select coalesce(MAX(DateTo),'19990101') as DateTo from ProductStockRecap where ProductId = psi.ProductId)*/
    and psi.AvailableQuantity is not null
    {2}
group by 
	case when dn.Type = 3 then 'Inventura' else 'Prevzemnica' end,
	dn.CustomId,
	coalesce(dn.SupplierDate, dn.created),
	psi.ProductId,
	psi.PriceTax,
	psi.ProductSellPriceTax,
	case when dn.Type = 3 then 2 else 0 end, 
    dn.Id
union all
select 
case 
    when b.BillCustomID is not null and b.Type = 4 then 'Dobavnica' 
    when b.BillCustomID is not null and b.Type = 3 then 'Dobropis' 
	when b.BillCustomID is not null then 'Račun' 
	when i.Name is not null then 'Inventura' 
	when swo.CustomId is not null then  'Odpis' 
    when psiu.SrcProductStockItemId is not null then  'Neg prev.' 
	else ''
end as DocumentType,
coalesce(b.BillCustomID, i.Name, swo.CustomId) as Document, max(psiu.Created) as CreatedD,0 as BuyQ, sum(psiu.Quantity) as SellQ, psi.ProductId,
coalesce(bi.ProdOrigPrice, ii.ProductSellPriceTax, swoi.ProductSellPriceTax) as ProductOrigPrice, 0 as BuyValue, 
sum(psiu.Quantity * coalesce(psi.PriceTax,0)) as SellValue/*, sum(psiu.Quantity * coalesce(psi.ProductSellPriceTax,0)) as SellValue2*/,
case 
	when b.BillCustomID is not null  and b.Type = 4 then 5
    when b.BillCustomID is not null  and b.Type = 3 then 6
    when b.BillCustomID is not null then 1
	when i.Name is not null then 2
	when swo.CustomId is not null then 3
    when psiu.SrcProductStockItemId is not null then 4
	else 7
end as DocumentTypeId,
coalesce(b.Id, i.Id, swo.Id) as DocumentId
from ProductStockItem psi
inner join ProductStockItemUsage psiu on psiu.ProductStockItemId = psi.Id
left outer join Bill b on b.ID = psiu.BillId
left outer join BillItem bi on bi.ID = psiu.BillItemId
left outer join Inventory i on i.Id = psiu.InventoryId
left outer join InventoryItem ii on ii.Id = psiu.InventoryItemId
left outer join StockWriteoff swo on swo.Id = psiu.StockWriteoffId
left outer join StockWriteoffItem swoi on swoi.Id = psiu.StockWriteoffItemId
outer apply (select coalesce(MAX(DateTo),'19990101') as DateTo from ProductStockRecap where ProductId = psi.ProductId) maxd
where psiu.SrcProductStockItemId is null {0}
    and psiu.Created > coalesce(maxd.DateTo,'19990101') /*(select coalesce(MAX(DateTo),'19990101') as DateTo from ProductStockRecap where ProductId = psi.ProductId)*/
    {3}
group by 
case 
	when b.BillCustomID is not null and b.Type = 4 then 'Dobavnica' 
    when b.BillCustomID is not null and b.Type = 3 then 'Dobropis' 
	when b.BillCustomID is not null then 'Račun' 
	when i.Name is not null then 'Inventura' 
	when swo.CustomId is not null then  'Odpis' 
    when psiu.SrcProductStockItemId is not null then  'Neg prev.' 
	else ''
end,
coalesce(b.BillCustomID, i.Name, swo.CustomId), psi.ProductId, coalesce(bi.ProdOrigPrice, ii.ProductSellPriceTax, swoi.ProductSellPriceTax), 
case 
	when b.BillCustomID is not null  and b.Type = 4 then 5
    when b.BillCustomID is not null  and b.Type = 3 then 6
    when b.BillCustomID is not null then 1
	when i.Name is not null then 2
	when swo.CustomId is not null then 3
    when psiu.SrcProductStockItemId is not null then 4
	else 7
end, 
coalesce(b.Id, i.Id, swo.Id)
union all
select 'Stanje' as DocumentType, cast(Id as nvarchar(10)) as Document, DateTo as CreatedD, BuyQDiff as BuyQ ,
	SellQDiff as SellQ ,	ProductId,	ProductOrigPrice,	BuyValueDiff as BuyValue,	SellValueDiff as SellValue , 6 as DocumentTypeId, Id as DocumentId
from ProductStockRecap
{1}
", productId.HasValue ? string.Format("and psi.ProductId = {0} ", productId.Value) : "", productId.HasValue ? String.Format("where ProductId = {0} ", productId.Value) : "", dateTo.HasValue ? string.Format("and coalesce(dn.SupplierDate, dn.created) <= '{0}' ", dateTo.Value.ToString("yyyy-MM-dd HH:mm:ss")) : "", dateTo.HasValue ? string.Format("and psiu.Created <= '{0}' ", dateTo.Value.ToString("yyyy-MM-dd HH:mm:ss")) : "");
        }

        /// <summary>
        /// Stores one ProductStockRecap row for each product that has movements in the core query
        /// up to dateTo. Each row holds the cumulative totals, plus the change since the earlier
        /// recaps in the Diff columns.
        /// </summary>
        public static void CreateProductStockRecap(DateTime dateTo)
        {
            // The core query runs without a product filter and is cut off at dateTo, so receipts
            // and usages after dateTo wait for the next recap.
            string selectDataPart = GetProductStockAnalyticsCoreSelect(null, dateTo);

            // gpsa adds up everything the core query returns: the earlier recap Diff rows plus the
            // new movements. psr sums only the earlier Diffs, so the Diff is the new movement. For
            // example, earlier BuyQDiff totals of 10 and new receipts of 4 give BuyQ 14 and
            // BuyQDiff 14 - 10 = 4.
            DataAccessHelper.ExecuteNonQuery(string.Format(@"
insert ProductStockRecap (Created, DateFrom, DateTo, ProductId, ProductOrigPrice, BuyQ, SellQ, BuyValue,SellValue,BuyQDiff,SellQDiff,BuyValueDiff,SellValueDiff)

select GETDATE() as Created, psr.DateTo as DateFrom, '{1}' as DateTo, gpsa.ProductId, ProductOrigPrice, 
gpsa.BuyQ, gpsa.SellQ, gpsa.BuyValue,gpsa.SellValue, 
gpsa.BuyQ - coalesce(psr.BuyQ,0) as BuyQDiff, gpsa.SellQ - coalesce(psr.SellQ,0) as SellQDiff, 
gpsa.BuyValue - coalesce(psr.BuyValue,0) as BuyValueDiff, gpsa.SellValue - coalesce(psr.SellValue,0) as SellValueDiff  
from 
(
    select ProductId, sum(coalesce(BuyQ,0)) as BuyQ, sum(coalesce(SellQ,0)) as SellQ, avg(ProductOrigPrice) as ProductOrigPrice, 
    sum(coalesce(BuyValue,0)) as BuyValue,	sum(coalesce(SellValue,0)) as SellValue
    from ({0}) cpsa
    group by ProductId
) gpsa
left outer join 
(
	select ProductId, max(DateTo) as DateTo, sum(BuyQDiff) as BuyQ, sum(SellQDiff) as SellQ, sum(BuyValueDiff) as BuyValue, sum(SellValueDiff) as SellValue  
	from ProductStockRecap
	group by ProductId
) psr on psr.ProductId = gpsa.ProductId
", selectDataPart, dateTo.ToString("yyyy-MM-dd HH:mm:ss")));
        }

        /// <summary>
        /// Returns the DateTo of the newest recap, which marks where the next recap and the
        /// analytics start counting movements.
        /// </summary>
        public static DateTime GetProductStockRecapeLastToDate()
        {
            object o = DataAccessHelper.ExecuteScalar(string.Format(@"
	            select max(DateTo) as DateTo
	            from ProductStockRecap"));

            // The type test also covers the empty-table case: MAX gives DBNull, which is not a
            // DateTime, and the method returns the fixed fallback date instead.
            if (o is DateTime)
                return (DateTime)o;

            return new DateTime(1990, 1, 1);
        }

        #endregion ProductStockAnalytics
        /// <summary>
        /// Finds the bills that contain an item whose LOT, or whose linked stock item's
        /// SerialNumber, starts with the given text. Each bill appears once even when it matches
        /// both ways, because the two selects are combined with UNION.
        /// </summary>
        public static DataTable SearchDocuments(string snlot)
        {
            // The "%" is added before quotes are doubled, so "AB" becomes the prefix pattern 'AB%'
            // and a quote in the input stays inside the literal. A "%" or "_" typed by the user
            // still acts as a LIKE wildcard.
            return DataAccessHelper.ExecuteDataTable(string.Format(@"
select distinct BillID as DocumentId, BillCustomID as Document, Created, 1 as DocumentTypeId, 'Račun' as DocumentTypeDesc
from BillItem bi
inner join Bill b on b.ID = bi.BillID
where bi.LOT like '{0}'
union
select distinct bi.BillID as DocumentId, BillCustomID as Document, b.Created, 1 as DocumentTypeId, 'Račun' as DocumentTypeDesc
from BillItem bi
inner join Bill b on b.ID = bi.BillID
inner join ProductStockItemUsage psiu on psiu.BillItemId = bi.ID
inner join ProductStockItem psi on psi.Id = psiu.ProductStockItemId
where psi.SerialNumber like '{0}'", (snlot + "%").Replace("'", "''")));
        }

        /// <summary>
        /// Lists every stock movement of one product in time order, each with a running quantity
        /// and a running value.
        /// </summary>
        public static DataTable GetProductStockAnalytics(int productId)
        {
            string selectDataPart = GetProductStockAnalyticsCoreSelect(productId, null);

            // The core query appears twice. stsum joins every row of the same product created at
            // or before the current row, and the sums over stsum give the running totals. Rows
            // with the same CreatedD include each other. For example, a receipt of 10 followed by
            // a sale of 3 gives totals of 10 and then 7.
            DataTable dt = DataAccessHelper.ExecuteDataTable(string.Format(@"select p.Code, p.Name, st.DocumentType, st.Document, st.CreatedD as Created, st.BuyQ, st.SellQ, st.ProductId, st.ProductOrigPrice, coalesce(sum(stsum.BuyQ - stsum.SellQ),0) as total, coalesce(sum(stsum.BuyValue - stsum.SellValue),0) as totalValue,
st.DocumentTypeId, st.DocumentId
from (
{0}
) st
left join 
(
{0}
) stsum on st.ProductId = stsum.ProductId and stsum.CreatedD <= st.CreatedD
inner join Product p on p.ID = st.ProductId
group by p.Code, p.Name, st.DocumentType,st.Document, st.CreatedD, st.BuyQ, st.SellQ, st.ProductId, st.ProductOrigPrice, st.DocumentTypeId, st.DocumentId 
order by st.CreatedD", selectDataPart));

            return dt;
        }

        /// <summary>
        /// Sums the sold quantities per product over bills created between from and to, both
        /// inclusive, with values based on the product's current buy and sell prices. Only bills
        /// with Type 0 or 4 that are not cancelled count, and only products with type 0.
        /// </summary>
        public static DataTable GetProductUsageData(DateTime from, DateTime to, object selectedSupplier, bool includeNegativeStock)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetProductUsageData"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    // The left join on PrevBillId removes any bill whose previous bill has Type 4,
                    // while bills with no previous bill pass through the "pb.Id is null" branch.
                    // sellTotal and buyTotal multiply the summed quantity by the average of one
                    // product's price column and round to two decimals.
                    string csel = @"
select bi.productid, p.name, count (bi.productid) as cnt, sum (bi.quantity) as quantity, 
cast((sum (bi.quantity) * avg(p.sellprice)) as numeric(18,2)) as sellTotal, 
cast((sum (bi.quantity) * avg(p.buyprice)) as numeric(18,2)) as buyTotal, cast(avg(p.stock) as numeric(18,2)) as stock
from billItem bi
inner join bill b on (b.id = bi.billId)
inner join product p on (bi.productid = p.id)
left outer join bill pb on (b.PrevBillId = pb.Id)
where 
    b.Type in (0, 4)
    and (pb.Id is null or pb.Type <> 4)
    and b.created >= @from 
    and b.created <= @to 
    and b.stornoDate is null
    and p.type = 0
";
                    // selectedSupplier must hold a boxed int when it is not null; the cast throws
                    // for any other type. The filter keeps products that appear on any delivery
                    // note from that customer.
                    if (selectedSupplier != null)
                    {
                        csel = csel + @"and p.id in (select distinct psi.productid  from deliverynote dn
inner join productstockitem psi on psi.deliverynoteid = dn.id
 where customerid=" + ((int)selectedSupplier).ToString() + ") ";
                    }

                    // With includeNegativeStock false, products whose current stock is below zero
                    // are dropped.
                    if (!includeNegativeStock)
                        csel += "and p.stock >= 0 ";

                    // GROUP BY is appended last, so every optional condition has to be added to
                    // csel before this line to end up in the WHERE clause.
                    csel += @"
group by bi.productid, p.name
";
                    cmd.CommandText = csel;


                    cmd.AddWithValue("@from", from);
                    cmd.AddWithValue("@to", to);

                    DataTable schemaTable = new DataTable();
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        schemaTable.Load(reader);
                    }

                    return schemaTable;
                }
            }
        }

        /// <summary>
        /// Groups all products by the name of their ProductUsage and totals stock and stock values
        /// at buy and sell prices, with Profit being sell value minus buy value. The inner join
        /// leaves out products without a matching ProductUsage row.
        /// </summary>
        public static DataTable GetProductStockValue()
        {
            DataTable dt = DataAccessHelper.ExecuteDataTable(@"
select min(pu.Name) as Name, count(p.id) as Products, sum(p.stock) as Stock, sum(p.buyprice*p.stock) as BuyPrice, sum(p.sellprice*p.stock) as SellPrice,
sum(p.sellprice*p.stock) - sum(p.buyprice*p.stock) as Profit  from 
product p
inner join productUsage pu on (p.productusageId = pu.id)
group by pu.name
order by pu.name
");
            return dt;
        }

        #region Productstockitems

        /// <summary>
        /// Reports whether ProductStockItem has any row. An empty table yields no result row, which
        /// comes back as null and gives false.
        /// </summary>
        public static bool HasProductStockItem()
        {
            object o = DataAccessHelper.ExecuteScalar(@"select top(1) Id from ProductStockItem");
            return o != null;
        }

        /// <summary>
        /// Returns the serial numbers of the stock items linked to one bill item. NULL serial
        /// numbers are skipped, so the array can be shorter than the number of linked rows, and it
        /// is empty when none match.
        /// </summary>
        public static string[] GetProductStockItemSerialNumbers(int billItemId)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetProductStockItemSerialNumbers"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    string csel = @"
select SerialNumber
from ProductStockItem psi 
where BillItemId = " + billItemId.ToString();


                    cmd.CommandText = csel;

                    DataTable schemaTable = new DataTable();
                    var lst = new List<string>();
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                                lst.Add((string)reader[0]);
                        }
                    }

                    // Copies the list into an array of exactly its size, in the order the reader
                    // returned the rows.
                    string[] serialNumbers = new string[lst.Count];
                    for (int i = 0; i < lst.Count; ++i)
                    {
                        serialNumbers[i] = lst[i];
                    }
                    return serialNumbers;
                }
            }
        }

        #endregion ProductstockItems

        /// <summary>
        /// Counts bills with Type 0, payment method 0, 1, 2 or 7, and Status 1. When all is true
        /// the dates are ignored; otherwise the created time must lie between dtFrom and dtTo, both
        /// inclusive.
        /// </summary>
        public static int GetBillCount(DateTime dtFrom, DateTime dtTo, bool all)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetBillCount"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    string csel = @"
select count(*)
from Bill b
where Type = 0 and PaymentMethod in (0, 1, 2, 7) and Status = 1 " + (all ? "" :
"and Created >= @dateFrom AND Created <= @dateTo ");


                    cmd.CommandText = csel;
                    // The date parameters are bound only when the SQL text contains them, so the
                    // all case sends a command without parameters.
                    if (!all)
                    {
                        cmd.AddWithValue("@dateFrom", dtFrom);
                        cmd.AddWithValue("@dateTo", dtTo);
                    }

                    object o = cmd.ExecuteScalar();
                    // count(*) normally comes back as int. A decimal result is also converted, and
                    // any other result, including null, gives 0.
                    if (o is int)
                    {
                        return (int)o;
                    }
                    else if (o is decimal)
                        return (int)(decimal)o;
                    return 0;
                }
            }
        }

        /// <summary>
        /// Counts the bills with one BillCustomId created within the given calendar year, matching
        /// the SubSequence exactly.
        /// </summary>
        public static int GetBillCount(string billCustomId, int year, string subSequence)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetBillCount"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    // The range runs from midnight on 1 January up to, not including, midnight at
                    // the start of the next year, so all of 31 December is inside it.
                    string csel = @"
select count(*)
from Bill b
where BillCustomId = @bcId and Created >= @dateFrom AND Created < @dateTo ";

                    // A null subSequence matches only rows whose SubSequence is NULL, because "=
                    // @subseq" with a NULL value would match nothing in SQL. Any other value,
                    // including an empty string, needs an exact match.
                    if (subSequence == null)
                    {
                        csel += " and SubSequence is null";
                    }
                    else
                    {
                        csel += " and SubSequence = @subseq";
                    }

                    cmd.CommandText = csel;
                    cmd.AddWithValue("@bcId", billCustomId);
                    cmd.AddWithValue("@dateFrom", new DateTime(year, 1, 1));
                    cmd.AddWithValue("@dateTo", new DateTime(year + 1, 1, 1));

                    if (subSequence != null)
                    {
                        cmd.AddWithValue("@subseq", subSequence);
                    }

                    object o = cmd.ExecuteScalar();
                    if (o is int)
                    {
                        return (int)o;
                    }
                    else if (o is decimal)
                        return (int)(decimal)o;
                    return 0;
                }
            }
        }

        /// <summary>
        /// Counts the bills whose pmii column equals the given value, using the same int-or-decimal
        /// result handling as the other GetBillCount overloads.
        /// </summary>
        public static int GetBillCount(string pmii)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetBillCount"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    string csel = @"
select count(*)
from Bill b
where pmii = @pmii ";


                    cmd.CommandText = csel;
                    cmd.AddWithValue("@pmii", pmii);

                    object o = cmd.ExecuteScalar();
                    if (o is int)
                    {
                        return (int)o;
                    }
                    else if (o is decimal)
                        return (int)(decimal)o;
                    return 0;
                }
            }
        }

        /// <summary>
        /// Builds a report with one row per qualifying bill: customer and employee details, fiscal
        /// identifiers, and net and tax amounts split into three bands by item tax rate. Qualifying
        /// bills have Type 0, payment method 0, 1, 2 or 7, and Status 1, and are limited by date
        /// range, by the ten highest ids, or both.
        /// </summary>
        public static DataTable GetBillTaxReport(DateTime dtFrom, DateTime dtTo, bool all, decimal avgTaxRate, bool lastTen = false)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetBillTaxReport"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    string cselPart1 = "";
                    string cselPart2 = "";

                    // cselPart1 limits the BillItem subqueries to the chosen bills, and cselPart2
                    // limits the main bill rows. With all true and lastTen false, both stay empty
                    // and every qualifying bill is reported.
                    if (!all)
                    {
                        // lastTen picks the ten qualifying bills with the highest ids inside the
                        // date range; the items are limited to exactly those same ten bills.
                        if (lastTen)
                        {
                            cselPart1 = " and billid in (select top (10) id from bill where Created >= @dateFrom AND Created <= @dateTo and Type = 0 and PaymentMethod in (0, 1, 2, 7) and Status = 1 order by id desc) ";
                            cselPart2 = " b.id in (select top (10) id from bill where Created >= @dateFrom AND Created <= @dateTo and Type = 0 and PaymentMethod in (0, 1, 2, 7) and Status = 1 order by id desc) and ";
                        }
                        else
                        {
                            // Here the item filter checks only the dates; bill type, payment
                            // method and status are enforced by the main WHERE, which selects the
                            // bills the items are joined to.
                            cselPart1 = " and billid in (select id from bill where Created >= @dateFrom AND Created <= @dateTo) ";
                            cselPart2 = " b.Created >= @dateFrom AND b.Created <= @dateTo and ";
                        }
                    }
                    else if (lastTen)
                    {
                        // With all true and lastTen true, the ten highest qualifying ids across
                        // the whole table are used, and no date parameters are needed.
                        cselPart1 = " and billid in (select top (10) id from bill where Type = 0 and PaymentMethod in (0, 1, 2, 7) and Status = 1 order by id desc) ";
                        cselPart2 = " b.id in (select top (10) id from bill where Type = 0 and PaymentMethod in (0, 1, 2, 7) and Status = 1 order by id desc) and ";
                    }

                    // Each band sums item totals with and without tax: ProdOrigTax equal to 0,
                    // above 0 up to @atr, and above @atr. Tax is TotalTax minus Total. For
                    // example, with @atr 10, an item at 22 with Total 100 and TotalTax 122 gives
                    // TaxOsn2 100 and Tax2 22.
                    string csel = @"
select b.id, b.BillCustomID, b.BusinessPremiseId, b.BoxOfficeCode, b.SequenceId, b.Created, c.Name, c.Street, c.PostNumber, c.City,c.TaxNumber, b.TotalTax, b.PaidTotalTax,
coalesce(b.ReverseTax, 0) as ReverseTax, coalesce(b.ExemptTaxGeneral, 0) as ExemptTaxGeneral, coalesce(b.ExemptTaxAbroad, 0) as ExemptTaxAbroad, coalesce(b.SpecialTaxRules, 0) as SpecialTaxRules, coalesce(b.ExemptTaxOther, 0) as ExemptTaxOther, 
b.EmployeeTaxNo, b.PMII, b.UIIM, coalesce(DATEDIFF(s, b.Created, b.SentToGov), 0) as TimeToFiscal,
coalesce(totaltax0.amount - total0.amount, 0) as Tax0, coalesce(total0.amount, 0) as TaxOsn0, 
coalesce(totaltax1.amount - total1.amount, 0) as Tax1, coalesce(total1.amount, 0) as TaxOsn1, 
coalesce(totaltax2.amount - total2.amount, 0) as Tax2, coalesce(total2.amount, 0) as TaxOsn2, 
b.PaymentMethod, b.ChangeDate, b.StornoDate, b.StornoReason, e.Name as eName, e.Surname as eSurname, e.NickName as eNickName, coalesce(b.AdditionalType, 0) as AdditionalType, coalesce(b.Type, 0) as Type,
bOrig.BusinessPremiseId as PrevBusinessPremiseId, bOrig.BoxOfficeCode as PrevBoxOfficeCode, bOrig.SequenceId as PrevSequenceId, bOrig.Created as PrevCreated, b.SequenceType
from Bill b
inner join Customer c on c.ID = b.CustomerID
inner join Employee e on e.ID = b.EmployeeID
left join (select billid, coalesce(SUM(totaltax),0) as amount from BillItem where ProdOrigTax = 0 " + cselPart1 + @"group by billid) totaltax0 on totaltax0.billid = b.id
left join (select billid, coalesce(SUM(total),0) as amount from BillItem where ProdOrigTax = 0 " + cselPart1 + @"group by billid) total0 on total0.billid = b.id
left join (select billid, coalesce(SUM(totaltax),0) as amount from BillItem where ProdOrigTax > 0 and ProdOrigTax <= @atr " + cselPart1 + @"group by billid) totaltax1 on totaltax1.billid = b.id
left join (select billid, coalesce(SUM(total),0) as amount from BillItem where ProdOrigTax > 0 and ProdOrigTax <= @atr " + cselPart1 + @"group by billid) total1 on total1.billid = b.id
left join (select billid, coalesce(SUM(totaltax),0) as amount from BillItem where ProdOrigTax > @atr " + cselPart1 + @"group by billid) totaltax2 on totaltax2.billid = b.id
left join (select billid, coalesce(SUM(total),0) as amount from BillItem where ProdOrigTax > @atr " + cselPart1 + @"group by billid) total2 on total2.billid = b.id
left join Bill bOrig on bOrig.Id = b.PrevBillId
where " + cselPart2 + @"
b.Type = 0 and b.PaymentMethod in (0, 1, 2, 7) and b.Status = 1
order by
b.id;
";
                    cmd.CommandText = csel;
                    if (!all)
                    {
                        cmd.AddWithValue("@dateFrom", dtFrom);
                        cmd.AddWithValue("@dateTo", dtTo);
                    }
                    // @atr is bound in every case, because all three band conditions use it
                    // whatever filter is chosen.
                    cmd.AddWithValue("@atr", avgTaxRate);

                    DataTable schemaTable = new DataTable();
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        schemaTable.Load(reader);
                    }

                    return schemaTable;
                }
            }
        }

        /// <summary>
        /// Lists the items of one bill with product name, product type description, original price
        /// and tax. Tax is TotalTax minus Total, and ProdOrigPrice falls back to the product's
        /// current sellPriceTax when the item has none.
        /// </summary>
        public static DataTable GetBillItemsTaxReport(int bid)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetBillItemsTaxReport"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    string csel = @"
select bi.ID, ProductId, p.Name, Quantity, pt.Description, coalesce(ProdOrigPrice, p.sellPriceTax) as ProdOrigPrice, bi.ProdOrigTax, bi.TotalTax - bi.Total as Tax, bi.TotalTax, Discount
from BillItem bi
inner join Product p on p.ID = bi.ProductId
inner join ProductType pt on pt.Id = p.producttypeid
where BillID = @bid
order by bi.ID
";
                    cmd.CommandText = csel;
                    cmd.AddWithValue("@bid", bid);

                    DataTable schemaTable = new DataTable();
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        schemaTable.Load(reader);
                    }

                    return schemaTable;
                }
            }
        }

        /// <summary>
        /// Adds an achieved amount to the employee's plan in the active CRM period. A NULL Achieved
        /// counts as 0, so NULL plus 150 gives 150.
        /// </summary>
        public static void UpdateEmployeePlan(int employeeID, decimal achieved, DBProviderType dBProvider)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.UpdateEmployeePlan"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    // SQL Server can update through a join in one statement, and that statement
                    // updates every plan of the employee in an active period.
                    if (dBProvider == DBProviderType.MSSQLServer)
                    {
                        string csel = @"update ep set Achieved = coalesce(Achieved, 0) + @achieved
                        from EmployeePlan ep
                        inner join CRMPeriod cp on cp.Id = ep.CRMPeriodId
                        where cp.Active = 1
                        and ep.EmployeeId = " + employeeID.ToString();

                        cmd.CommandText = csel;
                        cmd.AddWithValue("@achieved", achieved);
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        // Any other provider first looks up a plan id and then updates by id.
                        // ExecuteScalar returns the first column of the first row, so this path
                        // updates at most one plan row, and none when no active plan exists.
                        string csel = @"update EmployeePlan set Achieved = coalesce(Achieved, 0) + @achieved where ID = @id";

                        cmd.CommandText = @"select ep.id
                        from EmployeePlan ep
                        inner join CRMPeriod cp on cp.Id = ep.CRMPeriodId
                        where cp.Active = 1
                        and ep.EmployeeId = " + employeeID.ToString();

                        object o = cmd.ExecuteScalar();
                        if (o != null && o != DBNull.Value)
                        {
                            cmd.CommandText = csel;

                            cmd.AddWithValue("@achieved", achieved);
                            cmd.AddWithValue("@id", (int)o);

                            cmd.ExecuteNonQuery();
                        }
                    }
                    // Commit runs on both paths, including when the lookup found no plan and
                    // nothing was written.
                    tm.Commit();
                }
            }
        }

        /// <summary>
        /// Returns the bills of one employee with Type 0, not cancelled, that no EmployeeTask row
        /// refers to, ordered by BillCustomID.
        /// </summary>
        public static DataTable GetCRMNotUsedBills(int employeeId, bool insertEmpty)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetCRMNotUsedBills"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
            {
                string csel = @"
select distinct b.id, b.BillCustomID, b.TotalTax
from bill b
left outer join employeetask et on et.billid = b.id
where et.id is null and b.employeeid = @eid and b.type = 0 and b.stornodate is null
order by BillCustomID
";
                cmd.CommandText = csel;
                cmd.AddWithValue("@eid", employeeId);


                DataTable schemaTable = new DataTable();
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    schemaTable.Load(reader);

                    // With insertEmpty, a new row with every column NULL is placed at index 0,
                    // ahead of the real bills.
                    if (insertEmpty)
                    {
                        DataRow dr = schemaTable.NewRow();
                        schemaTable.Rows.InsertAt(dr, 0);
                    }

                    reader.Close();
                }

                return schemaTable;
            }
        }
        }

        /// <summary>
        /// Returns a table with the distinct CompanyId values from the EmployeeTask rows of one
        /// employee.
        /// </summary>
        public static DataTable GetCustomerIdsByTaskByEmployee(int employeeId)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetCustomerIdsByTaskByEmployee"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
            {
                string csel = @"
select distinct CompanyId 
from EmployeeTask 
where EmployeeId = @eid
";
                cmd.CommandText = csel;
                cmd.AddWithValue("@eid", employeeId);


                DataTable schemaTable = new DataTable();
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    schemaTable.Load(reader);
                    reader.Close();
                }

                return schemaTable;
            }
        }
        }

        /// <summary>
        /// Returns the distinct names, in alphabetical order, of products that appear on at least
        /// one bill item where the Active column is 0.
        /// </summary>
        public static string[] GetDistinctNonActiveProductNames()
        {
            return DataAccessHelper.ExecuteDataTable(@"
select distinct p.Name 
from Bill b
inner join BillItem bi on b.ID = bi.BillID
inner join Product p on bi.ProductId = p.ID
where Active = 0 
order by name
").AsEnumerable().Select(x => x.Field<string>("Name")).ToArray();
        }

        /// <summary>
        /// Returns each product id that has at least one ProductStockItem row, once per id.
        /// </summary>
        public static int[] GetProductIdsFromStock()
        {
            return DataAccessHelper.ExecuteDataTable("select distinct productId from ProductStockItem").AsEnumerable().Select(x => x.Field<int>("productId")).ToArray();
        }

        /// <summary>
        /// Lists products whose MinStock is greater than the quantity still available from their
        /// stock items. supplierId 0 or above limits the delivery notes to that customer; a
        /// negative value means every supplier.
        /// </summary>
        public static DataTable GetMinimalStock(int supplierId)
        {
            // AvailableQuantity adds the AvailableQuantity of stock items whose type is not 2,
            // then subtracts the usage recorded on type-2 items of the same product and delivery
            // note. For example, items holding 5 and 3 with 2 used on a type-2 item give 6; with
            // MinStock 10, the product is listed.
            string sqlstr = @"
select 
x.ID, 
x.Name,
x.Stock,
sum(x.AvailableQuantity) as AvailableQuantity,
x.MinStock,
max(x.DeliveryDate) as DeliveryDate,
x.Code,
x.BarCode,
max(x.DeliveryNoteId) as DeliveryNoteId
from
(
	select 
		p.ID,
		p.Name,
		sum(coalesce(case when psi.type = 2 then 0 else psi.AvailableQuantity end,0)) - sum(coalesce(tmpUsage.quantity,0))  as AvailableQuantity,
		max(dn2.Created) as DeliveryDate,
        p.Stock,
        p.MinStock,
        p.Code,
        p.BarCode,
        max(dn2.Id) as DeliveryNoteId
	from
	ProductStockItem psi
	inner join Product p on p.ID = psi.ProductId
	inner join DeliveryNote dn on psi.DeliveryNoteId = dn.Id
    left join DeliveryNote dn2 on psi.DeliveryNoteId = dn2.Id and dn2.Type in (0) and dn2.Status = 1
    left outer join
	    (
		    select sum(tpsiu.Quantity) as quantity, productid, tpsi.deliveryNoteId
		    from productstockitemusage tpsiu
		    inner join productstockitem tpsi on tpsi.id = tpsiu.productstockitemid
            inner join DeliveryNote tdn on tpsi.DeliveryNoteId = tdn.Id 
		    where tpsi.type = 2 {1}
		    group by productid, tpsi.deliveryNoteId
	    ) tmpUsage on tmpUsage.productid = psi.productid and tmpUsage.deliveryNoteId = psi.deliveryNoteId
	where dn.Status = 1 and dn.Type in (0,2,3) {0}
	group by p.ID, p.Name, p.Stock, p.MinStock, p.Code, p.BarCode
) x
where x.MinStock > AvailableQuantity
group by x.ID, x.Name, x.Stock, x.MinStock, x.Code, x.BarCode
order by x.Name
";

            string strsuplier = "";
            string strsuppliertmpUsage = "";
            // {0} filters the stock items' delivery notes, and {1} filters the notes inside the
            // type-2 usage subquery, so both sides of the subtraction cover the same supplier.
            if (supplierId >= 0)
            {
                strsuplier = " and dn.CustomerId=" + supplierId.ToString();
                strsuppliertmpUsage = " and tdn.CustomerId=" + supplierId.ToString();
            }

            DataTable dt = DataAccessHelper.ExecuteDataTable(String.Format(sqlstr, strsuplier, strsuppliertmpUsage));

            return dt;
        }

        /// <summary>
        /// Values the current stock of each product at buy and sell prices. Quantities are worked
        /// out as in GetMinimalStock, and prices are averaged across the stock items, weighted by
        /// quantity.
        /// </summary>
        public static DataTable GetCurrentStockValue(int supplierId, string productRemark, int? productId)
        {
            // The inner query keeps one row per product and buy price, and the outer one combines
            // them. For example, 4 units at 10 and 6 at 15 give (40 + 90) / 10 = 13. When the
            // total quantity is 0, a plain average is used instead, so the query never divides by
            // zero.
            string sqlstr = @"
select 
x.ID, 
x.Name,
x.Stock,
sum(x.AvailableQuantity) as AvailableQuantity,
case when sum (x.AvailableQuantity) = 0 then avg(x.Price) else sum(x.Price * x.AvailableQuantity) / sum (x.AvailableQuantity) end as Price,
case when sum (x.AvailableQuantity) = 0 then avg(x.PriceTax) else sum(x.PriceTax * x.AvailableQuantity) / sum (x.AvailableQuantity) end as PriceTax,
case when sum (x.AvailableQuantity) = 0 then avg(x.sellPrice) else sum(x.sellPrice * x.AvailableQuantity) / sum (x.AvailableQuantity) end as sellPrice,
case when sum (x.AvailableQuantity) = 0 then avg(x.sellPriceTax) else sum(x.sellPriceTax * x.AvailableQuantity) / sum (x.AvailableQuantity) end as sellPriceTax,
sum(x.BuyValue) as BuyValue,
sum(x.BuyValueTax) as BuyValueTax,
sum(x.SellValue) as SellValue,
sum(x.SellValueTax) as SellValueTax,
max(x.DeliveryDate) as DeliveryDate,
x.Tax,
x.Code,
x.BarCode
from
(
	select 
		p.ID,
		p.Name,
		psi.Price,
		psi.PriceTax,
		p.sellPrice,
		p.sellPriceTax,
		sum(coalesce(case when psi.type = 2 then 0 else psi.AvailableQuantity end,0)) - sum(coalesce(tmpUsage.quantity,0))  as AvailableQuantity,
		coalesce(psi.Price, p.Buyprice) * (sum(coalesce(case when psi.type = 2 then 0 else psi.AvailableQuantity end,0)) - sum(coalesce(tmpUsage.quantity,0))) as BuyValue,
		coalesce(psi.PriceTax, p.Buyprice) * (sum(coalesce(case when psi.type = 2 then 0 else psi.AvailableQuantity end,0)) - sum(coalesce(tmpUsage.quantity,0))) as BuyValueTax,
		p.sellPrice * (sum(coalesce(case when psi.type = 2 then 0 else psi.AvailableQuantity end,0)) - sum(coalesce(tmpUsage.quantity,0))) as SellValue,
		p.sellPriceTax * (sum(coalesce(case when psi.type = 2 then 0 else psi.AvailableQuantity end,0)) - sum(coalesce(tmpUsage.quantity,0))) as SellValueTax,
		max(dn.Created) as DeliveryDate,
        p.Stock,
        p.Tax,
        p.Code,
        p.BarCode
	from
	ProductStockItem psi
	inner join Product p on p.ID = psi.ProductId
	inner join DeliveryNote dn on psi.DeliveryNoteId = dn.Id
    left outer join
	    (
		    select sum(tpsiu.Quantity) as quantity, productid, tpsi.deliveryNoteId
		    from productstockitemusage tpsiu
		    inner join productstockitem tpsi on tpsi.id = tpsiu.productstockitemid
            inner join DeliveryNote tdn on tpsi.DeliveryNoteId = tdn.Id 
		    where tpsi.type = 2 {1}
		    group by productid, tpsi.deliveryNoteId
	    ) tmpUsage on tmpUsage.productid = psi.productid and tmpUsage.deliveryNoteId = psi.deliveryNoteId
	where dn.Status = 1 and dn.Type in (0,2,3) {0}
	group by p.ID, p.Name, psi.Price, psi.PriceTax, p.sellPrice, p.sellPriceTax, p.Stock, p.Tax, p.Buyprice, p.Code, p.BarCode
) x
group by x.ID, x.Name, x.Stock, x.Tax, x.Code, x.BarCode
order by x.Name
";


            string strsuplier = "";
            string strsuppliertmpUsage = "";
            if (supplierId >= 0)
            {
                strsuplier = " and dn.CustomerId=" + supplierId.ToString();
                strsuppliertmpUsage = " and tdn.CustomerId=" + supplierId.ToString();
            }

            // "-1" switches the remark filter off. Any other value, with quotes doubled, must
            // equal p.remark exactly, and a null productRemark compares against the empty string.
            if (productRemark != "-1")
            {
                strsuplier = strsuplier + " and p.remark = '" + (productRemark ?? "").Replace("'", "''") + "'";
            }

            if (productId != null)
            {
                strsuplier = " and p.id =" + productId.Value.ToString();
                strsuppliertmpUsage = " and tpsi.productId =" + productId.Value.ToString();
            }


            DataTable dt = DataAccessHelper.ExecuteDataTable(String.Format(sqlstr, strsuplier, strsuppliertmpUsage));

            return dt;
        }

        /// <summary>
        /// vrne stanje na dan dt1
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="supplierId"></param>
        /// <param name="productRemark"></param>
        /// <param name="productId"></param>
        /// <returns></returns>
        public static DataTable GetStockValue(DateTime dt1, int supplierId, string productRemark, int? productId)
        {
            // Rebuilds the stock level at the end of the day dt1 for each stock item from its
            // original Quantity minus the usages recorded before the cut-off, then sums the items
            // per product. Prices are averaged across stock items weighted by quantity, as in
            // GetCurrentStockValue.
            string sqlstr = @"
select 
x.ID, 
x.Name,
sum(x.Stock) as Stock,
sum(x.AvailableQuantity) as AvailableQuantity,
case when sum (x.AvailableQuantity) = 0 then avg(x.Price) else sum(x.Price * x.AvailableQuantity) / sum (x.AvailableQuantity) end as Price,
case when sum (x.AvailableQuantity) = 0 then avg(x.PriceTax) else sum(x.PriceTax * x.AvailableQuantity) / sum (x.AvailableQuantity) end as PriceTax,
case when sum (x.AvailableQuantity) = 0 then avg(x.sellPrice) else sum(x.sellPrice * x.AvailableQuantity) / sum (x.AvailableQuantity) end as sellPrice,
case when sum (x.AvailableQuantity) = 0 then avg(x.sellPriceTax) else sum(x.sellPriceTax * x.AvailableQuantity) / sum (x.AvailableQuantity) end as sellPriceTax,
sum(x.BuyValue) as BuyValue,
sum(x.BuyValueTax) as BuyValueTax,
sum(x.SellValue) as SellValue,
sum(x.SellValueTax) as SellValueTax,
max(x.DeliveryDate) as DeliveryDate,
x.Tax,
x.Code,
x.BarCode
from
(
    select 
		p.ID,
		p.Name,
        p.Tax,
		coalesce(psi.Price, 0) as Price,
		coalesce(psi.PriceTax, 0) as PriceTax,
		p.sellPrice,
		p.sellPriceTax,
		(min(coalesce(psi.Quantity, 0)) - sum(case when psiu.Created < @dt1 then coalesce(psiu.Quantity, 0) else 0 end)) as AvailableQuantity,
		coalesce(psi.Price, 0) * (min(coalesce(psi.Quantity, 0)) - sum(case when psiu.Created < @dt1 then coalesce(psiu.Quantity, 0) else 0 end)) as BuyValue,
		coalesce(psi.PriceTax, 0) * (min(coalesce(psi.Quantity, 0)) - sum(case when psiu.Created < @dt1 then coalesce(psiu.Quantity, 0) else 0 end)) as BuyValueTax,
		p.sellPrice * (min(coalesce(psi.Quantity, 0)) - sum(case when psiu.Created < @dt1 then coalesce(psiu.Quantity, 0) else 0 end)) as SellValue,
		p.sellPriceTax * (min(coalesce(psi.Quantity, 0)) - sum(case when psiu.Created < @dt1 then coalesce(psiu.Quantity, 0) else 0 end)) as SellValueTax,
		max(dn.Created) as DeliveryDate,
        (min(coalesce(psi.Quantity, 0)) - sum(case when psiu.Created < @dt1 then coalesce(psiu.Quantity, 0) else 0 end)) as Stock,
        min(coalesce(psi.Quantity, 0)) as Quantity,
        sum(case when psiu.Created < @dt1 then coalesce(psiu.Quantity, 0) else 0 end) as UsedQuantity,
        p.Code,
        p.BarCode
	from
	ProductStockItem psi
	inner join Product p on p.ID = psi.ProductId
	inner join DeliveryNote dn on psi.DeliveryNoteId = dn.Id
	left outer join ProductStockItemUsage psiu on psiu.ProductStockItemId = psi.id
	where dn.Status = 1 and dn.Type in (0,2,3) and coalesce(SupplierDate, dn.Created) < @dt1 and coalesce(psi.TotalQuantityUsed, '20990101') > @dt1  {0}
	    and (psi.AvailableQuantity is not null or psi.Type = 2)
	group by p.ID, p.Name, psi.Price, psi.Id, psi.PriceTax, p.sellPrice, p.sellPriceTax, p.Stock, p.Tax, p.Code, p.BarCode
	) x
group by x.ID, x.Name, x.Tax, x.Code, x.BarCode
order by x.Name
";

            // Only one placeholder is used here, so the supplier and remark conditions are
            // combined into a single string applied to p and dn.
            string strsuppliertmpUsage = "";
            if (supplierId >= 0)
            {
                strsuppliertmpUsage = " and dn.CustomerId=" + supplierId.ToString();
            }

            if (productRemark != "-1")
            {
                strsuppliertmpUsage = strsuppliertmpUsage + " and p.remark = '" + (productRemark ?? "").Replace("'", "''") + "'";
            }

            if (productId != null)
            {
                strsuppliertmpUsage = " and p.id =" + productId.Value.ToString();
            }

            sqlstr = string.Format(sqlstr, strsuppliertmpUsage);

            using (TransactionManager tm = TransactionManager.GetManager("DataAccess.GetStockValue"))
            {
                using (IDbCommand cmd = tm.GetConnection().CreateCommand())
                {
                    cmd.CommandText = sqlstr;
                    // The cut-off is the midnight that starts the day after dt1, so every usage
                    // made during dt1 is included. Any time of day on dt1 gives the same result.
                    cmd.AddWithValue("@dt1", dt1.AddDays(1).Date);

                    DataTable schemaTable = new DataTable();
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        schemaTable.Load(reader);
                        reader.Close();
                    }

                    return schemaTable;
                }
            }
        }

        /// <summary>
        /// Returns each distinct non-NULL product remark twice, as id and as remark, sorted
        /// alphabetically.
        /// </summary>
        public static DataTable GetProductRemarks()
        {
            DataTable dt = DataAccessHelper.ExecuteDataTable(@"
     select distinct remark as id, remark 
     from Product 
     where remark is not null 
     order by remark
");
            return dt;
        }

        /// <summary>
        /// Counts inventories whose ProductStockUpdated is not 1; coalesce makes a NULL count as
        /// not updated.
        /// </summary>
        public static int GetOpenInventoryCnt()
        {
            object o = DataAccessHelper.ExecuteScalar(@"
     select count(*)
     from Inventory 
     where coalesce(ProductStockUpdated,0) <> 1
");
            // A null result and any type other than int or decimal both give 0.
            if (o == null)
                return 0;

            if (o is int)
            {
                return (int)o;
            }
            else if (o is decimal)
                return (int)(decimal)o;

            return 0;
        }
        /// <summary>
        /// Collects every customer id referenced by bills, calendar entries, delivery notes or RFID
        /// cards, as a dictionary whose key and value are both the id, so callers can test
        /// membership quickly.
        /// </summary>
        public static Dictionary<int, int> GetUsedCustomers()
        {
            // UNION removes duplicates across the four selects, which ToDictionary needs, because
            // it throws on a repeated key.
            Dictionary<int, int> dic = DataAccessHelper.ExecuteDataTable(@"
     select distinct Customerid from bill where Customerid is not null
union
select distinct Customerid from Calendar where Customerid is not null
union
select distinct Customerid from DeliveryNote where Customerid is not null
union
select distinct Customerid from RFIDCard where Customerid is not null
")
                                                               .AsEnumerable().ToDictionary(x => x.Field<int>(0), x => x.Field<int>(0));

            return dic;
        }

        /// <summary>
        /// Adds one EventLog row with the given type name, type id, document id and employee,
        /// stamped with the database server's current time, and commits it.
        /// </summary>
        public static void InsertEventLog(string typeDesc, int typeId, string documentId, int employeeId)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.InsertEventLog"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
                {
                    string csel = @"
    INSERT EventLog(TypeName,  TypeId,  DocumentId,  Created,  EmployeeId)
    VALUES(@TypeName, @TypeId, @DocumentId, getdate(), @EmployeeId) ";

                    cmd.AddWithValue("@TypeName", typeDesc);
                    cmd.AddWithValue("@TypeId", typeId);
                    cmd.AddWithValue("@DocumentId", documentId);
                    cmd.AddWithValue("@EmployeeId", employeeId);

                    cmd.CommandText = csel;
                    cmd.ExecuteNonQuery();
                    tm.Commit();
                }
            }
        }

        /// <summary>
        /// Returns true only when exactly one EventLog row has TypeId 0; no row, or two or more
        /// rows, gives false.
        /// </summary>
        public static bool HasLicensedRecordInDB()
        {
            int l =(int)DataAccessHelper.ExecuteScalar("select count(*) from EventLog where TypeId=0");
            return (l == 1);
        }
        /// <summary>
        /// Deletes every EventLog row with TypeId 0, but reports true only when exactly one row was
        /// removed.
        /// </summary>
        public static bool DeleteLicensedRecordInDB()
        {
            int l = DataAccessHelper.ExecuteNonQuery("delete EventLog where TypeId=0");
            return (l == 1);
        }

        /// <summary>
        /// Returns how many print log rows exist for the bill, which is the number of the latest
        /// print, or 0 when the bill was never printed.
        /// </summary>
        public static int GetMaxBillPrintNumber(int billId)
        {
            object o = DataAccessHelper.ExecuteScalar(@"
     select count(*) as PrintNo
     from BillPrintLog 
     where BillId = " + billId.ToString());

            if (o == null)
                return 0;

            if (o is int)
            {
                return (int)o;
            }
            else if (o is decimal)
                return (int)(decimal)o;

            return 0;
        }

        /// <summary>
        /// Records one more print of a bill, numbered one higher than the prints already logged,
        /// and returns the count from before the insert. For example, two earlier prints give a new
        /// PrintNo of 3 and a return value of 2.
        /// </summary>
        public static int InsertBillPrintLog(int billId, string desc, int employeeId)
        {
            int maxNo = 0;

            using (var tm = TransactionManager.GetManager("DataAccess.InsertBillPrintLog"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
            {
                try
                {
                    cmd.CommandText = @"
                     select count(*) as PrintNo
                     from BillPrintLog 
                     where BillId = " + billId.ToString();
                    // The count and the insert run on the same command and connection inside one
                    // manager, and the insert is committed right after.
                    maxNo = (int)cmd.ExecuteScalar();

                    string csel = @"
        INSERT BillPrintLog(billId,  PrintNo,  Description, Printed, PrintedByEmployeeId)
        VALUES(@billId, @printNo, @desc, getdate(), @employeeId) ";

                    cmd.AddWithValue("@billId", billId);
                    cmd.AddWithValue("@printNo", maxNo + 1);
                    cmd.AddWithValue("@desc", desc);
                    cmd.AddWithValue("@employeeId", employeeId);

                    cmd.CommandText = csel;
                    cmd.ExecuteNonQuery();
                    tm.Commit();
                    return maxNo;

                }
                catch (Exception ex)
                {
                    // Any failure is logged and the count read so far is returned: 0 if the count
                    // query itself failed, otherwise the earlier count without the new row.
                    DataAccess.log.Error("InsertBillPrintLog:", ex);
                    return maxNo;
                }
            }
        }
        }

        /// <summary>
        /// Returns print log rows with bill number and employee details, filtered either by exact
        /// bill number or by print time. The rows are ordered by print log id.
        /// </summary>
        public static DataTable GetBillPrintLog(string billCustomId, DateTime dtFrom, DateTime dtTo)
        {
            using (var tm = TransactionManager.GetManager("DataAccess.GetBillPrintLog"))
            {
                using (var cmd = tm.GetConnection().CreateCommand())
            {
                try
                {
                    cmd.CommandText = @"
select bpl.Id, BillId, b.BillCustomID, bpl.PrintNo, Description, Printed, PrintedByEmployeeId, e.Name + ' ' + e.Surname as eName, e.TaxNumber 
from BillPrintLog bpl
left outer join Employee e on bpl.PrintedByEmployeeId = e.ID
left outer join Bill b on b.ID = bpl.BillId
";
                    // A blank or whitespace billCustomId selects by time, with BETWEEN including
                    // both ends. A non-blank value selects by bill number and ignores the dates.
                    if (string.IsNullOrWhiteSpace(billCustomId))
                    {
                        cmd.CommandText += "where Printed between @dtFrom and @dtTo";
                        cmd.AddWithValue("@dtFrom", dtFrom);
                        cmd.AddWithValue("@dtTo", dtTo);
                    }
                    else
                    {
                        cmd.CommandText += "where b.BillCustomID = @billCustomId";
                        cmd.AddWithValue("@billCustomId", billCustomId);
                    }
                    cmd.CommandText += " order by bpl.id";

                    DataTable dt = new DataTable();
                    using (var reader = cmd.ExecuteReader())
                    {
                        dt.Load(reader);
                        reader.Close();
                    }

                    return dt;
                }
                catch (Exception ex)
                {
                    DataAccess.log.Error("GetBillPrintLog:", ex);
                }
                // This is reached only after an exception has been logged, so callers get null
                // instead of an empty table.
                return null;
            }
        }
        }

        /// <summary>
        /// Reports whether any bill has a SentToGov value. The query returns a single 1 when one
        /// exists and no row otherwise, and no row counts as false.
        /// </summary>
        public static bool AnyFiscalBill()
        {
            object o = DataAccessHelper.ExecuteScalar(@"select top(1) 1 from bill where exists(select top(1) id from Bill where senttogov is not null)");

            if (o == DBNull.Value || o == null)
                return false;

            return ((int)o) > 0;
        }

        /// <summary>
        /// Returns the ids of bills marked for sending (SentToGovReq not 0 or NULL) that have a
        /// sequence id but no SentToGov value yet.
        /// </summary>
        public static List<int> GetUnsentBillIds(string businessPremiseId)
        {
            string s = @"select id from Bill where SentToGov is null and coalesce(SentToGovReq, 0) != 0 and sequenceId is not null ";

            // A blank premise id means all premises; otherwise the id, with quotes doubled, must
            // match BusinessPremiseId exactly.
            if (!string.IsNullOrWhiteSpace(businessPremiseId))
            {
                s += string.Format(" and BusinessPremiseId = '{0}'", businessPremiseId.Replace("'", "''"));
            }

            return DataAccessHelper.ExecuteDataTable(s).AsEnumerable().Select(x => x.Field<int>("Id")).ToList();
        }

        /// <summary>
        /// Returns the creation time of the oldest bill that still waits to be sent, using the same
        /// conditions as GetUnsentBillIds for all premises plus a fixed earliest creation date.
        /// Returns null when there is none.
        /// </summary>
        public static DateTime? GetOldestUnsentBill()
        {
            object o = DataAccessHelper.ExecuteScalar(@"select min(Created) from Bill where SentToGov is null and coalesce(SentToGovReq, 0) != 0 and sequenceId is not null and Created >= '20160101' ");

            if (o == DBNull.Value || o == null)
                return null;

            return (DateTime)o;
        }

        /// <summary>
        /// Returns the ids of all bills whose PrevBillId equals the given id; the list is empty
        /// when none refer to it.
        /// </summary>
        public static List<int> GetBillIdByPreBillId(int preBillId)
        {
            return DataAccessHelper.ExecuteDataTable(string.Format(@"select id from Bill where PrevBillId = {0}", preBillId)).AsEnumerable().Select(x => x.Field<int>("Id")).ToList();
        }

        /// <summary>
        /// Returns the BillSource rows of one bill, joined to their source bills, ordered by
        /// SourceType and then source bill id.
        /// </summary>
        public static DataRow[] GetSourceBills(int billId)
        {
            // Format arguments {1} to {4} fill the labels for source types 7, 9, 10 and 13. Any
            // other type gets an empty label. The returned rows stay attached to the DataTable
            // they were read into.
            return DataAccessHelper.ExecuteDataTable(string.Format(@"select bs.Id, bs.BillId, bs.SourceType, 
                  case 
                     when bs.SourceType = 7 then '{1}' 
                     when bs.SourceType = 9 then '{2}' 
                     when bs.SourceType = 10 then '{3}' 
                     when bs.SourceType = 13 then '{4}' 
                     else '' 
                  end as SourceTypeDesc,
                  bs.SourceBillId, b.BillCustomID, b.Type 
                  from BillSource bs 
                  inner join Bill b on b.ID = bs.SourceBillId
                  where bs.BillId = {0}
                  order by bs.SourceType, bs.SourceBillId ", billId, "D", "Z", "Pr", "Po")).AsEnumerable().ToArray();
        }
    }
}
