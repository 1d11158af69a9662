/*
 * Holds one flat record of a statement's state change. DbConvert.ToHistory fills it, and the
 * fields from NextState onward stay null unless the source carried the matching optional parts.
 */
namespace UniversalQuery.Data.Entities.History
{
	public class StatementStateHistory
	{
		public long ID { get; set; }
		public string Type { get; set; }
		public string Code { get; set; }
		public byte[] Body { get; set; }
		public long Version { get; set; }
		public int CurrentState { get; set; }
		public int? NextState { get; set; }
		public string Comments { get; set; }
		public string Mark { get; set; }
		public byte[] Buffer { get; set; }
		public byte[] Md5 { get; set; }
		public string FileName { get; set; }
		public bool? Sended { get; set; }
		public string SendedType { get; set; }
		public string SendedErrCode { get; set; }
		public string SendedErrMsg { get; set; }
		
		public int? ResponseStatus { get; set; }
		public int? NextRegion;
		public int? NextRaion;

		public string AttachedFileName;
		public byte[] AttachedBody;
		public byte[] AttachedMd5Bytes;
	}
}
