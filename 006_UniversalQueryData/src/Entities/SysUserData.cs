/*
 * Represents an application user that is also its own .NET principal and identity, so it can be
 * passed to any code that checks roles through IPrincipal. Data-annotation attributes carry
 * validation rules and display labels. The role flags cascade downward through their getters, and
 * IsInRole and GetRoles read those derived values rather than the stored fields. Roles holds the
 * role strings, and Roles.Cache collects them into the array that GetRoles filters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Security.Principal;
using JetBrains.Annotations;

namespace UniversalQuery.Data.Entities
{
	public sealed class SysUserData : IPrincipal, IIdentity
	{
		public static class Roles
		{
			public const string Administrator = "admin";
			public const string Leader = "leader";
			public const string TeamLeader = "team_lead";
			public const string Employee = "claim";
			public const string Any = "any";
			public static class Cache
			{
				/// <summary>
				/// Reads every public field of Roles through reflection, which gives the five
				/// constants; their order is not guaranteed. Any non-constant public field added to
				/// Roles would make GetRawConstantValue throw.
				/// </summary>
				public readonly static string[] values = typeof(Roles).GetFields().Select(p => p.GetRawConstantValue().ToString()).ToArray();
			}
		}
		/// <summary>
		/// The authentication type defaults to "Basic" until it is set.
		/// </summary>
		private string _authenticationType = AuthenticationSchemes.Basic.ToString();
		private string _login;
		public long ID { get; set; }
		[NotNull,Display(Name = "Логин"),Required(AllowEmptyStrings = false, ErrorMessage = "Необходимо указать логин пользователя"), StringLength(128, MinimumLength = 1)]
		public string Login
		{
			get { return _login; }
			// Login is trimmed and upper-cased with the invariant culture, so " user1 " is stored
			// as "USER1". Null stays null.
			set { _login = value == null ? null : value.Trim().ToUpperInvariant(); }
		}
		[NotNull]
		[Display(Name = "Имя")]
		[Required(AllowEmptyStrings = false, ErrorMessage = "Необходимо указать имя пользователя"), StringLength(128, MinimumLength = 1)]
		public string FirstName { get;set;}

		[NotNull]
		[Display(Name = "Фамилия")]
		[Required(AllowEmptyStrings = false, ErrorMessage = "Необходимо указать фамилию пользователя"), StringLength(128, MinimumLength = 1)]
		public string LastName { get; set; }

		[NotNull]
		[Display(Name = "Отчество")]
		[StringLength(128, ErrorMessage = "Необходимо указать отчество пользователя")]
		public string MiddleName { get; set; }

		[Display(Name = "Код подразделения устарел")]
		public bool IsObsoleteDivision { get; set; }

		/// <summary>
		/// The pattern is checked against the number's text, so only values from 100000000 to
		/// 999999999 pass.
		/// </summary>
		[Display(Name = "Код подразделения")]
		[Required(AllowEmptyStrings = false, ErrorMessage = "Необходимо указать код подразделения")]
		[RegularExpression(@"^[0-9]{9}$", ErrorMessage = "Код подразделения состоит из 9 цифр")]
		public int Division { get; set; }

		[Display(Name = "E-Mail")]
		[RegularExpression(@"^([a-zA-Z0-9_.+-])+\@(([a-zA-Z0-9-])+\.)+([a-zA-Z0-9]{2,4})+$", ErrorMessage = "Необходимо указать адрес электронной почты")]
		public string EMail { get; set; }

		[Display(Name = "Телефон")]
		[Required(AllowEmptyStrings = false, ErrorMessage = "Необходимо указать телефон сотрудника")]
		public string Phone { get; set; }

		[NotNull]
		[Display(Name = "Должность")]
		[Required(AllowEmptyStrings = false, ErrorMessage = "Необходимо указать должность сотрудника"), StringLength(128, MinimumLength = 1)]
		public string Position { get; set; }

		[Display(Name = "Заблокирован")]
		public bool Disabled { get; set; }

		[Display(Name = "Системный администратор")]
		public bool IsAdmin { get; set; }

		[Display(Name = "Администратор")]
		public bool IsLeader { get { return IsAdmin || _isLeader; } set { _isLeader = value; } }
		private bool _isLeader;

		[Display(Name = "Руководитель")]
		public bool IsTeamLeader { get { return IsAdmin || IsLeader || _isTeamLeader; } set { _isTeamLeader = value; } }
		private bool _isTeamLeader;

		[Display(Name = "Исполнитель")]
		public bool IsEmployee { get { return IsAdmin || IsLeader || IsTeamLeader || _isEmployee; } set { _isEmployee = value; } }
		private bool _isEmployee;

		public bool IsAuthenticated { get; set; }

		public string AuthenticationType { get { return _authenticationType; } set { _authenticationType = value; } }

		bool IPrincipal.IsInRole(string role)
		{
			// A disabled user matches no role. An admin matches any role string, even an unknown
			// one. Other users never match "admin", because the loop does not test it. A null role
			// throws at Split, except for disabled users and admins, who return first.
			if (Disabled) return false;
			if (IsAdmin) return true;
			// role may list several names separated by commas, matched without regard to case; the
			// user needs any one of them.
			foreach (string part in role.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				// Through the cascade, "any" reduces to IsEmployee. For example, a team leader
				// asking for "leader,claim" fails on "leader" and passes on "claim".
				if (Roles.Any.Equals(part, StringComparison.InvariantCultureIgnoreCase) && (IsEmployee || IsTeamLeader || IsLeader))
					return true;

				if (Roles.Leader.Equals(part, StringComparison.InvariantCultureIgnoreCase) && IsLeader)
					return true;

				if (Roles.TeamLeader.Equals(part, StringComparison.InvariantCultureIgnoreCase) && IsTeamLeader)
					return true;

				if (Roles.Employee.Equals(part, StringComparison.InvariantCultureIgnoreCase) && IsEmployee)
					return true;
			}
			return false;
		}

		IIdentity IPrincipal.Identity { get { return this; } }

		string IIdentity.Name { get { return Login; } }
		string IIdentity.AuthenticationType { get { return AuthenticationType; } }
		bool IIdentity.IsAuthenticated { get { return IsAuthenticated; } }

		public override string ToString()
		{
			// Falls back to Login when the first or last name is empty. Otherwise it uses
			// initials, so "Last", "First" and "Middle" give "Last F.M.".
			if (string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName))
				return Login;
			if (!string.IsNullOrEmpty(MiddleName))
				return $"{LastName} {FirstName.Substring(0, 1)}.{MiddleName.Substring(0, 1)}.";
			return $"{LastName} {FirstName}";
		}

		public string GetFullName()
		{
			// Gives the same fallback as ToString, but with the full names.
			if (string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName))
				return Login;
			if (!string.IsNullOrEmpty(MiddleName))
				return $"{LastName} {FirstName} {MiddleName}";
			return $"{LastName} {FirstName}";
		}

		public bool IsNewbie { get; set; }

		public string[] GetRoles() 
		{
			IPrincipal principal = this;
			// Keeps each cached role name this user passes in IsInRole. A disabled user gets none,
			// an admin gets all five, and a plain employee gets "claim" and "any".
			return Roles.Cache.values.Where(principal.IsInRole).ToArray();
		}
	}
}
