using System;
using System.Linq.Expressions;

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

		/// <summary>
		/// The routes of this checker all start at its wrapper.
		/// </summary>
		private void RouteEnter(Expression<Func<ModelToRawCheckerWrapper, object>> expressionName, Expression<Func<ModelToRawCheckerWrapper, object>> expressionCode = null)
		{
			RouteEnter<ModelToRawCheckerWrapper>(expressionName, expressionCode);
		}
	}
}
