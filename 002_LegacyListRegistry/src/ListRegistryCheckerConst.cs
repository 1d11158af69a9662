#region  Using


#endregion

namespace Legacy.ListRegistry
{
	/// <summary>
	/// Константы для проверки Реестра
	/// </summary>
	public static class ListRegistryCheckerConst
	{
		#region Fields

		/// <summary>
		/// Label for the future pensioners list check.
		/// </summary>
		public static readonly string ClaimMethodName = "Список будущих пенсионеров";

		#endregion
	}
}
