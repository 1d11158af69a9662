/*
 * Converts live entities into flat history records. The claim item overload copies only identity,
 * body and status, and fixes Version at -1. The state-change overload copies the base fields, then
 * each optional group only when it is present. The user overload copies the profile and role
 * flags, while SysUserHistory starts with an empty Access array.
 */
using System;
using System.Text;
using UniversalQuery.Data.Entities;

namespace UniversalQuery.Data.Entities.History
{
	public static class DbConvert
	{
		public static StatementStateHistory ToHistory(this ClaimItemData data, long id)
		{
			return new StatementStateHistory
			       	{
			       		ID = id,
			       		Type = data.ClaimType,
			       		Code = data.ClaimCode,
			       		Body = data.Body,
			       		Version = -1,
			       		CurrentState = data.Status
			       	};
		}

		/// <summary>
		/// The Body XML is encoded as UTF-8 without a byte-order mark.
		/// </summary>
		public static StatementStateHistory ToHistory(this ChangeStatementState data)
		{
			var res = new StatementStateHistory
			          	{
			          		ID = data.ID,
			          		Type = data.Type,
			          		Code = data.Code,
			          		Body = new UTF8Encoding(false).GetBytes(data.Body.OuterXml),
			          		Version = data.Version,
			          		CurrentState = data.CurrentState
			          	};
			// Each optional group is copied only when it is present, so missing groups leave their
			// history fields null.
			if (data.NextStatus != null)
			{
				res.NextState = data.NextStatus.StatusInt;
				res.Comments = data.NextStatus.Comments;
				res.Mark = data.NextStatus.Mark;
				res.Buffer = data.NextStatus.Buffer;
				res.Md5 = data.NextStatus.Md5;
				res.FileName = data.NextStatus.FileName;
			}
			if (data.NextReRa != null)
			{
				res.NextRegion = data.NextReRa.Region;
				res.NextRaion = data.NextReRa.Raion;
			}
			res.Sended = data.Sended;
			if (data.ResponseStatus != null)
			{
				// ResponseStatus is stored as its int value.
				res.ResponseStatus = (int) data.ResponseStatus.Value;
			}
			if (data.AttachedFile != null)
			{
				res.AttachedFileName = data.AttachedFile.FileName;
				res.AttachedBody = data.AttachedFile.Body;
				res.AttachedMd5Bytes = data.AttachedFile.Md5Bytes;
			}
			return res;
		}

		public static SysUserHistory ToHistory(this SysUserData data)
		{
			// The role flags are read through SysUserData's cascading getters. An admin is
			// therefore recorded with IsLeader, IsTeamLeader and IsEmployee all true, even if
			// those were never set. Access is not copied and stays the empty array.
			return new SysUserHistory
			       	{
			       		ID = data.ID,
			       		Login = data.Login,
			       		FirstName = data.FirstName,
			       		LastName = data.LastName,
			       		MiddleName = data.MiddleName,
			       		Division = data.Division,
			       		EMail = data.EMail,
			       		Phone = data.Phone,
			       		Position = data.Position,
			       		Disabled = data.Disabled,
			       		IsAdmin = data.IsAdmin,
			       		IsLeader = data.IsLeader,
			       		IsTeamLeader = data.IsTeamLeader,
			       		IsEmployee = data.IsEmployee
			       	};
		}
	}

	public class SysUserHistory
	{
		public long ID { get; set; }
		public string Login { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string MiddleName { get; set; }
		public int Division { get; set; }
		public string EMail { get; set; }
		public string Phone { get; set; }
		public string Position { get; set; }
		public bool Disabled { get; set; }
		public bool IsAdmin { get; set; }
		public bool IsLeader { get; set; }
		public bool IsTeamLeader { get; set; }
		public bool IsEmployee { get; set; }
		public SysAccessData[] Access { get; set; }

		public SysUserHistory()
		{
			// Starts Access as an empty array, so it is not null until something assigns it.
			Access = new SysAccessData[0];
		}
	}
}
