/*
 * Stores and reads, through Dapper on a DB2 connection, the application's claims, claim packages,
 * registries, system users and their access rights, organizations, divisions, region and raion
 * pickers, and the CLDI division tree. The connection is opened lazily and shared through Conn.
 * Public methods that change data take Conn, begin a transaction and call private helpers that
 * receive that connection and transaction. Those helpers write a snapshot of the acting user and
 * the affected data as XML into a matching history table, and Commit runs only after every helper
 * returned true; an early false return or an exception leaves the using block without Commit. Most
 * statements bind positional ? markers from anonymous objects whose properties are declared in
 * marker order, while the filter helpers at the end build SQL text that callers splice in with
 * String.Format or Replace. Several picker queries have DB2 assemble an optgroups XML document
 * that is returned as an XmlDocument.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Dapper;
using JetBrains.Annotations;
using NLog;
using UniversalQuery.Data.Entities;
using UniversalQuery.Data.Entities.Application;
using UniversalQuery.Data.Entities.CLDI;
using UniversalQuery.Data.Entities.History;
using UniversalQuery.Data.Entities.Registry;
using UniversalQuery.Framework;



namespace UniversalQuery.Data
{
    /// <summary>
    /// Implements IStorageData and IDisposable around one logger, one DB2Manager that creates
    /// connections, and the single cached connection that every method reaches through Conn.
    /// </summary>
    public sealed class DB2StorageData : IStorageData, IDisposable
    {
        /// <summary>
        /// Prefix put in front of trace messages from this class, as in the cache-hit message of
        /// GetClaimZip.
        /// </summary>
        private const string CurrentClassName = "[DB2StorageData] ";

        /// <summary>
        /// Set by Dispose(bool) so that a second Dispose call, or the finalizer after an explicit
        /// Dispose, does nothing more.
        /// </summary>
        private bool _disposed;
        private readonly Logger _log;
        /// <summary>
        /// Connection factory built in the constructor from the connection string; no connection is
        /// opened until Conn is first read.
        /// </summary>
        private readonly DB2Manager _db2Manager;

        /// <summary>
        /// Connection cached between calls: null until the first Conn read and again after
        /// disposal, and replaced only inside Conn.
        /// </summary>
        private IDbConnection _connection;

        public Logger GetLogger()
        {
            return _log;
        }


        /// <summary>
        /// Both arguments are required and a null throws ArgumentNullException before anything is
        /// created; the connection string is handed to DB2Manager unchanged.
        /// </summary>
        public DB2StorageData(Logger log, string connectionString)
        {
            if (log == null) throw new ArgumentNullException("log");
            if (connectionString == null) throw new ArgumentNullException("connectionString");
            _log = log;
            _db2Manager = new DB2Manager(_log, connectionString);
        }

        /// <summary>
        /// Runs only when Dispose() was not called, because Dispose() suppresses finalization of
        /// this object.
        /// </summary>
        ~DB2StorageData()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases the cached connection and clears the field; the _disposed check makes any later
        /// call return at once.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_disposed) return;
            if (_connection != null) _connection.Dispose();
            _connection = null;
            _disposed = true;
        }

        /// <summary>
        /// Guards creation and replacement of _connection, so two threads reading Conn at the same
        /// time do not both open a connection.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Returns the shared connection, opening one on first use and opening a new one when the
        /// cached connection is Closed or Broken; any other state, such as Open, reuses the cached
        /// object. Transactional methods read Conn once into a local, so the transaction and all of
        /// its statements use the same connection object.
        /// </summary>
        public IDbConnection Conn
        {
            get
            {
                lock (_lock)
                {
                    if (_connection == null)
                    {
                        _connection = _db2Manager.GetConnection();
                    }
                    else
                    {
                        switch (_connection.State)
                        {
                            case ConnectionState.Closed:
                            case ConnectionState.Broken:
                                _connection = _db2Manager.GetConnection();
                                break;
                        }
                    }
                    return _connection;
                }
            }
        }

        /// <summary>
        /// Runs a query without parameters and buffers every row into a list; the watchdog scope
        /// receives the query text.
        /// </summary>
        public IList<T> QueryObjects<T>(string query)
        {
            using (var wd = _log.LogWatchDog(new { Query = query }))
                return Conn.Query<T>(query).AsList();
        }

        /// <summary>
        /// Same as the overload above, with paramObject bound to the query's markers; the list is
        /// empty when no row matches.
        /// </summary>
        public IList<T> QueryObjects<T>(string query, object paramObject)
        {
            using (var wd = _log.LogWatchDog(new { Query = query, Param = paramObject }))
                return Conn.Query<T>(query, paramObject).AsList();
        }

        /// <summary>
        /// templateObject is never read. It exists only so that T can be inferred from an instance,
        /// which lets callers map rows onto an anonymous type they cannot name: passing new { body
        /// = default(XmlDocument) } makes T that anonymous type, and the body column fills its body
        /// property.
        /// </summary>
        public IList<T> QueryObjects<T>(string query, T templateObject)
        {
            return QueryObjects<T>(query);
        }

        /// <summary>
        /// Parameterised variant of the template overload. GetReRa and GetClaimTypes call it with
        /// an anonymous template, so their single body column is typed as XmlDocument.
        /// </summary>
        public IList<T> QueryObjects<T>(string query, object paramObject, T templateObject)
        {
            return QueryObjects<T>(query, paramObject);
        }

        #region IDisposable


        /// <summary>
        /// Disposes the connection and then suppresses the finalizer, since nothing is left for it
        /// to release.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Hands a claim's status row to change.Owner and bumps VERSION, using VERSION as an
        /// optimistic lock: the WHERE clause matches only while the stored version still equals
        /// change.Version. The CLAIM_STATUS row is found through the SNILS of the CLAIM_ENTRY with
        /// the given ID, together with the type and method code. Returns false unless exactly one
        /// row changed; with change.Version 3 and a stored VERSION of 4, for example, no row
        /// matches and ChangeClaim stops without committing.
        /// </summary>
        private bool MoveClaimInternal(IDbConnection cn, IDbTransaction tn, ChangeStatementState change)
        {
            // When NextReRa is set, REG and RAI assignments are spliced in after OWNER; otherwise
            // {0} becomes empty and the region and raion of the status row stay as they are.
            var query = String.Format(
                @"UPDATE CLAIM_STATUS 
  SET 
       VERSION = VERSION + 1
      , OWNER=?
      {0}
WHERE SNILS IN (SELECT SNILS FROM CLAIM_ENTRY WHERE ID = ? FETCH FIRST 1 ROWS ONLY) AND VERSION = ? AND CLAIM_TYPE=? AND CLAIM_METHOD_CODE=?", change.NextReRa == null ? "" : ", REG=? , RAI=?");

            // Each anonymous object declares its properties in the order of the ? markers of the
            // matching query text: OWNER, then REG and RAI when present, then ID, VERSION,
            // CLAIM_TYPE and CLAIM_METHOD_CODE. The cast to object lets both branches of the
            // conditional share one type.
            object param = (change.NextReRa == null)
                ? (object)new { Owner = change.Owner.ID, ID = change.ID, Version = change.Version, Type = change.Type, Code = change.Code }
                : new { Owner = change.Owner.ID, REG = change.NextReRa.Region, RAI = change.NextReRa.Raion, ID = change.ID, Version = change.Version, Type = change.Type, Code = change.Code };

            using (var wd = _log.LogWatchDog(new { Change = change, Query = query, Parameters = param }))
            {
                return 1 == cn.Execute(query, param, tn);
            }
        }

        /// <summary>
        /// Writes the claim entry's new status and, when a response file is supplied, replaces its
        /// CLAIM_RESPONSE row. A null NextStatus means there is nothing to change and counts as
        /// success, so ChangeClaim goes on to its next step.
        /// </summary>
        private bool ChangeClaimStatusInternal(IDbConnection cn, IDbTransaction tn, ChangeStatementState change)
        {
            if (change.NextStatus == null) return true;

            string query;
            object param;

            // Three shapes of UPDATE. If comments or marks are present and Comments holds the
            // LeaveComment value, marks are written and COMMENTS is left untouched. If comments or
            // marks are present otherwise, both are written. If neither is present, only STATUS is
            // written.
            if (!String.IsNullOrEmpty(change.NextStatus.Comments) || !String.IsNullOrEmpty(change.NextStatus.Mark))
            {
                // LeaveComment is compared with Comments, not with Mark, so a change that carries
                // only marks and null comments takes the else branch and also writes COMMENTS, as
                // null.
                if (ChangeStatementState.LeaveComment.Equals(change.NextStatus.Comments))
                {
                    query = String.Format(
                        @"UPDATE CLAIM_ENTRY 
  SET 
    STATUS=?
    {0}
WHERE ID=? AND CLAIM_TYPE=? AND CLAIM_METHOD_CODE=?", ", DOCUMENT_MARKS=?");
                    param = new { Status = change.NextStatus.StatusInt, Marks = change.NextStatus.Mark, ID = change.ID, Type = change.Type, Code = change.Code };
                }
                else
                {
                    query = String.Format(
                        @"UPDATE CLAIM_ENTRY 
  SET 
    STATUS=?
    {0}
WHERE ID=? AND CLAIM_TYPE=? AND CLAIM_METHOD_CODE=?", ", DOCUMENT_MARKS=?, COMMENTS=?");
                    param = new { Status = change.NextStatus.StatusInt, Marks = change.NextStatus.Mark, Comments = change.NextStatus.Comments, ID = change.ID, Type = change.Type, Code = change.Code };
                }

            }
            else
            {
                query = String.Format(
                    @"UPDATE CLAIM_ENTRY 
  SET 
    STATUS=?
    {0}
WHERE ID=? AND CLAIM_TYPE=? AND CLAIM_METHOD_CODE=?", "");
                param = new { Status = change.NextStatus.StatusInt, ID = change.ID, Type = change.Type, Code = change.Code };
            }

            using (var wd = _log.LogWatchDog(new { Change = change, Query = query, Parameters = param }))
            {
                // The status UPDATE must hit exactly one CLAIM_ENTRY row with the given ID, type
                // and method code; otherwise the response is not touched and false is returned.
                if (1 != cn.Execute(query, param, tn))
                {
                    return false;
                }
            }

            // A non-null Buffer replaces the stored response. The old row is deleted first,
            // without checking its row count because there may be none, and then one new row is
            // inserted with OUTPUT set to the current timestamp and STATUS set to 1.
            if (change.NextStatus.Buffer != null)
            {
                query = "DELETE FROM CLAIM_RESPONSE WHERE ID=?";
                param = new { ID = change.ID };
                using (var wd = _log.LogWatchDog(new { Change = change, Query = query, Parameters = param }))
                {
                    cn.Execute(query, param, tn);
                }

                param = new { ID = change.ID, FileName = change.NextStatus.FileName, Body = change.NextStatus.Buffer, Md5 = change.NextStatus.Md5 };
                const string insertQuery =
                    @"INSERT INTO CLAIM_RESPONSE(ID, OUTPUT, STATUS, FILENAME, DATA, MD5) 
                        VALUES(?, CURRENT TIMESTAMP, 1, ?, ?, ?)";
                using (var wd = _log.LogWatchDog(new { Change = change, Query = insertQuery, Parameters = param }))
                {
                    if (1 != cn.Execute(insertQuery, param, tn))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the SENDED flag from a nullable bool, storing 1 for true and 0 for false; null
        /// skips the update and counts as success.
        /// </summary>
        private bool ChangeSendedInternal(IDbConnection cn, IDbTransaction tn, ChangeStatementState change)
        {
            if (change.Sended == null) return true;

            var param = new { Sended = change.Sended.Value ? 1 : 0, ID = change.ID, Type = change.Type, Code = change.Code };
            const string query =
                @"UPDATE CLAIM_ENTRY 
  SET 
    SENDED=?
WHERE ID=? AND CLAIM_TYPE=? AND CLAIM_METHOD_CODE=?";
            using (var wd = _log.LogWatchDog(new { Change = change, Query = query, Parameters = param }))
            {
                return 1 == cn.Execute(query, param, tn);
            }
        }

        /// <summary>
        /// Copies ResponseStatus, cast to int, into the STATUS column of the CLAIM_LIST row that
        /// shares the claim's ID, type and code; null skips the step.
        /// </summary>
        private bool ChangeZipInternal(IDbConnection cn, IDbTransaction tn, ChangeStatementState change)
        {
            if (change.ResponseStatus == null) return true;

            var param = new { Status = (int)change.ResponseStatus.Value, ID = change.ID, Type = change.Type, Code = change.Code };
            const string query =
                @"UPDATE CLAIM_LIST 
  SET 
    STATUS=?
WHERE ID=? AND CLAIM_TYPE=? AND CLAIM_METHOD_CODE=?";
            using (var wd = _log.LogWatchDog(new { Change = change, Query = query, Parameters = param }))
            {
                return 1 == cn.Execute(query, param, tn);
            }
        }

        /// <summary>
        /// Replaces the attached file name, body and MD5 of the claim entry when AttachedFile is
        /// set. Returns true without touching the database when AttachedFile is null, and otherwise
        /// only when one row was updated.
        /// </summary>
        private bool ChangeFileContentsInternal(IDbConnection cn, IDbTransaction tn, ChangeStatementState change)
        {
            if (change.AttachedFile == null) return true;

            var param = new { FileName = change.AttachedFile.FileName, Body = change.AttachedFile.Body, Md5 = change.AttachedFile.Md5Bytes, ID = change.ID, Type = change.Type, Code = change.Code };
            const string query =
                @"UPDATE CLAIM_ENTRY 
  SET 
	FILE_CONTENTS_FILENAME=?
    , FILE_CONTENTS=?
	, FILE_CONTENTS_MD5=?
WHERE ID=? AND CLAIM_TYPE=? AND CLAIM_METHOD_CODE=?";
            using (var wd = _log.LogWatchDog(new { Change = change, Query = query, Parameters = param }))
            {
                return 1 == cn.Execute(query, param, tn);
            }
        }

        /// <summary>
        /// Builds the CLAIM_HISTORY snapshot for a ChangeStatementState: the acting owner with its
        /// access list, read inside the same transaction, and the change converted to
        /// StatementStateHistory.
        /// </summary>
        private bool _StoreHistory(IDbConnection cn, IDbTransaction tn, ChangeStatementState change,
            HistoryEnum action)
        {
            var owner = change.Owner.ToHistory();
            owner.Access = GetAccess(cn, tn, owner.ID);

            var changes = change.ToHistory();

            return _StoreHistory(cn, tn, owner, changes, action);
        }

        /// <summary>
        /// Writes one CLAIM_HISTORY row. The owner and the change are stored twice: once serialized
        /// whole as XML in SYSUSER and BODY, and once as separate columns (login, names, division,
        /// next region and raion, version, current and next state). ACTION holds the enum name,
        /// such as UPDATE, and the result is true only for exactly one inserted row.
        /// </summary>
        private bool _StoreHistory(IDbConnection cn, IDbTransaction tn, SysUserHistory owner, StatementStateHistory changes, HistoryEnum action)
        {
            var historyOwner = ToXmlDocument(owner);
            var historyChanges = ToXmlDocument(changes);
            const string query =
                @"INSERT INTO CLAIM_HISTORY(ID, SYSUSER_ID, SYSUSER, BODY, ACTION
							, SYSUSER_Login, SYSUSER_FirstName, SYSUSER_LastName, SYSUSER_MiddleName, SYSUSER_Division 
							, BODY_NEXTREGION, BODY_NEXTRAION, BODY_VERSION, BODY_CURRENTSTATE, BODY_NEXTSTATE) 
					 VALUES(?, ?, ?, ?, ?
							, ?, ?, ?, ?, ?
							, ?, ?, ?, ?, ?)";
            var param = new
            {
                ID = changes.ID,
                SYSUSER_ID = owner.ID,
                SYSUSER = historyOwner,
                BODY = historyChanges,
                ACTION = action.ToString(),
                SYSUSER_Login = owner.Login,
                SYSUSER_FirstName = owner.FirstName,
                SYSUSER_LastName = owner.LastName,
                SYSUSER_MiddleName = owner.MiddleName,
                SYSUSER_Division = owner.Division,
                BODY_NEXTREGION = changes.NextRegion,
                BODY_NEXTRAION = changes.NextRaion,
                BODY_VERSION = changes.Version,
                BODY_CURRENTSTATE = changes.CurrentState,
                BODY_NEXTSTATE = changes.NextState
            };
            using (var wd = _log.LogWatchDog(new { Query = query, Parameters = param }))
            {
                return 1 == cn.Execute(query, param, tn);
            }
        }

        /// <summary>
        /// Reads a claim's current state as a StatementStateHistory, used as the before-image when
        /// a claim is delivered or deleted. CLAIM_LIST drives the query and the other tables are
        /// LEFT JOINed, so a list row with no entry, status or response still yields one row with
        /// nulls. nvl and EMPTY_BLOB give the blob columns an empty value instead of null, and
        /// VERSION falls back to 0. First throws when no CLAIM_LIST row has the ID.
        /// </summary>
        public StatementStateHistory GetStatementStateHistory(IDbConnection cn, IDbTransaction tn, long id)
        {
            const string query =
                @"SELECT 
l.ID
, l.CLAIM_TYPE AS Type
, l.CLAIM_METHOD_CODE AS Code
, CASE WHEN e.BODY IS NULL THEN EMPTY_BLOB() ELSE CAST(XML2CLOB(e.Body) AS BLOB(104857600)) END AS Body
, nvl(s.VERSION, 0) AS VERSION
, e.STATUS AS CurrentState
, e.COMMENTS AS Comments
, e.DOCUMENT_MARKS AS Mark
, rp.FILENAME AS FileName
, nvl(rp.DATA, EMPTY_BLOB()) AS Buffer
, rp.MD5 AS Md5

, e.SENDED Sended
, e.SENDED_TYPE AS SendedType
, e.SENDED_ERROR_CODE AS SendedErrCode
, e.SENDED_ERROR_MSG AS SendedErrMsg

, l.STATUS AS ResponseStatus

, e.FILE_CONTENTS_FILENAME AS AttachedFileName
, nvl(e.FILE_CONTENTS, EMPTY_BLOB()) AS AttachedBody
, nvl(e.FILE_CONTENTS_MD5, '') AS AttachedMd5Bytes


FROM CLAIM_LIST l
    LEFT JOIN CLAIM_ENTRY e ON e.ID = l.ID
    LEFT JOIN CLAIM_STATUS s ON s.CLAIM_TYPE = e.CLAIM_TYPE AND s.CLAIM_METHOD_CODE = e.CLAIM_METHOD_CODE AND s.SNILS = e.SNILS
    LEFT JOIN CLAIM_RESPONSE rp ON rp.ID = e.ID
WHERE l.ID=?";
            var param = new { ID = id };
            using (var wd = _log.LogWatchDog(new { Query = query, Parameters = param }))
                return cn.Query<StatementStateHistory>(query, param, tn).First();
        }
        #endregion

        #region ChangeStatus

        /// <summary>
        /// Applies a ChangeStatementState in one transaction, in a fixed order: move with version
        /// check, status and response, SENDED flag, list status, attached file, then the history
        /// row. When a step returns false the method returns false at once and leaves the using
        /// block without Commit, so none of the earlier updates is committed. Steps whose part of
        /// the change is null report success, so a change that sets only Sended writes
        /// CLAIM_STATUS, CLAIM_ENTRY.SENDED and CLAIM_HISTORY.
        /// </summary>
        public bool ChangeClaim(ChangeStatementState change)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                // The move runs first because its version check is what rejects a stale change
                // before any other table is written.
                if (!MoveClaimInternal(cn, tn, change))
                    return false;

                if (!ChangeClaimStatusInternal(cn, tn, change))
                    return false;

                if (!ChangeSendedInternal(cn, tn, change))
                    return false;

                if (!ChangeZipInternal(cn, tn, change))
                    return false;

                if (!ChangeFileContentsInternal(cn, tn, change))
                    return false;

                if (!_StoreHistory(cn, tn, change, HistoryEnum.UPDATE))
                    return false;

                tn.Commit();
            }
            return true;
        }
        #endregion

        #region SysUsers

        /// <summary>
        /// Lists enabled administrators ordered by division and name. ISOBSOLETEDIVISION is 1 when
        /// the LEFT JOIN finds no DIVISION row for the user's DIVISION code, leaving d.CODE null.
        /// </summary>
        public SysUserData[] GetAdmins()
        {
            const string query =
@"SELECT 
    u.ID, 
	u.LOGIN, 
	CASE WHEN d.CODE IS NULL THEN 1 ELSE 0 END ISOBSOLETEDIVISION,
	u.DIVISION, 
	u.DISABLED, 
	u.IS_ADMIN IsAdmin, u.IS_HEAD IsLeader, u.IS_TEAM_LEADER IsTeamLeader, u.IS_EMP IsEmployee,
    u.FNAME FirstName, u.LNAME LastName, u.MNAME MiddleName, u.PHONE, u.EMAIL, u.POSITION 
FROM SYSUSER u 
LEFT JOIN DIVISION d on d.CODE=u.DIVISION
WHERE u.IS_ADMIN = 1 AND u.DISABLED = 0
ORDER BY u.DIVISION, u.LNAME, u.FNAME, u.MNAME";
            using (var wd = _log.LogWatchDog(new { Query = query }))
                return Conn.Query<SysUserData>(query).ToArray();
        }

        /// <summary>
        /// Lists users limited by three SQL fragments: the divisions the owner may see, the
        /// disabled flag and an explicit division. The @ names are text markers replaced before
        /// execution, not bound parameters, so the query runs without a parameter object. For an
        /// admin owner with disabled false and division null, the WHERE clause becomes ( 0=0 ) AND
        /// ( u.DISABLED=0 ) AND ( (1=1) ).
        /// </summary>
        public SysUserData[] GetManyUsers(SysUserData owner, bool? disabled, long? division)
        {
            var query = @"SELECT 
    u.ID,
	u.LOGIN,
	CASE WHEN d.CODE IS NULL THEN 1 ELSE 0 END ISOBSOLETEDIVISION,
	u.DIVISION,
	u.DISABLED, 
	u.IS_ADMIN IsAdmin, u.IS_HEAD IsLeader, u.IS_TEAM_LEADER IsTeamLeader, u.IS_EMP IsEmployee,
    u.FNAME FirstName, u.LNAME LastName, u.MNAME MiddleName, u.PHONE, u.EMAIL, u.POSITION 
FROM SYSUSER u 
LEFT JOIN DIVISION d on d.CODE=u.DIVISION
WHERE ( @DIVISION ) AND ( @DISABLED ) AND ( @DivisionFilter )
ORDER BY u.DIVISION, u.LNAME, u.FNAME, u.MNAME";

            // String.Replace is case-sensitive, so replacing @DIVISION here leaves the mixed-case
            // @DivisionFilter marker intact for the third Replace.
            query = query.Replace("@DIVISION", InOwnerDivisionsFilter(owner, "u.DIVISION"));
            query = query.Replace("@DISABLED", DisabledFilter(disabled, "u.DISABLED"));
            query = query.Replace("@DivisionFilter", WhereDivisionFilter(owner, division, "u.DIVISION"));
            
            using (var wd = _log.LogWatchDog(new { Filter = new {Who = owner, Disabled = disabled}, Query = query}))
                return Conn.Query<SysUserData>(query).ToArray();
        }

        /// <summary>
        /// Finds a user by login. The argument is cast, trimmed and upper-cased in SQL before the
        /// comparison, so ' abc ' matches a stored LOGIN of 'ABC'. Returns null when no row
        /// matches.
        /// </summary>
        public SysUserData GetUserByLogin(string name)
        {
            const string query = "SELECT \r\n    u.ID, \r\n\tu.LOGIN, \r\n\tCASE WHEN d.CODE IS NULL THEN 1 ELSE 0 END ISOBSOLETEDIVISION,\r\n\tu.DIVISION, \r\n\tu.DISABLED, \r\n\tu.IS_ADMIN IsAdmin, u.IS_HEAD IsLeader, u.IS_TEAM_LEADER IsTeamLeader, u.IS_EMP IsEmployee,\r\n    u.FNAME FirstName, u.LNAME LastName, u.MNAME MiddleName, u.PHONE, u.EMAIL, u.POSITION \r\nFROM SYSUSER u \r\nLEFT JOIN DIVISION d on d.CODE=u.DIVISION\r\nWHERE u.LOGIN = UPPER(TRIM(CAST(? as vargraphic(128))))\r\nFETCH FIRST 1 ROWS ONLY";

            var param = new { v = name };
            using (var wd = _log.LogWatchDog(new { Query = query, Param = param }))
                return Conn.Query<SysUserData>(query, param).FirstOrDefault();
        }

        /// <summary>
        /// Loads one user by ID inside the caller's transaction; returns null when the ID is
        /// unknown.
        /// </summary>
        private SysUserData GetUser(IDbConnection cn, IDbTransaction tn, long id)
        {
            const string query =
@"SELECT 
    u.ID, 
	u.LOGIN, 
	CASE WHEN d.CODE IS NULL THEN 1 ELSE 0 END ISOBSOLETEDIVISION,
	u.DIVISION, 
	u.DISABLED, 
	u.IS_ADMIN IsAdmin, u.IS_HEAD IsLeader, u.IS_TEAM_LEADER IsTeamLeader, u.IS_EMP IsEmployee,
    u.FNAME FirstName, u.LNAME LastName, u.MNAME MiddleName, u.PHONE, u.EMAIL, u.POSITION 
FROM SYSUSER u
LEFT JOIN DIVISION d on d.CODE=u.DIVISION
WHERE u.ID = ?
FETCH FIRST 1 ROWS ONLY";
            var param = new { n = id };
            using (var wd = _log.LogWatchDog(new { Query = query, Parameters = param }))
                return cn.Query<SysUserData>(query, param, tn).FirstOrDefault();
        }

        /// <summary>
        /// Opens a transaction only to reuse the transactional overload; the row is returned and
        /// the transaction is disposed without Commit.
        /// </summary>
        public SysUserData GetUser(long id)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                return GetUser(cn, tn, id);
            }
        }
        #endregion

        #region SysUsers stored

        /// <summary>
        /// Writes a SYSUSER_HISTORY row for a change to a user. Both the acting user and the
        /// changed user are serialized with their access lists as those lists stand in the
        /// transaction at call time. Store calls this before its UPDATE, while Add calls it after
        /// the INSERT so that data.ID is already set.
        /// </summary>
        private bool _StoreHistory(IDbConnection cn, IDbTransaction tn, SysUserData sysUser, SysUserData data, HistoryEnum action)
        {
            var owner = sysUser.ToHistory();
            owner.Access = GetAccess(cn, tn, owner.ID);

            var changes = data.ToHistory();
            changes.Access = GetAccess(cn, tn, data.ID);

            var ownerHistory = ToXmlDocument(owner);
            var changeHistory = ToXmlDocument(changes);
            const string query = "INSERT INTO SYSUSER_HISTORY(ID, SYSUSER_ID, SYSUSER, BODY, ACTION) VALUES(?, ?, ?, ?, ?)";
            var param = new { ID = data.ID, SYSUSER_ID = sysUser.ID, SYSUSER = ownerHistory, BODY = changeHistory, ACTION = action.ToString() };
            using (var wd = _log.LogWatchDog(new { Query = query, Parameters = param }))
                return 1 == cn.Execute(query, param, tn);
        }

        /// <summary>
        /// Inserts a user and returns the generated ID in one statement: SELECT ID FROM NEW TABLE
        /// wraps the INSERT and reads back the inserted row. Boolean flags are stored as 1 or 0
        /// through ToField.
        /// </summary>
        private long Add(IDbConnection cn, IDbTransaction tn, SysUserData data)
        {
            const string query =
@"SELECT ID FROM NEW TABLE (
INSERT INTO SYSUSER(LOGIN, DIVISION, DISABLED, IS_ADMIN, IS_HEAD, IS_TEAM_LEADER, IS_EMP, FNAME, LNAME, MNAME, PHONE, EMAIL, POSITION)
VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?)
)";
            var param = new
            {
                Login = data.Login,
                DIVISION = data.Division,
                DISABLED = ToField(data.Disabled),
                IS_ADMIN = ToField(data.IsAdmin),
	            IS_HEAD = ToField(data.IsLeader),
	            IS_TEAM_LEADER = ToField(data.IsTeamLeader),
	            IS_EMP = ToField(data.IsEmployee),
	            FNAME = data.FirstName,
	            LNAME = data.LastName,
	            MNAME = data.MiddleName,
	            PHONE = data.Phone,
	            EMAIL = data.EMail,
	            POSITION = data.Position
            };
            using (var wd = _log.LogWatchDog(new { Data = data, Query = query, Parameters = param }))
                return cn.Query<long>(query, param, tn).First();
        }

        /// <summary>
        /// The new ID is written into data before the history row, so both the snapshot and the
        /// history key refer to the new user. A failed history insert throws, and the inserted user
        /// is then not committed either.
        /// </summary>
        public long Add(SysUserData owner, SysUserData data)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                var retval = Add(cn, tn, data);
                data.ID = retval;

                if (!_StoreHistory(cn, tn, owner, data, HistoryEnum.CREATE))
                    throw new ApplicationException("Failed to store history sysuser");

                tn.Commit();

                return retval;
            }
        }

        /// <summary>
        /// Overwrites every editable column of the user row with the given ID; returns false unless
        /// exactly one row changed, for example when the ID does not exist.
        /// </summary>
        private bool Store(IDbConnection cn, IDbTransaction tn, SysUserData data)
        {
            const string query =
@"UPDATE SYSUSER 
SET LOGIN=?, DIVISION=?, DISABLED=?, 
IS_ADMIN=?, IS_HEAD=?, IS_TEAM_LEADER=?, IS_EMP=?, FNAME=?, LNAME=?, MNAME=?, PHONE=?, EMAIL=?, POSITION=?
                        WHERE ID=?";
            var param = new
            {
                Login = data.Login,
                DIVISION = data.Division,
                DISABLED = ToField(data.Disabled),
                IS_ADMIN = ToField(data.IsAdmin),
                IS_HEAD = ToField(data.IsLeader),
                IS_TEAM_LEADER = ToField(data.IsTeamLeader),
                IS_EMP = ToField(data.IsEmployee),
                FNAME = data.FirstName,
                LNAME = data.LastName,
                MNAME = data.MiddleName,
                PHONE = data.Phone,
                EMAIL = data.EMail,
                POSITION = data.Position,
                ID = data.ID
            };
            using (var wd = _log.LogWatchDog(new { Data = data, Query = query, Parameters = param }))
                return 1 == cn.Execute(query, param, tn);
        }

        /// <summary>
        /// Writes the history row before the UPDATE; if either step returns false the method
        /// returns false without Commit.
        /// </summary>
        public bool Store(SysUserData owner, SysUserData data)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                if (!_StoreHistory(cn, tn, owner, data, HistoryEnum.UPDATE))
                    return false;

                if (!Store(cn, tn, data))
                    return false;

                tn.Commit();
            }
            return true;
        }

        /// <summary>
        /// Builds the disabled condition: null gives 0=0 (no restriction), true gives field=1 and
        /// false gives field=0.
        /// </summary>
        private static string DisabledFilter(bool? disabled, string field = "DISABLED")
        {
            if (disabled == null)
                return "0=0";

            if (disabled.Value)
                    return field + "=1";

            return field + "=0";
        }

        #endregion

        #region SysUsers Access

        /// <summary>
        /// Public wrapper that runs the access query inside a transaction it opens and then
        /// disposes without Commit.
        /// </summary>
        public SysAccessData[] GetAccess(long id)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                return GetAccess(cn, tn, id);
            }
        }

        /// <summary>
        /// Returns one SysAccessData per CLAIM_ENUM row, in S order, whether or not the user holds
        /// that type. Available is 1 on every row for an admin, and otherwise 1 only where
        /// SYSUSER_ACCESS holds the user's ID with that T and C. For an ID that matches no user,
        /// the LEFT JOIN leaves u null, so ID comes back as 0 and every Available is 0.
        /// </summary>
        private SysAccessData[] GetAccess(IDbConnection cn, IDbTransaction tn, long id)
        {
            const string query =
@"select 
    nvl(u.ID, 0) AS ID
    , CASE WHEN u.IS_ADMIN=1 THEN 1 ELSE nvl((select 1 from SYSUSER_ACCESS where ID = u.ID and T=ce.T and C=ce.C fetch first 1 rows only), 0) END AS Available
    ,ce.T AS NameType
    ,ce.C AS CodeType
    ,ce.N AS Name
	,ce.DISABLED as Disabled
    ,ce.SHORT_NAME AS ShortName
from CLAIM_ENUM ce
left join SYSUSER u on u.id = ?
order by ce.S";
            var param = new { id = id };
            using (var wd = _log.LogWatchDog(new { Query = query, Parameters = param }))
                return cn.Query<SysAccessData>(query, param, tn).ToArray();
        }

        /// <summary>
        /// Replaces a user's access list. Every SYSUSER_ACCESS row of the ID is deleted, then one
        /// row is inserted for each item with Available == 1. Row counts are not checked and the
        /// method always returns true, so an array whose items all have Available 0 leaves the user
        /// with no access rows.
        /// </summary>
        public bool Store(IDbConnection cn, IDbTransaction tn, long id, SysAccessData[] data)
        {
            var query = "delete from SYSUSER_ACCESS where ID=?";
            var deleteParam = new { ID = id };
            using (var wd = _log.LogWatchDog(new { ID = id, Data = data, Query = query }))
                cn.Execute(query, deleteParam, tn);

            foreach (var item in data)
                if (item.Available == 1)
                {
                    query = "insert into SYSUSER_ACCESS(ID,T,C) values (?,?,?)";
                    var insertParam = new { ID = id, T = item.NameType, C = item.CodeType };
                    using (var wd = _log.LogWatchDog(new { ID = id, Data = data, Query = query }))
                        cn.Execute(query, insertParam, tn);
                }
            return true;
        }

        /// <summary>
        /// Records the user as it was before the change, then replaces the access list. The order
        /// matters: _StoreHistory reads the access rows through GetAccess, so running it after
        /// Store would record the new list instead of the old one.
        /// </summary>
        public bool Store(SysUserData owner, long id, SysAccessData[] data)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                var oldData = GetUser(cn, tn, id);
                if (!_StoreHistory(cn, tn, owner, oldData, HistoryEnum.UPDATE))
                    return false;

                if (!Store(cn, tn, id, data))
                    return false;

                tn.Commit();
            }
            return true;
        }
        #endregion

        #region Divisions
        /// <summary>
        /// Lists the divisions visible to the owner, ordered by level and name. For a non-admin,
        /// codes are limited to the children of the owner's division in DIVISION_CHILDS; for an
        /// admin the filter is 0=0.
        /// </summary>
        public DivisionData[] GetDivisions(SysUserData owner)
        {
            var query =
                String.Format(@"select u.CODE, u.NAME, u.LVL, u.PARENT from DIVISION u 
where ( {0} )
order by u.lvl, u.NAME", InOwnerDivisionsFilter(owner, "u.code"));

            using (var wd = _log.LogWatchDog(new { Query = query, Owner = owner }))
                return Conn.Query<DivisionData>(query).ToArray();
        }
        #endregion

        #region ClaimList stored

        /// <summary>
        /// Shared SELECT for claim bodies; callers append their own WHERE clause. The inner JOINs
        /// drop entries that have no matching CLAIM_STATUS or CLAIM_LIST row. OWNER joins last,
        /// first and middle name with spaces, and nvl on MNAME keeps the concatenation from turning
        /// null when the middle name is missing. FileContents falls back to an empty BLOB.
        /// </summary>
        private const string ClaimBodyQuery =
@"SELECT 
    e.ID
    , l.INCOME
    , l.FILENAME
    , e.ORG
    , e.SNILS
    , e.BODY
    , nvl(e.DOCUMENT_MARKS, '') as DOCUMENTMARKS
    , nvl(e.COMMENTS, '') as COMMENTS
    , e.STATUS
    , s.VERSION
    , u.LNAME || ' ' || u.FNAME || ' ' || nvl(u.MNAME, '') AS OWNER
    , d.DEL
	, e.CLAIM_TYPE AS ClaimType
	, e.CLAIM_METHOD_CODE AS ClaimMethodCode
	, e.FILE_CONTENTS_FILENAME AS FileContentsName
	, nvl(e.FILE_CONTENTS, CAST ('' AS BLOB(1))) AS FileContents
	, e.FILE_CONTENTS_MD5 AS Md5Bytes
FROM CLAIM_ENTRY e
  JOIN CLAIM_STATUS s ON s.CLAIM_TYPE=e.CLAIM_TYPE AND s.CLAIM_METHOD_CODE=e.CLAIM_METHOD_CODE AND s.SNILS=e.SNILS
  JOIN CLAIM_LIST l ON l.CLAIM_TYPE=e.CLAIM_TYPE AND l.CLAIM_METHOD_CODE=e.CLAIM_METHOD_CODE AND l.ID = e.ID
    LEFT JOIN SYSUSER as u ON u.ID = s.OWNER
      LEFT JOIN SNILS_LAST_VERSION d ON d.ORG=e.ORG AND d.SNILS=e.SNILS
";

        /// <summary>
        /// Writes a CLAIM_LIST_HISTORY row holding the acting user with its access list and the
        /// ClaimListData as XML. id comes from the caller: InsertZip passes the generated ID, and
        /// UpdateZip passes the ID being updated.
        /// </summary>
        private bool _StoreHistory(IDbConnection cn, IDbTransaction tn, SysUserData sysUser, ClaimListData data, long id, HistoryEnum action)
        {
            var owner = sysUser.ToHistory();
            owner.Access = GetAccess(cn, tn, owner.ID);

            var historyOwner = ToXmlDocument(owner);
            var changeHistory = ToXmlDocument(data);
            const string query = "INSERT INTO CLAIM_LIST_HISTORY(ID, SYSUSER_ID, SYSUSER, BODY, ACTION) VALUES(?, ?, ?, ?, ?)";
            var param = new { ID = id, SYSUSER_ID = sysUser.ID, SYSUSER = historyOwner, BODY = changeHistory, ACTION = action.ToString() };
            using (var wd = _log.LogWatchDog(new { Query = query, Parameters = param }))
                return 1 == cn.Execute(query, param, tn);
        }

        /// <summary>
        /// Inserts a claim package into CLAIM_LIST and returns its generated ID through SELECT ID
        /// FROM NEW TABLE. An empty ClaimType or ClaimCode throws ApplicationException before any
        /// SQL runs.
        /// </summary>
        private long InsertZip(IDbConnection cn, IDbTransaction tn, ClaimListData data)
        {
            if (String.IsNullOrEmpty(data.ClaimType))
                throw new ApplicationException("CLAIM_TYPE into CLAIM_LIST can't bt empty");
            if (String.IsNullOrEmpty(data.ClaimCode))
                throw new ApplicationException("CLAIM_METHOD_CODE into CLAIM_LIST can't bt empty");

            const string query =
@"SELECT ID FROM NEW TABLE (
INSERT INTO CLAIM_LIST(CLAIM_TYPE,CLAIM_METHOD_CODE,FILENAME,FILEDATE,ORG,REG,RAI,SNILS,STATUS,ZIP,MD5,METADATA)
VALUES (?,?,?,?,?,?,?,?,?,?,?,?)
)";
            var param = new
            {
                ClaimType = data.ClaimType,
                ClaimCode = data.ClaimCode,
                FileName = data.FileName,
                Dat = data.Dat,
                Org = data.Org,
                Reg = data.Reg,
                Rai = data.Rai,
                Snils = data.Snils,
                Status = data.Status,
                Zip = data.ZIP,
                Md5 = data.MD5bytes,
                Metadata = data.JsonMetadata
            };
            using (var wd = _log.LogWatchDog(new { Data = data, Query = query, Parameters = param }))
                return cn.Query<long>(query, param, tn).First();
        }

        /// <summary>
        /// The generated ID becomes the history key; a failed history insert throws and nothing is
        /// committed.
        /// </summary>
        public long InsertZip(SysUserData owner, ClaimListData data)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                var retval = InsertZip(cn, tn, data);

                if (!_StoreHistory(cn, tn, owner, data, retval, HistoryEnum.CREATE))
                    throw new ApplicationException("Failed to store history claim list");

                tn.Commit();

                return retval;
            }
        }

        /// <summary>
        /// Overwrites the CLAIM_LIST row with the given ID, including ERROR_TEXT, which InsertZip
        /// does not set. The same non-empty type and code check applies, and the result is true
        /// only for exactly one updated row.
        /// </summary>
        private bool UpdateZip(IDbConnection cn, IDbTransaction tn, long id, ClaimListData data)
        {
            if (String.IsNullOrEmpty(data.ClaimType))
                throw new ApplicationException("CLAIM_TYPE into CLAIM_LIST can't bt empty");
            if (String.IsNullOrEmpty(data.ClaimCode))
                throw new ApplicationException("CLAIM_METHOD_CODE into CLAIM_LIST can't bt empty");

            const string query =
@"UPDATE CLAIM_LIST 
SET CLAIM_TYPE=?,CLAIM_METHOD_CODE=?,FILENAME=?,FILEDATE=?,ORG=?,REG=?,RAI=?,SNILS=?,STATUS=?,ERROR_TEXT=?,ZIP=?,MD5=?,METADATA=?
                        WHERE ID=?";
            var param = new
            {
                ClaimType = data.ClaimType,
                ClaimCode = data.ClaimCode,
                FileName = data.FileName,
                Dat = data.Dat,
                Org = data.Org,
                Reg = data.Reg,
                Rai = data.Rai,
                Snils = data.Snils,
                Status = data.Status,
                Error = data.Error,
                Zip = data.ZIP,
                Md5 = data.MD5bytes,
                Metadata = data.JsonMetadata,
                ID = id
            };
            using (var wd = _log.LogWatchDog(new { ID = id, Data = data, Query = query, Parameters = param }))
                return 1 == cn.Execute(query, param, tn);
        }

        /// <summary>
        /// Inserts the CLAIM_ENTRY of a package, using the package's CLAIM_LIST ID as the entry ID;
        /// the queries in this class join the two tables on that shared ID.
        /// </summary>
        private bool InsertClaim(IDbConnection cn, IDbTransaction tn, long id, ClaimItemData data)
        {
            if (String.IsNullOrEmpty(data.ClaimType))
                throw new ApplicationException("CLAIM_TYPE into CLAIM_ENTRY can't bt empty");
            if (String.IsNullOrEmpty(data.ClaimCode))
                throw new ApplicationException("CLAIM_METHOD_CODE into CLAIM_ENTRY can't bt empty");

            const string query = @"
    INSERT INTO CLAIM_ENTRY(ID, CLAIM_TYPE, CLAIM_METHOD_CODE, BODY, DAT, ORG, REG, RAI, FNAME, LNAME, MNAME, BDATE, RDATE, SNILS, DOCUMENT_MARKS) 
    VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
            var param = new
            {
                ID = id,
                ClaimType = data.ClaimType,
                ClaimCode = data.ClaimCode,
                Body = data.Body,
                Dat = data.Dat,
                Org = data.Org,
                Reg = data.Reg,
                Rai = data.Rai,
                FName = data.FName,
                LName = data.LName,
                MName = data.MName,
                BDate = data.BDate,
                RDate = data.RDate,
                Snils = data.Snils,
                DocumentMarks = data.DocumentMarks
            };
            using (var wd = _log.LogWatchDog(new { ID = id, Data = data, Query = query, Parameters = param }))
                return 1 == cn.Execute(query, param, tn);
        }

        /// <summary>
        /// Updates a package and, when it carries an Item, adds the claim entry in the same
        /// transaction. The order is: list history, list update, entry insert, entry history in
        /// CLAIM_HISTORY with action CREATE, then the CLAIM_STATUS merge. A false from the first
        /// three steps returns without Commit, and a failed entry history throws.
        /// </summary>
        public bool UpdateZip(SysUserData owner, long id, ClaimListData data)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                if (!_StoreHistory(cn, tn, owner, data, id, HistoryEnum.UPDATE))
                    return false;

                if (!UpdateZip(cn, tn, id, data))
                    return false;

                var item = data.Item;
                if (item != null)
                {
                    if (!InsertClaim(cn, tn, id, item))
                        return false;

                    var ownerHistory = owner.ToHistory();
                    ownerHistory.Access = GetAccess(cn, tn, owner.ID);
                    var itemHistory = item.ToHistory(id);
                    if (!_StoreHistory(cn, tn, ownerHistory, itemHistory, HistoryEnum.CREATE))
                        throw new ApplicationException("Failed to store history claim item");

                    // Runs last, so the status row is merged only after the entry exists; its row
                    // count is not checked.
                    SetClaimStatus(cn, tn, item);
                }

                tn.Commit();
            }
            return true;
        }

        /// <summary>
        /// Creates or refreshes the CLAIM_STATUS row for a claim item's type, method code and
        /// SNILS. An existing row gets INCOME set to the current timestamp and, unless the type is
        /// Claim, REG and RAI copied from the item; a missing row is inserted with the item's REG
        /// and RAI. The method is static, so it logs through QueryEnvironment.GetLog() and skips
        /// the watchdog when that returns null.
        /// </summary>
        public static void SetClaimStatus([NotNull] IDbConnection cn, [NotNull] IDbTransaction tn, [NotNull] ClaimItemData data)
        {
            if (String.IsNullOrEmpty(data.ClaimType))
                throw new ApplicationException("CLAIM_TYPE into CLAIM_LIST can't bt empty");
            if (String.IsNullOrEmpty(data.ClaimCode))
                throw new ApplicationException("CLAIM_METHOD_CODE into CLAIM_LIST can't bt empty");

            // Extra SET clause spliced in after INCOME. For the Claim type it is empty, so the
            // region and raion of an existing status row stay unchanged.
            var reRa = ",\r\n\t\tREG = o.REG,\r\n\t\tRAI = o.RAI";
            if ("Claim".Equals(data.ClaimType))
                reRa = "";

            var query = String.Format(@"
MERGE INTO CLAIM_STATUS n
USING (VALUES (?,?,?,?,?)) AS o(CLAIM_TYPE,CLAIM_METHOD_CODE,SNILS,REG,RAI)
ON (n.CLAIM_TYPE = o.CLAIM_TYPE AND n.CLAIM_METHOD_CODE = o.CLAIM_METHOD_CODE AND n.SNILS = o.SNILS)
  WHEN MATCHED THEN
     UPDATE SET
        INCOME = CURRENT TIMESTAMP{0}
  WHEN NOT MATCHED THEN
    INSERT (CLAIM_TYPE, CLAIM_METHOD_CODE, SNILS,REG,RAI)
    VALUES (o.CLAIM_TYPE,o.CLAIM_METHOD_CODE,o.SNILS,o.REG,o.RAI)", reRa);
            // Properties are declared in the order of the VALUES list: CLAIM_TYPE,
            // CLAIM_METHOD_CODE, SNILS, REG, RAI.
            var param = new { ClaimType = data.ClaimType, ClaimCode = data.ClaimCode, Snils = data.Snils, Reg = data.Reg, Rai = data.Rai };

            var log = QueryEnvironment.GetLog();
            // LogWatchDog is a value type here, hence the nullable variable and the manual Dispose
            // in finally in place of a using block.
            LogWatchDog? wd = null;
            if (log != null)
                wd = log.LogWatchDog(new { Data = data, Query = query, Parameters = param });
            try
            {
                cn.Execute(query, param, tn);
            }
            finally
            {
                if (wd.HasValue)
                    wd.Value.Dispose();
            }
        }

        /// <summary>
        /// Returns the archive of a claim package, cached for one minute per ID in the shared
        /// Caching instance. On a miss the row is read and the result, null included, is passed to
        /// Set. SNILS is formatted in SQL from its 11 characters into groups of 3, 3, 3 and 2, so
        /// 11122233344 becomes 111-222-333 44.
        /// </summary>
        public ClaimZipData GetClaimZip(long id)
        {
            var cache = Caching<long, ClaimZipData>.Instance;
            var retval = cache.Get(id);
            if (retval != null)
            {
                _log.Trace(CurrentClassName + String.Format("GetClaimZip({0}) from local cache", id));
            }
            else
            {
                const string query =
@"SELECT 
    ID
    , FILENAME
    , ZIP
    , MD5
    , substr(a.snils, 1,3)||'-'||substr(a.snils, 4,3)||'-'||substr(a.snils, 7,3)||' '||substr(a.snils, 10,2) SNILS
FROM CLAIM_LIST a
WHERE ID=?";
                var param = new { ID = id };
                using (var wd = _log.LogWatchDog(new { Query = query, Parameters = param }))
                    retval = Conn.Query<ClaimZipData>(query, param).FirstOrDefault();

                cache.Set(id, retval, new TimeSpan(0, 1, 0));
            }
            return retval;
        }

        /// <summary>
        /// Returns one claim body by entry ID, or null when none exists.
        /// </summary>
        public ClaimBodyData GetClaimBody(long id)
        {
            const string query = ClaimBodyQuery + "WHERE e.ID=?";
            var param = new { id = id };
            using (var wd = _log.LogWatchDog(new { Query = query, Parameters = param }))
                return Conn.Query<ClaimBodyData>(query, param).FirstOrDefault();
        }

        /// <summary>
        /// Returns every claim body of one type for one SNILS. The anonymous object's property
        /// order, type then snils, matches the two markers. It runs through QueryObjects, so the
        /// query is logged both here and there.
        /// </summary>
        public IList<ClaimBodyData> FindClaimBodyList(string type, string snils)
        {
            const string query = ClaimBodyQuery + "WHERE e.CLAIM_TYPE=? AND e.SNILS=?";
            var param = new { type, snils };
            using (var wd = _log.LogWatchDog(new { Query = query, Parameters = param }))
                return QueryObjects<ClaimBodyData>(query, param);
        }

        #endregion

        #region Registry

        /// <summary>
        /// Writes a LIST_DBF_HISTORY row holding the acting user with its access list and the
        /// registry as XML, keyed by the registry ID the caller supplies.
        /// </summary>
        private bool _StoreHistory(IDbConnection cn, IDbTransaction tn, SysUserData sysUser, RegistryListData data, long id, HistoryEnum action)
        {
            var owner = sysUser.ToHistory();
            owner.Access = GetAccess(cn, tn, owner.ID);

            var historyOwner = ToXmlDocument(owner);
            var changeHistory = ToXmlDocument(data);
            const string query = "INSERT INTO LIST_DBF_HISTORY(ID, SYSUSER_ID, SYSUSER, BODY, ACTION) VALUES(?, ?, ?, ?, ?)";
            var param = new { ID = id, SYSUSER_ID = sysUser.ID, SYSUSER = historyOwner, BODY = changeHistory, ACTION = action.ToString() };
            using (var wd = _log.LogWatchDog(new { Query = query, Parameters = param }))
                return 1 == cn.Execute(query, param, tn);
        }

        /// <summary>
        /// Inserts a registry header into list_dbf, with SP fixed at 0 in the statement text, and
        /// returns the generated ID.
        /// </summary>
        private long InsertZip(IDbConnection cn, IDbTransaction tn, RegistryListData data)
        {
            const string query = @"
    SELECT ID FROM NEW TABLE (
INSERT INTO list_dbf(FILENAME,FILEDATE,ORG,SP,STATUS,DBF,MD5,METADATA)
VALUES(?,?,?,0,?,?,?,?)
)";
            var param = new
            {
                FileName = data.FileName,
                Dat = data.Dat,
                Org = data.Org,
                Status = data.Status,
                Dbf = data.DBF,
                Md5 = data.MD5bytes,
                Metadata = data.JsonMetadata
            };
            using (var wd = _log.LogWatchDog(new { Data = data, Query = query, Parameters = param }))
                return cn.Query<long>(query, param, tn).First();
        }

        /// <summary>
        /// A failed history insert throws, and the new header is then not committed.
        /// </summary>
        public long InsertZip(SysUserData owner, RegistryListData data)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                var retval = InsertZip(cn, tn, data);

                if (!_StoreHistory(cn, tn, owner, data, retval, HistoryEnum.CREATE))
                    throw new ApplicationException("Failed to store history registry list");

                tn.Commit();

                return retval;
            }
        }

        /// <summary>
        /// Overwrites the registry header, then inserts one LIST_ENTRY per item. Rows already in
        /// LIST_ENTRY for this ID are not removed here. A null Items list stops after the header
        /// update and returns true.
        /// </summary>
        private bool UpdateZip(IDbConnection cn, IDbTransaction tn, long id, RegistryListData data)
        {
            const string query =
@"UPDATE list_dbf 
SET FILENAME=?, FILEDATE=?, ORG=?, STATUS=?, ERROR_TEXT=?, DBF=?, MD5=?, METADATA=?
WHERE ID=?";
            var param = new
            {
                FileName = data.FileName,
                Dat = data.Dat,
                Org = data.Org,
                Status = data.Status,
                Error = data.Error,
                Dbf = data.DBF,
                Md5 = data.MD5bytes,
                Metadata = data.JsonMetadata,
                ID = id
            };
            using (var wd = _log.LogWatchDog(new { Data = data, Query = query, Parameters = param }))
            {
                if (1 != cn.Execute(query, param, tn))
                    return false;
            }

            if (data.Items == null)
                return true;

            const string itemQuery =
@"INSERT INTO LIST_ENTRY
(LIST_DBF, FNAME, LNAME, MNAME, BDATE, SNILS, SEX, A_INDEX, A_REGION, A_RAYON, A_RN, A_NAS, A_STREET, A_DOM, A_KORP, A_STROEN, A_KV, OSNOV, DATA_PENS, PRIM, DEL) 
VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

            foreach (var item in data.Items)
            {
                try
                {
                    // Numeric address parts arrive as text. Empty text becomes null, and for
                    // A_INDEX every ".00" is removed before parsing, so "101000.00" is stored as
                    // 101000. Text that still does not parse throws FormatException, which the
                    // catch below logs and rethrows.
                    int? index = String.IsNullOrEmpty(item.A_INDEX) ? (int?)null : int.Parse(item.A_INDEX.Replace(".00", ""));
                    int? region = String.IsNullOrEmpty(item.A_REGION) ? (int?)null : int.Parse(item.A_REGION);
                    int? rayon = String.IsNullOrEmpty(item.A_RAYON) ? (int?)null : int.Parse(item.A_RAYON);

                    // DEL is stored as 1 only for the exact text "1"; empty, null or any other
                    // text stores 0.
                    var itemParam = new
                    {
                        ListDbf = id,
                        FName = item.IM,
                        LName = item.FAM,
                        MName = item.OT,
                        BDate = item.BIRTHDAY,
                        Snils = item.SNILS,
                        Sex = item.SEX,
                        Index = index,
                        Region = region,
                        Rayon = rayon,
                        Rn = item.A_RN,
                        Nas = item.A_NAS,
                        Street = item.A_STREET,
                        Dom = item.A_DOM,
                        Korp = item.A_KORP,
                        Stroen = item.A_STROEN,
                        Kv = item.A_KV,
                        Osnov = item.OSNOV,
                        DataPens = item.DATA_PENS,
                        Prim = item.PRIM,
                        Del = String.IsNullOrEmpty(item.DEL) ? 0 : (item.DEL == "1" ? 1 : 0)
                    };
                    using (var wd = _log.LogWatchDog(new { Item = item, Query = itemQuery, Parameters = itemParam }))
                    {
                        if (1 != cn.Execute(itemQuery, itemParam, tn))
                            return false;
                    }
                }
                catch (Exception ex)
                {
                    // The failure is logged as fatal together with the registry ID and rethrown,
                    // so the caller's transaction is left without Commit.
                    _log.Fatal(ex, String.Format("Failed to {0} with {1}", "UpdateZip", id));
                    throw;
                }
            }

            return true;
        }

        /// <summary>
        /// History is written from the new data before the update; if either step returns false,
        /// Commit is skipped.
        /// </summary>
        public bool UpdateZip(SysUserData owner, long id, RegistryListData data)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                if (!_StoreHistory(cn, tn, owner, data, id, HistoryEnum.UPDATE))
                    return false;

                if (!UpdateZip(cn, tn, id, data))
                    return false;

                tn.Commit();
            }
            return true;
        }

        /// <summary>
        /// Reads the stored DBF blob of a registry, aliased as ZIP so that it maps onto
        /// RegistryZipData; returns null for an unknown ID.
        /// </summary>
        private RegistryZipData GetRegistryZip(IDbConnection cn, IDbTransaction tn, long id)
        {
            const string query =
@"SELECT 
    ID
    , FILENAME
    , DBF as ZIP
    , MD5
FROM LIST_DBF a
WHERE ID=?";
            var param = new { ID = id };
            using (var wd = _log.LogWatchDog(new { Query = query, Parameters = param }))
                return cn.Query<RegistryZipData>(query, param, tn).FirstOrDefault();
        }

        public RegistryZipData GetRegistryZip(long id)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                return GetRegistryZip(cn, tn, id);
            }
        }

        /// <summary>
        /// Loads a full registry, header plus items, as the before-image for DeleteRegistry. Column
        /// aliases map the stored names back to the property names used on input, such as FNAME to
        /// IM and LNAME to FAM. First throws when the header ID does not exist, which aborts
        /// DeleteRegistry before any delete runs.
        /// </summary>
        private RegistryListData GetRegistryList(IDbConnection cn, IDbTransaction tn, long id)
        {
            const string listQuery =
@"SELECT 
					FILENAME as FileName, 
					FILEDATE as Dat, 
					ORG as Org, 
					STATUS as Status, 
					ERROR_TEXT as Error, 
					DBF, 
					MD5 as MD5bytes, 
					METADATA as JsonMetadata 
				FROM LIST_DBF
				WHERE ID = ?";
            var listParam = new { ID = id };
            RegistryListData retval;
            using (var wd = _log.LogWatchDog(new { Query = listQuery, Parameters = listParam }))
                retval = cn.Query<RegistryListData>(listQuery, listParam, tn).First();

            const string itemsQuery =
@"SELECT 
					FNAME as IM, 
					LNAME as FAM, 
					MNAME as OT, 
					BDATE as BIRTHDAY, 
					SNILS, 
					SEX, 
					A_INDEX, 
					A_REGION, 
					A_RAYON, 
					A_RN, 
					A_NAS, 
					A_STREET, 
					A_DOM, 
					A_KORP, 
					A_STROEN, 
					A_KV, 
					OSNOV, 
					DATA_PENS, 
					PRIM, 
					DEL 
				FROM LIST_ENTRY
				WHERE LIST_DBF = ?";
            var itemsParam = new { ListDbf = id };
            using (var wd = _log.LogWatchDog(new { Query = itemsQuery, Parameters = itemsParam }))
                retval.Items = cn.Query<RegistryItemData>(itemsQuery, itemsParam, tn).ToList();

            return retval;
        }

        /// <summary>
        /// Deletes the items before the header. Only the header delete is checked, because a
        /// registry may have no items.
        /// </summary>
        private bool DeleteRegistry(IDbConnection cn, IDbTransaction tn, long id)
        {
            var param = new { id = id };

            const string removeItemsQuery = "DELETE FROM LIST_ENTRY WHERE LIST_DBF=?";
            using (var wd = _log.LogWatchDog(new { Query = removeItemsQuery, Parameters = param }))
                cn.Execute(removeItemsQuery, param, tn);

            const string removeListQuery = "DELETE FROM LIST_DBF WHERE ID=?";
            using (var wd = _log.LogWatchDog(new { Query = removeListQuery, Parameters = param }))
                if (1 != cn.Execute(removeListQuery, param, tn))
                    return false;

            return true;
        }

        /// <summary>
        /// Snapshot, history with action DELETE, then the delete, all in one transaction; any false
        /// return skips Commit.
        /// </summary>
        public bool DeleteRegistry(SysUserData owner, long id)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                var registryList = GetRegistryList(cn, tn, id);
                if (!_StoreHistory(cn, tn, owner, registryList, id, HistoryEnum.DELETE))
                    return false;

                if (!DeleteRegistry(cn, tn, id))
                    return false;

                tn.Commit();
            }
            return true;
        }

        #endregion

        #region ReRa

        /// <summary>
        /// Builds an optgroups XML document of regions and their raions for a picker. Parameters
        /// bind in this order: selected value, show-all flag, division code, show-regions flag,
        /// show-others flag, matching the five ? markers from the sel CTE down to the final WHERE.
        /// A raion option's value is the region and raion IDs, each zero-padded to 3 digits, so
        /// region 87 with raion 5 gives 087005; a region-level option uses the region part alone,
        /// such as 087. The option whose value equals the selected code gets selected=1.
        /// </summary>
        public XmlDocument GetReRa(SysUserData user, string currentCode, bool onlyMoscow, bool supressNonDivisions, bool supressNonVisible)
        {
            const string query = @"WITH sel(sel) AS (values (CAST(? AS VARCHAR(100)))),
ra AS(
    SELECT ra.*,sel.*, CONCAT(RIGHT(DIGITS(ra.RE),3),RIGHT(DIGITS(ra.ID),3)) AS val FROM RAION ra, sel sel
    WHERE 1=CAST(?  AS INTEGER) OR (ra.RE, ra.ID) IN (SELECT RE,RA FROM DIVISION_RERA WHERE CODE=CAST(? AS INTEGER))
    ORDER BY ra.N
), 
re AS(
    SELECT ra.*,sel.*, RIGHT(DIGITS(ra.ID),3) AS val FROM REGION ra, sel sel
    ORDER BY ra.N
), 
all as (
    select 
        'Все' as N,
        '099' as val,
        sel.*
    from sel
    fetch first 1 rows only
)

SELECT 
	XMLELEMENT(
		NAME ""optgroups"",
		XMLAGG(x)
	) AS body
FROM (
	SELECT a.* FROM (
		SELECT 
			XMLELEMENT(name ""optgroup"", 
				XMLATTRIBUTES(re.N AS ""label""), 
				XMLCONCAT(
					DECODE(?,0,XMLTEXT(''),
						XMLELEMENT(name ""option"", 
							XMLATTRIBUTES( val AS ""value"", CASE WHEN sel=val THEN 1 END AS ""selected""), re.N
						)
					),
					(SELECT 
						XMLAGG(
							XMLELEMENT(name ""option"", 
								XMLATTRIBUTES( val AS ""value"", CASE WHEN sel=val THEN 1 END AS ""selected""), ra.N
							)
						)
						FROM ra ra WHERE ra.RE=re.ID
					)
				)
			) x, re.N, re.ID, 0 s
		FROM RE re WHERE re.ID IN (SELECT DISTINCT RE FROM ra)
		UNION ALL
		VALUES (XMLELEMENT(name ""optgroup"", 
				XMLATTRIBUTES('Прочие' AS ""label""), 
				(SELECT XMLAGG(
					XMLELEMENT(name ""option"", 
						XMLATTRIBUTES( val AS ""value"", CASE WHEN sel=val THEN 1 END AS ""selected""), ra.N))
					FROM re ra WHERE ra.ID NOT IN (SELECT DISTINCT RE FROM RA) )
			), '', 0, 1)
--		UNION ALL
--		VALUES (XMLELEMENT(name ""optgroup"", 
--				XMLATTRIBUTES('Все' AS ""label""), 
--				(SELECT XMLAGG(
--					XMLELEMENT(name ""option"", 
--						XMLATTRIBUTES( t.val AS ""value"", CASE WHEN sel=t.val THEN 1 END AS ""selected""), t.N))
--					FROM all t )
--			), '', 0, -1)
	) a
	WHERE a.s <= CAST(? AS INTEGER)
	ORDER BY a.s,a.N
) b";
            // An empty code is replaced by "-", which no digit-only option value equals, so no
            // option is marked selected.
            var selected = String.IsNullOrEmpty(currentCode) ? "-" : currentCode;
            // A value of 0 limits raions to the pairs listed in DIVISION_RERA for the user's
            // division; admins, and calls without supressNonVisible, get 1 and see every raion.
            // ShowRegions 0 drops the region-level option from each group. ShowOthers 0 filters
            // out the extra group of regions that have no raion left after filtering, whose sort
            // key s is 1.
            var showAll = (supressNonVisible && !user.IsAdmin) ? 0 : 1;
            var param = new
            {
                Selected = selected,
                ShowAll = showAll,
                Division = user.Division,
                ShowRegions = supressNonDivisions ? 0 : 1,
                ShowOthers = onlyMoscow ? 0 : 1
            };

            // The aggregate query yields a single row; the anonymous template types its body
            // column as XmlDocument.
            return QueryObjects(query, param, new { body = default(XmlDocument) }).FirstOrDefault().body;
        }

        #endregion

        #region ClaimTypes

        /// <summary>
        /// Returns every claim type, disabled ones included, in S order.
        /// </summary>
        public ClaimTypeData[] GetAllClaimTypes()
        {
            const string query =
@"SELECT 
    T as TypeName, 
    C as TypeCode, 
    N as Name,
    SHORT_NAME as ShortName,
    DISABLED as Disabled
FROM CLAIM_ENUM
ORDER BY S";
            using (var wd = _log.LogWatchDog(new { Query = query }))
                return Conn.Query<ClaimTypeData>(query).ToArray();
        }

        /// <summary>
        /// Builds an optgroups XML document of enabled claim types for a picker; each option's
        /// value is T;C and its label is SHORT_NAME. Without a key the selected condition is 1=0,
        /// so no option is selected. A key must contain ';': "X;Y" selects the option whose T is X
        /// and C is Y, while a key without ';' makes pair[1] throw IndexOutOfRangeException.
        /// </summary>
        public XmlDocument GetClaimTypes(string key = null)
        {
            string query;
            object param;
            if (String.IsNullOrEmpty(key))
            {
                query = String.Format(@"
select 
	XMLELEMENT(name ""optgroups"",
		XMLAGG(t)
	) as body
from(
select
XMLELEMENT(name ""option"",
	XMLATTRIBUTES(
		x.T || ';' || x.C as ""value"",
		case when ({0}) then 1 end as ""selected"" ), x.SHORT_NAME
) t
from CLAIM_ENUM x
where x.DISABLED=0
order by x.S) b", "1=0");
                param = new { };
            }
            else
            {
                var pair = key.Split(';');
                var pairType = pair[0];
                var pairCode = pair[1];

                query = String.Format(@"
select 
	XMLELEMENT(name ""optgroups"",
		XMLAGG(t)
	) as body
from(
select
XMLELEMENT(name ""option"",
	XMLATTRIBUTES(
		x.T || ';' || x.C as ""value"",
		case when ({0}) then 1 end as ""selected"" ), x.SHORT_NAME
) t
from CLAIM_ENUM x
where x.DISABLED=0
order by x.S) b", "x.T=CAST(? AS VARCHAR(128)) and x.C=CAST(? AS VARCHAR(128))");
                param = new { T=pairType, C=pairCode };
            }

            return QueryObjects(query, param, new { body = default(XmlDocument) }).FirstOrDefault().body;
        }

        
        /// <summary>
        /// Like GetClaimTypes(key), but limited to the types the user may use. CTE t takes every
        /// CLAIM_ENUM pair when isAdmin is "1", plus the user's SYSUSER_ACCESS pairs, and CTE a
        /// groups them so that an admin with explicit grants gets no duplicate options. The four
        /// branches share the query text and differ only in the selected condition (none, code
        /// only, type only, or both) and in the parameters bound to it.
        /// </summary>
        public XmlDocument GetClaimTypes(SysUserData user, string currentType, string currentCode)
        {
            string query;
            object param;
            if (string.IsNullOrEmpty(currentType))
            {
                if (string.IsNullOrEmpty(currentCode))
                {
                    query = String.Format(@"
with t as (
    select T, C from CLAIM_ENUM where (1=?)
    union all
    select T, C from SYSUSER_ACCESS where (ID=?)
),
a as (
    select T, C from t group by T, C
)

select 
	XMLELEMENT(name ""optgroups"",
		XMLAGG(t)
	) as body
from(
select
XMLELEMENT(name ""option"",
	XMLATTRIBUTES(
		x.T || ';' || x.C as ""value"",
		case when ({0}) then 1 end as ""selected"" ), x.SHORT_NAME
) t
from CLAIM_ENUM x
join a on x.T = a.T and x.C = a.C
where x.DISABLED=0
order by x.S) b", "1=0");
                    // Parameters follow the markers: isAdmin for 1=?, UserID for ID=?, then the
                    // selected-condition values, if any.
                    param = new { isAdmin = user.IsAdmin ? "1" : "0", UserID = user.ID };
                }
                else
                {
                    query = String.Format(@"
with t as (
    select T, C from CLAIM_ENUM where (1=?)
    union all
    select T, C from SYSUSER_ACCESS where (ID=?)
),
a as (
    select T, C from t group by T, C
)

select 
	XMLELEMENT(name ""optgroups"",
		XMLAGG(t)
	) as body
from(
select
XMLELEMENT(name ""option"",
	XMLATTRIBUTES(
		x.T || ';' || x.C as ""value"",
		case when ({0}) then 1 end as ""selected"" ), x.SHORT_NAME
) t
from CLAIM_ENUM x
join a on x.T = a.T and x.C = a.C
where x.DISABLED=0
order by x.S) b", "x.C=CAST(? AS VARCHAR(128))");
                    param = new { isAdmin = user.IsAdmin ? "1" : "0", UserID = user.ID, CurrentCode = currentCode };
                }
            }
            else
            {
                if (string.IsNullOrEmpty(currentCode))
                {
                    query = String.Format(@"
with t as (
    select T, C from CLAIM_ENUM where (1=?)
    union all
    select T, C from SYSUSER_ACCESS where (ID=?)
),
a as (
    select T, C from t group by T, C
)

select 
	XMLELEMENT(name ""optgroups"",
		XMLAGG(t)
	) as body
from(
select
XMLELEMENT(name ""option"",
	XMLATTRIBUTES(
		x.T || ';' || x.C as ""value"",
		case when ({0}) then 1 end as ""selected"" ), x.SHORT_NAME
) t
from CLAIM_ENUM x
join a on x.T = a.T and x.C = a.C
where x.DISABLED=0
order by x.S) b", "x.T=CAST(? AS VARCHAR(128))");
                    param = new { isAdmin = user.IsAdmin ? "1" : "0", UserID = user.ID, CurrentType = currentType };
                }
                else
                {
                    query = String.Format(@"
with t as (
    select T, C from CLAIM_ENUM where (1=?)
    union all
    select T, C from SYSUSER_ACCESS where (ID=?)
),
a as (
    select T, C from t group by T, C
)

select 
	XMLELEMENT(name ""optgroups"",
		XMLAGG(t)
	) as body
from(
select
XMLELEMENT(name ""option"",
	XMLATTRIBUTES(
		x.T || ';' || x.C as ""value"",
		case when ({0}) then 1 end as ""selected"" ), x.SHORT_NAME
) t
from CLAIM_ENUM x
join a on x.T = a.T and x.C = a.C
where x.DISABLED=0
order by x.S) b", "x.T=CAST(? AS VARCHAR(128)) and x.C=CAST(? AS VARCHAR(128))");
                    param = new { isAdmin = user.IsAdmin ? "1" : "0", UserID = user.ID, CurrentType = currentType, CurrentCode = currentCode };
                }
            }

            return QueryObjects(query, param, new { body = default(XmlDocument) }).FirstOrDefault().body;
        }
        #endregion

        #region Organizations

        /// <summary>
        /// Reads one organization by ID inside the caller's transaction. Info comes back as empty
        /// text when stored as null, and the result is null for an unknown ID.
        /// </summary>
        private Organization GetOrganization(IDbConnection cn, IDbTransaction tn, string id)
        {
            const string query =
@"SELECT 
				ID, 
				Short_Name ShortName, 
				Full_name FullName, 
				nvl(Info,'') as Info, 
				Status, 
				CHIEF, 
				CONTACTS, 
				UNTIL, 
				SUCCESSOR, 
				CLOSED, 
                AGREEMENT_NUMBER as AgreementNumber,
                AGREEMENT_DATE as AgreementDate 
			FROM ORGANIZATION WHERE ID=?";
            var param = new { id = id };
            using (var wd = _log.LogWatchDog(new { Query = query, Parameters = param }))
                return cn.Query<Organization>(query, param, tn).FirstOrDefault();
        }

        /// <summary>
        /// The transaction is opened only for the read and is disposed without Commit.
        /// </summary>
        public Organization GetOrganization(string id)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                return GetOrganization(cn, tn, id);
            }
        }

        #endregion

        #region Organization stored

        /// <summary>
        /// Writes an ORGANIZATION_HISTORY row keyed by the organization's own ID, holding the
        /// acting user with its access list and the organization as XML.
        /// </summary>
        private bool _StoreHistory(IDbConnection cn, IDbTransaction tn, SysUserData sysUser, Organization data, HistoryEnum action)
        {
            var owner = sysUser.ToHistory();
            owner.Access = GetAccess(cn, tn, owner.ID);

            var historyOwner = ToXmlDocument(owner);
            var changeHistory = ToXmlDocument(data);
            const string query = "INSERT INTO ORGANIZATION_HISTORY(ID, SYSUSER_ID, SYSUSER, BODY, ACTION) VALUES(?, ?, ?, ?, ?)";
            var param = new { ID = data.ID, SYSUSER_ID = sysUser.ID, SYSUSER = historyOwner, BODY = changeHistory, ACTION = action.ToString() };
            using (var wd = _log.LogWatchDog(new { Query = query, Parameters = param }))
                return 1 == cn.Execute(query, param, tn);
        }

        /// <summary>
        /// Inserts an organization whose ID is supplied by the caller rather than generated, and
        /// returns that same ID. The affected-row count is not checked, so a failure surfaces only
        /// as an exception.
        /// </summary>
        private string Add(IDbConnection cn, IDbTransaction tn, Organization data)
        {
            const string query =
@"INSERT INTO ORGANIZATION(ID, SHORT_NAME, FULL_NAME, INFO, STATUS, CHIEF, CONTACTS, UNTIL, SUCCESSOR, CLOSED, AGREEMENT_DATE, AGREEMENT_NUMBER)
                        VALUES(?,?,?,?,?,?,?,?,?,?,?,?)";
            var param = new
            {
                ID = data.ID,
                ShortName = data.ShortName,
                FullName = data.FullName,
                Info = data.Info,
                STATUS = data.Status,
                Chief = data.Chief,
                Contacts = data.Contacts,
                Until = data.Until,
                Successor = data.Successor,
                Closed = data.Closed,
                AgreementDate = data.AgreementDate,
                AgreementNumber = data.AgreementNumber
            };
            using (var wd = _log.LogWatchDog(new { Data=data, Query = query, Parameters = param }))
                cn.Execute(query, param, tn);

            return data.ID; 
        }

        /// <summary>
        /// Runs the insert, then the CREATE history; a failed history insert throws and leaves the
        /// insert uncommitted.
        /// </summary>
        public string Add(SysUserData owner, Organization data)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                var retval = Add(cn, tn, data);

                if (!_StoreHistory(cn, tn, owner, data, HistoryEnum.CREATE))
                    throw new ApplicationException("Failed to store history registry list");

                tn.Commit();

                return retval;
            }
        }

        /// <summary>
        /// Updates every column except ID; returns true only if exactly one row matched data.ID.
        /// </summary>
        private bool Store(IDbConnection cn, IDbTransaction tn, Organization data)
        {
            const string query =
@"UPDATE ORGANIZATION SET 
					SHORT_NAME=?, 
					FULL_NAME=?, 
					INFO=?, 
					STATUS=?, 
					CHIEF=?, 
					
					CONTACTS=?, 
					UNTIL=?, 
					SUCCESSOR=?,
					CLOSED=?, 
					AGREEMENT_DATE=?, 
					AGREEMENT_NUMBER=?
				WHERE ID=?";
            var param = new
            {
                ShortName = data.ShortName,
                FullName = data.FullName,
                Info = data.Info,
                STATUS = data.Status,
                Chief = data.Chief,
                Contacts = data.Contacts,
                Until = data.Until,
                Successor = data.Successor,
                Closed = data.Closed,
                AgreementDate = data.AgreementDate,
                AgreementNumber = data.AgreementNumber,
                ID = data.ID
            };
            using (var wd = _log.LogWatchDog(new { Data=data, Query = query, Parameters = param }))
                return 1 == cn.Execute(query, param, tn);
        }

        /// <summary>
        /// Writes the history, then the update, in one transaction that is committed only when both
        /// return true.
        /// </summary>
        public bool Store(SysUserData owner, Organization data)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                if (!_StoreHistory(cn, tn, owner, data, HistoryEnum.UPDATE))
                    return false;

                if (!Store(cn, tn, data))
                    return false;

                tn.Commit();
            }
            return true;
        }
        #endregion
     
        #region Organization delete


        /// <summary>
        /// Throws ApplicationException when any claim entry, claim package or registry still refers
        /// to the organization; otherwise deletes it and returns true for one deleted row.
        /// </summary>
        private bool DeleteOrganization(IDbConnection cn, IDbTransaction tn, string id)
        {
            if (!CanDeletedOrganization(cn, tn, id))
            {
                throw new ApplicationException("You can't delete organization");
            }
            const string query = @"DELETE FROM ORGANIZATION WHERE ID=?";
            var param = new { ID = id };
            using (var wd = _log.LogWatchDog(new { ID = id, Query = query, Parameters = param }))
                return 1 == cn.Execute(query, param, tn);
        }

        /// <summary>
        /// Returns true when nothing refers to the organization. The CTE counts rows per ORG in
        /// CLAIM_ENTRY, CLAIM_LIST and LIST_DBF, and a group exists only for an ORG with at least
        /// one row, so any returned row means a reference exists.
        /// </summary>
        private bool CanDeletedOrganization(IDbConnection cn, IDbTransaction tn, string id)
        {
            const string query =
@"with d(ORG, T) as (
select e.ORG, count(*)
from CLAIM_ENTRY e
group by e.ORG
union all
select e.ORG, count(*)
from CLAIM_LIST e
group by e.ORG
union all
select e.ORG, count(*)
from LIST_DBF e
group by e.ORG
)

select 
*
from d
where d.ORG=?";
            var param = new { ORG = id };
            using (var wd = _log.LogWatchDog(new { Query = query, Parameters = param }))
                return !cn.Query(query, param, tn).Any();

        }
        
        /// <summary>
        /// The organization is read and written to history with action DELETE before the delete.
        /// The exception from DeleteOrganization propagates, and nothing is committed.
        /// </summary>
        public bool DeleteOrganization(SysUserData owner, string id)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                var organization = GetOrganization(cn, tn, id);

                if (!_StoreHistory(cn, tn, owner, organization, HistoryEnum.DELETE))
                    return false;

                if (!DeleteOrganization(cn, tn, id))
                    return false;

                tn.Commit();
            }
            return true;
        }

        /// <summary>
        /// Marks an organization closed and moves its open claims to its successor. The successor
        /// ID is read before the update, and the close must hit exactly one row. Then CLAIM_ENTRY
        /// rows of type Claim with STATUS 0 or 16 that point to this organization are pointed at
        /// the successor; that count is not checked, because there may be no such rows.
        /// </summary>
        private bool CloseOrganization(IDbConnection cn, IDbTransaction tn, string id)
        {
            const string curOrgRefsQuery =
@"SELECT SUCCESSOR FROM ORGANIZATION WHERE ID=? FETCH FIRST 1 ROWS ONLY";

            var param = new { id = id };
            string curSuccessorId;
            // Buffered read of the SUCCESSOR column; FirstOrDefault yields null when no row has
            // the ID.
            using (var wd = _log.LogWatchDog(new { Query = curOrgRefsQuery, Parameters = param}))
                curSuccessorId = cn.Query<string>(curOrgRefsQuery, param, tn, true).FirstOrDefault();

            const string closeQuery = @"UPDATE ORGANIZATION SET CLOSED=? WHERE ID=?";
            var closeParam = new { Closed = 1, Id = id };
            using (var wd = _log.LogWatchDog(new { Query = closeQuery, Parameters = closeParam }))
                if (1 != cn.Execute(closeQuery, closeParam, tn))
                    return false;

            const string changeRefsQuery =
@"UPDATE CLAIM_ENTRY SET ORG=? WHERE CLAIM_TYPE='Claim' AND STATUS IN (0, 16) AND ORG=?";
            // Successor first, then the closing organization's ID, matching SET ORG=? and then
            // ORG=?.
            var changeRefsParam = new {SuccessorId = curSuccessorId, Id = id};
            using (var wd = _log.LogWatchDog(new { Query = changeRefsQuery, Parameters = changeRefsParam}))
                cn.Execute(changeRefsQuery, changeRefsParam, tn);

            return true;
        }

        /// <summary>
        /// History is written with action UPDATE from the organization as it was before closing.
        /// </summary>
        public bool CloseOrganization(SysUserData owner, string id)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                var organization = GetOrganization(cn, tn, id);
                if (!_StoreHistory(cn, tn, owner, organization, HistoryEnum.UPDATE))
                    return false;

                if (!CloseOrganization(cn, tn, id))
                    return false;

                tn.Commit();
            }
            return true;
        }
        #endregion

        #region CLDI

        /// <summary>
        /// Returns the first CLDIVISION_TREE row for a region and raion whose PARENT_INCOME lies
        /// between DateTime.MinValue and create. Unlike most queries here, it uses named @ markers
        /// with DynamicParameters, because IncomeInDateBetween adds its two bounds to the same
        /// parameter set.
        /// </summary>
        public CLDITreeData GetCLDI(DateTime create, int region, int raion)
        {
            var param = new DynamicParameters();
            var query = @"SELECT ID, PARENT_INCOME, VERSION, SORT, LVL, PARENT, REGION, GU, RAION, NAME
, CODE, DISTRICT_ID, DISTRICT_NAME 
FROM CLDIVISION_TREE t
WHERE REGION=@REGION AND RAION=@RAION AND @INCOME";

            param.Add("@REGION", region);
            param.Add("@RAION", raion);

            // For the field t.PARENT_INCOME, the helper adds @T_PARENT_INCOME_FROM and
            // @T_PARENT_INCOME_TO and returns (t.PARENT_INCOME between @T_PARENT_INCOME_FROM and
            // @T_PARENT_INCOME_TO), which replaces @INCOME.
            query = query.Replace("@INCOME", IncomeInDateBetween(param, null, create, "t.PARENT_INCOME"));

            using (var wd = _log.LogWatchDog(new { Args = new { Create = create, Region = region, Raion = raion }, Query = query, Parameters = param }))
                return Conn.Query<CLDITreeData>(query, param).FirstOrDefault();
        }

        /// <summary>
        /// Returns one stored CLDI upload with its file body, or null.
        /// </summary>
        public CLDIVISION_TREE_VERSIONS GetCLDIHistory(long id)
        {
            const string query = @"SELECT ID, INCOME, SYSUSER_ID, SYSUSER, FILENAME, FILEBODY 
	FROM CLDIVISION_TREE_VERSIONS WHERE ID=?";
            var param = new { id = id };
            using (var wd = _log.LogWatchDog(new { Query = query, Parameters = param}))
                return Conn.Query<CLDIVISION_TREE_VERSIONS>(query, param).FirstOrDefault();
        }

        /// <summary>
        /// Lists uploads newest first with the uploader's full name. A null filter throws
        /// ArgumentNullException. The uploader is read from the SysUserData XML stored in SYSUSER
        /// at upload time: XMLTABLE shreds it in the same default namespace that ToXmlDocument
        /// writes, so the two namespace strings must match or the path finds no SysUserData
        /// element.
        /// </summary>
        public CLDIVISION_TREE_VERSIONS_SIMPLE_LIST GetCLDISimpleHistory(SysUserData owner, CLDIHistoryFilter filter)
        {
            if (filter == null) throw new ArgumentNullException("filter");

            var cn = Conn;

            const string query =
@"SELECT 
        v.ID, 
        v.INCOME, 
        v.SYSUSER_ID,
        u.LNAME || ' ' || u.FNAME || ' ' || nvl(u.MNAME, '') as FULL_NAME,
        v.FILENAME
FROM CLDIVISION_TREE_VERSIONS v
,XMLTABLE(XMLNAMESPACES(DEFAULT 'http://schemas.vendor.example'),
   '$d/SysUserData' passing v.SYSUSER as ""d""
    columns
        LOGIN VARGRAPHIC(128) path 'Login'
        ,FNAME VARGRAPHIC(128) path 'FirstName'
        ,LNAME VARGRAPHIC(128) path 'LastName'
        ,MNAME VARGRAPHIC(128) path 'MiddleName'
        ,DIVISION INTEGER path 'Division'
) as u
ORDER BY v.INCOME DESC";

            using (var wd = _log.LogWatchDog(new { Owner = owner, Filter = filter, Query = query }))
                return new CLDIVISION_TREE_VERSIONS_SIMPLE_LIST(cn.Query<CLDIVISION_TREE_VERSIONS_SIMPLE>(query));
        }

        /// <summary>
        /// Saves an uploaded CLDI file and its tree as a new version. One DateTime.Now value stamps
        /// both the version row and every tree node's PARENT_INCOME, and the tree is built in
        /// memory before the transaction opens. The version row is inserted first because its
        /// generated ID is written onto each tree row.
        /// </summary>
        public void Store(SysUserData owner, string fileName, byte[] bytesData, List<CLDITreeItem> list)
        {
            var income = DateTime.Now;
            var tree = ToDb(income, list);
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                var version = StoreCLDIFileAndGetVersion(cn, tn, income, owner, fileName, bytesData);
                StoreCLDITree(cn, tn, version, tree);
                tn.Commit();
            }
        }

        /// <summary>
        /// Builds the tree in memory: a root node, two region nodes under it created with codes 87
        /// and 60, and under each region its GU groups and items. GU values up to 10 go under the
        /// first region and values above 10 under the second; only the first region receives
        /// district numbers. Districts are collected in first-seen order without duplicates, and
        /// that order fixes their numbers.
        /// </summary>
        private static List<CLDITreeData> ToDb(DateTime income, List<CLDITreeItem> items)
        {
            var list = new List<CLDITreeData>();
            var root = CLDITreeDataHelper.AddItem(list, income, "Все");
            var moscow = CLDITreeDataHelper.AddItem(list, income, root, 87, "Москва");
            var moscowRegion = CLDITreeDataHelper.AddItem(list, income, root, 60, "Московская область");

            var districts = new List<string>();
            foreach (var item in items)
            {
                var district = item.District;
                if (!string.IsNullOrEmpty(district) && !districts.Contains(district))
                {
                    districts.Add(district);
                }
            }

            // The districts list is passed only for the first region, so items under the second
            // region get no district.
            list.AddRange(AddRegion(items, income, moscow, (p => p.GU <= 10), districts));
            list.AddRange(AddRegion(items, income, moscowRegion, (p => p.GU > 10)));

            return list;
        }

        /// <summary>
        /// Adds one group node per distinct GU among the items that pass the predicate, then every
        /// item of that GU as a child of its group. Group names use one prefix for GU up to 10 and
        /// another above 10. When districts is given, an item's DISTRICT_ID is its district's
        /// 1-based position in that list: with districts [A, B], an item in B gets 2.
        /// </summary>
        private static List<CLDITreeData> AddRegion(List<CLDITreeItem> items, DateTime income, CLDITreeData parent, Func<CLDITreeItem, bool> predicate, List<string> districts = null)
        {
            var region = (int)parent.REGION;
            var retval = new List<CLDITreeData>();
            var gus = new Dictionary<int, CLDITreeData>();
            // Distinct yields each GU once, so gus.Add never meets a duplicate key.
            foreach (var gu in items.Where(predicate).Select(p => p.GU).Distinct())
            {
                var data = CLDITreeDataHelper.AddItem(retval, income, parent, gu, region,
                    gu <= 10 ? string.Format("ГУ-{0}", gu) : string.Format("У-{0}", gu));
                gus.Add(gu, data);
            }

            foreach (var guItem in gus)
            {
                var gu = guItem.Key;
                var parentVal = guItem.Value;
                foreach (var item in items.Where(p => p.GU.Equals(gu)))
                {
                    var data = CLDITreeDataHelper.AddItem(retval, income, parentVal, gu, item.Region, item.Raion,
                        item.Name);
                    if (districts != null && !string.IsNullOrEmpty(item.District))
                    {
                        data.DISTRICT_ID = districts.IndexOf(item.District) + 1;
                        data.DISTRICT_NAME = item.District;
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Inserts the version row, with the owner serialized as XML, and returns its generated ID.
        /// </summary>
        private long StoreCLDIFileAndGetVersion(IDbConnection cn, IDbTransaction tn, DateTime income, SysUserData owner, string fileName, byte[] bytesData)
        {
            var xmlDoc = ToXmlDocument(owner);
            const string query =
@"SELECT ID FROM NEW TABLE (
INSERT INTO CLDIVISION_TREE_VERSIONS(INCOME, SYSUSER_ID, SYSUSER, FILENAME, FILEBODY) 
	VALUES(?, ?, ?, ?, ?)
)";
            var param = new
            {
                INCOME = income,
                SYSUSER_ID = owner.ID,
                SYSUSER = xmlDoc,
                FILENAME = fileName,
                FILEBODY = bytesData
            };
            using (var wd = _log.LogWatchDog(new { Path = fileName, Data = owner, Query = query, Parameters = param }))
                return cn.Query<long>(query, param, tn).First();
        }

        /// <summary>
        /// Inserts every tree node with the version ID. A node that does not insert exactly one row
        /// throws ApplicationException, which abandons the whole upload. VERSION is set on the
        /// in-memory node only after its insert succeeds.
        /// </summary>
        private void StoreCLDITree(IDbConnection cn, IDbTransaction tn, long version, List<CLDITreeData> tree)
        {
            foreach (var item in tree)
            {
                const string query =
@"INSERT INTO CLDIVISION_TREE(ID, PARENT_INCOME, VERSION, SORT, LVL, PARENT, REGION, GU, RAION, NAME, CODE, DISTRICT_ID, DISTRICT_NAME) 
				VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                var param = new
                {
                    ID = item.ID,
                    PARENT_INCOME = item.PARENT_INCOME,
                    VERSION = version,
                    SORT = item.SORT,
                    LVL = item.LVL,
                    PARENT = item.PARENT,
                    REGION = item.REGION,
                    GU = item.GU,
                    RAION = item.RAION,
                    NAME = item.NAME,
                    CODE = item.CODE,
                    DISTRICT_ID = item.DISTRICT_ID,
                    DISTRICT_NAME = item.DISTRICT_NAME
                };
                using (var wd = _log.LogWatchDog(new { Item = item, Query = query, Parameters = param }))
                {
                    if (1 != cn.Execute(query, param, tn))
                        throw new ApplicationException();
                }
                item.VERSION = version;
            }
        }

        #endregion

        #region ClaimList
        /// <summary>
        /// Returns the response stored for a claim, or null when none exists.
        /// </summary>
        public ClaimResponseData GetClaimResponse(long id)
        {
            const string query =
@"SELECT 
    e.ID
    , e.INCOME
    , e.STATUS
    , e.OUTPUT
    , e.ERROR_TEXT as ERROR
    , e.FILENAME
    , e.DATA
    , e.MD5
FROM CLAIM_RESPONSE e
WHERE e.ID=?";
            var param = new { id = id };
            using (var wd = _log.LogWatchDog(new { Query = query, Parameters = param }))
                return Conn.Query<ClaimResponseData>(query, param).FirstOrDefault();
        }

        /// <summary>
        /// Marks a claim entry as delivered by setting SENDED to 2 and storing the delivery type,
        /// error code and message; returns true only for one updated row.
        /// </summary>
        private bool ClaimDelivered(IDbConnection cn, IDbTransaction tn, long id, ClaimDelivereInfoData info)
        {
            const string query =
@"UPDATE CLAIM_ENTRY 
	SET 
		SENDED = 2,
		SENDED_TYPE = ?,
		SENDED_ERROR_CODE = ?,
		SENDED_ERROR_MSG = ?
WHERE ID=?";
            var param = new { SndType = info.Type, SndErrCod = info.ErrorCode, SndErrMsg = info.ErrorMessage, ID = id};
            using (var wd = _log.LogWatchDog(new { InfoData = info, Query = query, Parameters = param}))
                return 1 == cn.Execute(query, param, tn);
        }

        /// <summary>
        /// The state before the change goes to CLAIM_HISTORY first. A failure in either step
        /// throws, so this method never fails silently.
        /// </summary>
        public void ClaimDelivered(SysUserData user, long id, ClaimDelivereInfoData info)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                var owner = user.ToHistory();
                owner.Access = GetAccess(cn, tn, owner.ID);
                var history = GetStatementStateHistory(cn, tn, id);
                if (!_StoreHistory(cn, tn, owner, history, HistoryEnum.UPDATE))
                    throw new ApplicationException("Failed to store history claim delivered");

                if (!ClaimDelivered(cn, tn, id, info))
                    throw new ApplicationException("Failed to store claim delivered");
                
                tn.Commit();
            }
        }

        #endregion

        #region Claim types settings

        /// <summary>
        /// Updates the settings of one claim type, found by T and C, outside any transaction;
        /// returns true when exactly one CLAIM_ENUM row changed.
        /// </summary>
        public bool ClaimChangeDuration(EnumItem item)
        {
            const string query =
@"UPDATE CLAIM_ENUM 
	SET 
		DISABLED=?,
		SHORT_NAME=?,
		D=?,
		D_INFO=?,
		D_WARN=?
WHERE T=? AND C=?";
            var param = new
            {
                DISABLED = ToField(item.DISABLED),
                SHORT_NAME = item.SHORT_NAME,
	            D = item.DURATION,
	            D_INFO = item.DURATION_INFO,
	            D_WARN = item.DURATION_WARN,
                T = item.CLAIM_TYPE,
                C = item.CLAIM_METHOD_CODE
            };
            using (var wd = _log.LogWatchDog(new { Item = item, Query = query, Parameters = param }))
                return 1 == Conn.Execute(query, param);
        }
        #endregion

        #region Claim delete
        /// <summary>
        /// Deletes the claim's response row and entry before its CLAIM_LIST row. Only the
        /// CLAIM_LIST delete must affect one row, because the response and the entry may be absent.
        /// </summary>
        private bool DeleteClaim(IDbConnection cn, IDbTransaction tn, long id)
        {
            const string removeResponseQuery = @"DELETE FROM CLAIM_RESPONSE WHERE ID=?";
            var removeResponseParam = new { Id = id };
            using(var wd = _log.LogWatchDog(new { Query = removeResponseQuery, Parameters = removeResponseParam}))
                cn.Execute(removeResponseQuery, removeResponseParam, tn);

            const string removeClaimQuery = @"DELETE FROM CLAIM_ENTRY WHERE ID=?";
            var removeClaimParam = new { Id = id };
            using(var wd = _log.LogWatchDog(new { Query = removeClaimQuery, Parameters = removeClaimParam}))
                cn.Execute(removeClaimQuery, removeClaimParam, tn);

            const string removeClaimListQuery = @"DELETE FROM CLAIM_LIST WHERE ID=?";
            var removeClaimListParam = new { Id = id };
            using (var wd = _log.LogWatchDog(new { Query = removeClaimListQuery, Parameters = removeClaimListParam }))
                if (1 != cn.Execute(removeClaimListQuery, removeClaimListParam, tn))
                    return false;

            return true;
        }

        /// <summary>
        /// Records the claim's current state with action DELETE before deleting.
        /// GetStatementStateHistory throws when the CLAIM_LIST row is missing, which stops the
        /// delete.
        /// </summary>
        public bool DeleteClaim(SysUserData user, long id)
        {
            var cn = Conn;
            using (var tn = cn.BeginTransaction())
            {
                var owner = user.ToHistory();
                owner.Access = GetAccess(cn, tn, owner.ID);
                var history = GetStatementStateHistory(cn, tn, id);
                if (!_StoreHistory(cn, tn, owner, history, HistoryEnum.DELETE))
                    return false;

                if (!DeleteClaim(cn, tn, id))
                    return false;

                tn.Commit();
            }
            return true;
        }
        #endregion

        #region Application

        /// <summary>
        /// Returns the stored path for an application name; First throws when DOWNLOADS has no row
        /// for that name.
        /// </summary>
        public string GetActualName(AppName name)
        {
            const string query = "SELECT path FROM downloads WHERE name = ?";
            var param = new {AppName = EnumHelper.Name(name)};
            using (var wd = _log.LogWatchDog(new { Query = query, Parameters = param }))
                return Conn.Query<string>(query, param).First();
        }

        /// <summary>
        /// Property order, actualName then AppName, matches PATH=? then NAME=?; returns true only
        /// for one updated row.
        /// </summary>
        public bool UpdateFile(AppName appName, string actualName)
        {
            const String query = @"UPDATE DOWNLOADS SET PATH = ? WHERE NAME=?";
            var param = new { actualName, AppName = EnumHelper.Name(appName) };
            using (var wd = _log.LogWatchDog(new { Query = query, Parameters = param }))
                return 1 == Conn.Execute(query, param);
        }

        #endregion

        #region CLDI filters

        /// <summary>
        /// Returns the regions with IDs 60 and 87, each code zero-padded to two characters by
        /// substr(100 + ID, 2, 2); for example, 7 becomes 107 and then 07.
        /// </summary>
        public IList<CLDIRegionData> GetRegions()
        {
            const string query = @"select substr(100 + r.ID, 2, 2) as CODE, trim(r.N) as NAME 
from REGION r
where r.ID in (60,87)
order by ID desc";
            using (var wd = _log.LogWatchDog(new { Query = query }))
                return Conn.Query<CLDIRegionData>(query).AsList();
        }

        /// <summary>
        /// Returns the distinct districts of region 87 from DIVISION_TREE, with codes padded to two
        /// characters in the same way.
        /// </summary>
        public IList<CLDIDistrictData> GetDistricts()
        {
            const string query = @"select distinct 
    substr(100 + REGION, 2, 2) as RegionCode
    , substr(100 + DISTRICT_ID, 2, 2) as CODE
    , DISTRICT_NAME as NAME 
from DIVISION_TREE t 
where REGION=87 and DISTRICT_ID is not null
order by 1, 2";
            using (var wd = _log.LogWatchDog(new { Query = query }))
                return Conn.Query<CLDIDistrictData>(query).AsList();
        }

        /// <summary>
        /// Returns raions with region and district codes padded to two characters and the raion
        /// code padded to three, such as 5 to 005, ordered by GU and SORT.
        /// </summary>
        public IList<CLDIRaionData> GetRaions()
        {
            const string query = @"select
    substr(100 + REGION, 2, 2) as RegionCode
    , substr(100 + DISTRICT_ID, 2, 2) as DistrictCode
    , substr(1000 + RAION, 2, 3) as Code
    , t.NAME
from DIVISION_TREE t
where t.RAION is not null
order by t.GU, t.SORT";
            using (var wd = _log.LogWatchDog(new { Query = query }))
                return Conn.Query<CLDIRaionData>(query).AsList();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Maps a bool to the 1 or 0 that the flag columns hold.
        /// </summary>
        private static int ToField(bool value)
        {
            return value ? 1 : 0;
        }

        /// <summary>
        /// Serializes a value with XmlSerializer under a fixed default namespace into memory,
        /// rewinds the stream, and loads it into an XmlDocument with whitespace ignored.
        /// GetCLDISimpleHistory expects this same namespace when it reads stored user XML back.
        /// </summary>
        private static XmlDocument ToXmlDocument<T>(T input)
        {
            var xmlSerializer = new XmlSerializer(typeof(T), "http://schemas.vendor.example");
            XmlDocument xmlDocument = null;

            using (var mem = new MemoryStream())
            {
                xmlSerializer.Serialize(mem, input);
                mem.Position = 0;

                var readerSettings = new XmlReaderSettings { IgnoreWhitespace = true };
                using (var xmlReader = XmlReader.Create(mem, readerSettings))
                {
                    xmlDocument = new XmlDocument();
                    xmlDocument.Load(xmlReader);
                }
            }

            return xmlDocument;
        }

        /// <summary>
        /// Admins get 0=0; everyone else gets the field restricted to the children of their
        /// division in DIVISION_CHILDS. Format index {1} is the column and {0} the division, so
        /// division 12 with u.code gives u.code in (select distinct b.CH from DIVISION_CHILDS b
        /// where b.P=12).
        /// </summary>
        private static string InOwnerDivisionsFilter(SysUserData owner, string field = "CODE")
        {
            if (owner.IsAdmin)
                return "0=0";

            return String.Format("{1} in (select distinct b.CH from DIVISION_CHILDS b where b.P={0})", owner.Division, field);
        }

        /// <summary>
        /// Adds FROM and TO bounds, named after the field upper-cased with dots turned into
        /// underscores, to param and returns a BETWEEN condition on them; a missing bound becomes
        /// DateTime.MinValue or DateTime.MaxValue. With both bounds null, no parameter is added and
        /// the condition is (0=0).
        /// </summary>
        private static string IncomeInDateBetween(DynamicParameters param, DateTime? from, DateTime? to, string field = "e.INCOME")
        {
            if (from == null && to == null)
                return "(0=0)";

            var fld = field.ToUpper().Replace(".", "_");

            param.Add(String.Format("@{0}_FROM", fld), @from ?? DateTime.MinValue);
            param.Add(String.Format("@{0}_TO", fld), to ?? DateTime.MaxValue);

            var retval = String.Format("({0} between @{1}_FROM and @{2}_TO)", field, fld, fld);
            return retval;
        }

        /// <summary>
        /// An organization filter takes precedence: when org is given, the division filter is the
        /// no-op (2=2); otherwise the user's own or the requested division restricts the region and
        /// raion columns.
        /// </summary>
        public DivisionOrOrgFilter WhereDivisionOrOrgFilter(SysUserData user, long? division, string org, string regCol,
            string raiCol, string orgCol)
        {
            var retval = new DivisionOrOrgFilter();
            retval.Org = WhereOrgFilter(org, orgCol);
            retval.DivisionFilter = "(2=2)";
            if (string.IsNullOrEmpty(org))
            {
                retval.DivisionFilter = WhereDivisionFilterInReRa(user, division, regCol, raiCol);
            }
            return retval;
        }

        /// <summary>
        /// Inlines the org value as a quoted literal with single quotes doubled, so O'K becomes
        /// 'O''K'; an empty org gives ( 1=1 ).
        /// </summary>
        public string WhereOrgFilter(string org, string orgCol = "e.ORG")
        {
            if (string.IsNullOrEmpty(org))
                return String.Format("( 1=1 )");

            return String.Format("( {0} = '{1}' )", orgCol, org.Replace("'", "''"));
        }

        /// <summary>
        /// An admin with no division requested sees everything. Otherwise the (region, raion) pair
        /// must appear in DIVISION_RERA for the requested division, or for the user's own division
        /// when none is requested.
        /// </summary>
        public string WhereDivisionFilterInReRa(SysUserData user, long? division, string regCol, string raiCol)
        {
            if (user.IsAdmin && (division == null))
                return "(1=1)";

            if (division != null)
            {
                return
                    String.Format("( ({0}, {1}) IN (SELECT DISTINCT RE, RA FROM DIVISION_RERA WHERE CODE={2}) )", regCol, raiCol, division.Value);
            }
            else
            {
                return
                    String.Format("( ({0}, {1}) IN (SELECT DISTINCT RE, RA FROM DIVISION_RERA WHERE CODE={2}) )",
                        regCol, raiCol, user.Division);
            }
        }

        /// <summary>
        /// Same rule as WhereDivisionFilterInReRa for a single code column: its first six
        /// characters must equal the region and raion, each padded to three digits; for example, RE
        /// 87 with RA 5 gives 087005.
        /// </summary>
        public string WhereOrgFilter(SysUserData user, long? division, string eCol)
        {
            if (user.IsAdmin && (division == null))
                return "(1=1)";

            if (division != null)
            {
                return
                    String.Format(
                        "SUBSTR({0}, 1, 6) IN ( SELECT SUBSTR(1000 + flt.RE, 2, 3) || SUBSTR(1000 + flt.RA, 2, 3) FROM DIVISION_RERA flt WHERE flt.Code={1} )",
                        eCol, division.Value);
            }
            else
            {
                return
                    String.Format(
                        "SUBSTR({0}, 1, 6) IN ( SELECT SUBSTR(1000 + flt.RE, 2, 3) || SUBSTR(1000 + flt.RA, 2, 3) FROM DIVISION_RERA flt WHERE flt.Code={1} )",
                        eCol, user.Division);
            }
        }

        /// <summary>
        /// Restricts a user-division column to the children of the requested division, or of the
        /// user's own division when none is given; admins with no division requested get (1=1).
        /// </summary>
        public string WhereDivisionFilter(SysUserData user, long? division, string uCol)
        {
            if (user.IsAdmin && (division == null))
                return "(1=1)";

            if (division != null)
            {
                return String.Format("( {0} IN (SELECT DISTINCT CH FROM DIVISION_CHILDS WHERE P={1}) )", uCol, division.Value);
            }
            else
            {
                return String.Format("( {0} IN (SELECT DISTINCT CH FROM DIVISION_CHILDS WHERE P={1}) )", uCol, user.Division);
            }
        }

        #endregion
    }
}
