namespace Legacy.Request
{
	internal sealed partial class ModelToRawChecker : RequestModelChecker
	{
		/// <summary>
		/// Cast selects MsgList's IEnumerable&lt;MsgItem&gt; constructor overload for the null
		/// argument.
		/// </summary>
		public ModelToRawChecker() : this(new UniversalQuery.Validation.MsgList((System.Collections.Generic.IEnumerable<UniversalQuery.Validation.MsgItem>)null))
		{
		}
		public ModelToRawChecker(UniversalQuery.Validation.MsgList list) : base(list)
		{
		}
	}
}
