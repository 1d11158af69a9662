using System;
using System.Linq.Expressions;

namespace Legacy.Request
{
	internal sealed partial class ModelToRawChecker : RequestModelChecker
	{
		public ModelToRawChecker() : this(new UniversalQuery.Validation.MsgList())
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
