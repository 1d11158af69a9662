/*
 * Declares the storage contract for the data layer: raw SQL queries mapped to typed lists over an
 * exposed IDbConnection, and load, add, store and delete operations for users, access rights,
 * divisions, claims, registries, organizations, CLDI trees and application files. Many write
 * methods take the acting SysUserData owner as their first argument. The interface extends
 * IDisposable, so callers should dispose an instance when they are finished with it. A group of
 * Where methods builds SQL filter fragments from a user, division or organization code, for
 * callers that compose their own queries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO.Compression;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using Dapper;
using JetBrains.Annotations;
using NLog;
using UniversalQuery.Data.Entities;
using UniversalQuery.Data.Entities.Application;
using UniversalQuery.Data.Entities.CLDI;
using UniversalQuery.Data.Entities.History;
using UniversalQuery.Data.Entities.Registry;
using UniversalQuery.Framework;
using Wintegra.Data;

namespace UniversalQuery.Data {
	public interface IStorageData : IDisposable {

		Logger GetLogger();

		IDbConnection Conn { get; }

		/// <summary>
		/// Each overload runs the given SQL text and maps the rows to T. The templateObject
		/// overloads let the compiler infer T from an example value, so T can be an anonymous type.
		/// </summary>
		IList<T> QueryObjects<T>([NotNull] string query);

		IList<T> QueryObjects<T>([NotNull] string query, [NotNull] object paramObject);

		IList<T> QueryObjects<T>([NotNull] string query, [NotNull] T templateObject);

		IList<T> QueryObjects<T>([NotNull] string query, [NotNull] object paramObject, [NotNull] T templateObject);

		bool ChangeClaim([NotNull] ChangeStatementState change);

		#region пользователи

		[NotNull]
		[ItemNotNull]
		SysUserData[] GetAdmins();

		[CanBeNull]
		SysUserData GetUserByLogin([NotNull] string name);

		[ItemNotNull]
		SysUserData[] GetManyUsers([NotNull] SysUserData owner, bool? disabled = false, long? division = null);

		[CanBeNull]
		SysUserData GetUser(long id);

		/// <summary>
		/// Add and Store are overloaded on the data type: users, organizations, access lists and
		/// CLDI files share these names, so the argument type selects the operation.
		/// </summary>
		long Add([NotNull] SysUserData owner, [NotNull] SysUserData data);

		bool Store([NotNull] SysUserData owner, [NotNull] SysUserData data);

		#endregion

		#region доступы

		[ItemNotNull]
		SysAccessData[] GetAccess(long id);

		/// <summary>
		/// The JetBrains CollectionAccess Read annotation tells code analysis that the data array
		/// is only read, not modified.
		/// </summary>
		[CollectionAccess(CollectionAccessType.Read)]
		bool Store([NotNull] SysUserData owner, long id, [ItemNotNull] SysAccessData[] data);

		#endregion

		#region дивизионы

		[ItemNotNull]
		DivisionData[] GetDivisions([NotNull] SysUserData owner);

		#endregion

		#region заявления

		/// <summary>
		/// InsertZip and UpdateZip are overloaded for claim lists here and for registry lists
		/// below.
		/// </summary>
		long InsertZip([NotNull] SysUserData owner, [NotNull] ClaimListData data);

		bool UpdateZip([NotNull] SysUserData owner, long id, [NotNull] ClaimListData data);

		[CanBeNull]
		ClaimZipData GetClaimZip(long id);

		[CanBeNull]
		ClaimBodyData GetClaimBody(long id);

		/// <summary>
		/// Ищет одно или несколько заявлений по карточке субъекта и по типу (в транзакции через dapper). 
		/// Если тип заявления state_resp, то он рассматривается как "REESTR";
		/// в противном случае поиск ведется в таблице CLAIMBODY.
		/// </summary>
		/// <param name="type">Тип заявления или null</param>
		/// <param name="snils">СНИЛС субъекта (обязательный параметр)</param>
		/// <returns>Найденные шапки заявлений</returns>
		[NotNull]
		[ItemNotNull]
		IList<ClaimBodyData> FindClaimBodyList(string type, string snils);

		#endregion

		#region реестры

		long InsertZip([NotNull] SysUserData owner, [NotNull] RegistryListData data);

		bool UpdateZip([NotNull] SysUserData owner, long id, [NotNull] RegistryListData data);

		[CanBeNull]
		RegistryZipData GetRegistryZip(long id);

		bool DeleteRegistry([NotNull] SysUserData owner, long id);

		#endregion

		#region РЕРА(А)

		/// <summary>
		/// By default the result is limited by onlyMoscow and hides non-visible entries, while
		/// non-division entries are kept; the returned document is never null.
		/// </summary>
		[NotNull]
		XmlDocument GetReRa(
			[NotNull] SysUserData user,
			[NotNull] string currentCode,
			bool onlyMoscow = true,
			bool supressNonDivisions = false,
			bool supressNonVisible = true);

		#endregion

		#region типы заявлений

		/// <summary>
		/// Returns the claim types as an array, while both GetClaimTypes overloads return them as
		/// an XmlDocument, either by key or for a user with the current type and code.
		/// </summary>
		ClaimTypeData[] GetAllClaimTypes();

		[NotNull]
		XmlDocument GetClaimTypes(string key = null);

		[NotNull]
		XmlDocument GetClaimTypes([NotNull] SysUserData user, string currentType = null, string currentCode = null);

		#endregion

		#region организации

		/// <summary>
		/// Organizations are keyed by a string id, unlike users, claims and registries, which use
		/// long ids.
		/// </summary>
		Organization GetOrganization([NotNull] string id);

		[NotNull]
		string Add([NotNull] SysUserData owner, [NotNull] Organization data);

		bool Store([NotNull] SysUserData owner, [NotNull] Organization data);

		bool DeleteOrganization([NotNull] SysUserData owner, [NotNull] string id);

		bool CloseOrganization([NotNull] SysUserData owner, [NotNull] string id);

		#endregion

		#region ЦЛДИ

		/// <summary>
		/// Looks up a tree by creation date, region and raion; the result may be null.
		/// </summary>
		[CanBeNull]
		CLDITreeData GetCLDI(DateTime create, int region, int raion);

		[CanBeNull]
		CLDIVISION_TREE_VERSIONS GetCLDIHistory(long id);

		[NotNull]
		[ItemNotNull]
		CLDIVISION_TREE_VERSIONS_SIMPLE_LIST GetCLDISimpleHistory(
			[NotNull] SysUserData owner,
			[NotNull] CLDIHistoryFilter filter);

		/// <summary>
		/// Receives the file name, its raw bytes and the parsed item list, whose entries may be
		/// null.
		/// </summary>
		void Store([NotNull] SysUserData owner, [NotNull] string fileName, [NotNull] byte[] bytesData,
			[NotNull] [ItemCanBeNull] List<CLDITreeItem> list);

		#endregion

		#region дополнительные вакханалии

		[CanBeNull]
		ClaimResponseData GetClaimResponse(long id);

		/// <summary>
		/// Both owner and info may be null.
		/// </summary>
		void ClaimDelivered([CanBeNull] SysUserData owner, long id, [CanBeNull] ClaimDelivereInfoData info);

		/// <summary>
		/// Меняет продолжительность действия заявления
		/// </summary>
		/// <param name="item">Заявление</param>
		bool ClaimChangeDuration([CanBeNull] EnumItem item);

		#endregion

		#region удаление

		/// <summary>
		/// Here owner may be null, unlike DeleteRegistry and DeleteOrganization, where it is
		/// required.
		/// </summary>
		bool DeleteClaim([CanBeNull] SysUserData owner, long id);

		#endregion

		#region файлы

		/// <summary>
		/// Pairs with UpdateFile, which records a new actual name for the same AppName.
		/// </summary>
		[ItemNotNull]
		string GetActualName(AppName name);

		bool UpdateFile(AppName appName, [ItemNotNull] string actualName);

		#endregion

		IList<CLDIRegionData> GetRegions();

		IList<CLDIDistrictData> GetDistricts();

		IList<CLDIRaionData> GetRaions();

		/// <summary>
		/// Returns a DivisionOrOrgFilter object rather than a string. The default column names
		/// assume the query aliases its tables as s and e; pass other names when it does not.
		/// </summary>
		DivisionOrOrgFilter WhereDivisionOrOrgFilter(SysUserData user, long? division,
			string org,
			string regCol = "s.REG", string raiCol = "s.RAI", string orgCol = "e.ORG");

		/// <summary>
		/// The two WhereOrgFilter overloads build the filter from an explicit org code or from a
		/// user and optional division.
		/// </summary>
		string WhereOrgFilter(string org, string orgCol = "e.ORG");

		string WhereDivisionFilterInReRa(SysUserData user, long? division = null,
			string regCol = "s.REG", string raiCol = "s.RAI");

		string WhereOrgFilter(SysUserData user, long? division = null, string eCol = "e.ORG");

		/// <summary>
		/// Filters on the user's division column, u.DIVISION by default.
		/// </summary>
		string WhereDivisionFilter(SysUserData user, long? division = null, string uCol = "u.DIVISION");
	}
}
