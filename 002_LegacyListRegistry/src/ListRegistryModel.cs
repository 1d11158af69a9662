using System.Collections.Generic;
using Legacy.ListRegistry.Entities;

namespace Legacy.ListRegistry
{
	/// <summary>
	/// Result of a load. Items starts as an empty list.
	/// </summary>
	public class ListRegistryModel 
	{
		#region Fields

		private List<RegistryLine> _items;

		#endregion

		#region  .Ctor

		public ListRegistryModel()
		{
			_items = new List<RegistryLine>();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Список сформированных записей множества записей o предстоящих назначениях страховой пенсии для a передачи в ПФР в целях осуществления расчетов размеров пенсий. 
		/// </summary>
		public List<RegistryLine> Items
		{
			get { return _items; }
			set { _items = value; }
		}

		#endregion
	}
}
