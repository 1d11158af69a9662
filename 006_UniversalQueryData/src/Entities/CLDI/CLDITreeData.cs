/*
 * Builds a flat list of tree nodes at levels 0 to 3. Each AddItem overload creates a node with a
 * fresh ID, links it to its parent through the parent's ID, and numbers it by its position in the
 * list. Each deeper level fills one more of REGION, GU and RAION, and CODE folds those three into
 * a single number. CLDITreeItem is a separate flat record built from the same parts plus a
 * district name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UniversalQuery.Data.Entities.CLDI
{
	public static class CLDITreeDataHelper
	{
		public static CLDITreeData AddItem(this List<CLDITreeData> list, DateTime income, string name)
		{
			// A root node has no PARENT or codes. SORT is the list count before the add, so nodes
			// are numbered 0, 1, 2 in insertion order.
			var res = new CLDITreeData { ID = CLDITreeData.CreateID(), PARENT_INCOME = income, SORT = list.Count, LVL = 0, NAME = name };
			list.Add(res);
			return res;
		}

		public static CLDITreeData AddItem(this List<CLDITreeData> list, DateTime income, CLDITreeData parent, int region, string name)
		{
			// The parent must not be null, because its ID is read. SORT keeps counting across all
			// levels, so a child added after three nodes gets 3.
			var res = new CLDITreeData { ID = CLDITreeData.CreateID(), PARENT_INCOME = income, PARENT = parent.ID, SORT = list.Count, LVL = 1, REGION = region, NAME = name };
			list.Add(res);
			return res;
		}

		public static CLDITreeData AddItem(this List<CLDITreeData> list, DateTime income, CLDITreeData parent, int gu, int region, string name)
		{
			var res = new CLDITreeData { ID = CLDITreeData.CreateID(), PARENT_INCOME = income, PARENT = parent.ID, SORT = list.Count, LVL = 2, GU = gu, REGION = region, NAME = name };
			list.Add(res);
			return res;
		}

		public static CLDITreeData AddItem(this List<CLDITreeData> list, DateTime income, CLDITreeData parent, int gu, int region, int raion, string name)
		{
			var res = new CLDITreeData { ID = CLDITreeData.CreateID(), PARENT_INCOME = income, PARENT = parent.ID, SORT = list.Count, LVL = 3, GU = gu, REGION = region, RAION = raion, NAME = name };
			list.Add(res);
			return res;
		}
	}

	public class CLDITreeData
	{
		/// <summary>
		/// Uses the Guid "N" format, upper-cased: 32 hex characters with no hyphens.
		/// </summary>
		public static string CreateID() { return Guid.NewGuid().ToString("N").ToUpper(); }
		public string ID { get; set; }
		public DateTime PARENT_INCOME { get; set; }
		public long VERSION { get; set; }
		public int SORT { get; set; }
		public int LVL { get; set; }
		public string PARENT { get; set; }
		public int? REGION { get; set; }
		public int? GU { get; set; }
		public int? RAION { get; set; }
		public string NAME { get; set; }

		private long? _code;

		public long CODE
		{
			get
			{
				// CODE is computed on first read and then cached, so later changes to REGION, GU
				// or RAION do not change it, and the setter replaces it. For example, REGION 5, GU
				// 12 and RAION 3 give 50,000,000 + 1,200,000 + 3 = 51,200,003, and a node with no
				// REGION gives 990,000,000.
				if (!_code.HasValue)
					_code = (((REGION ?? 99) * 10000000) + ((GU ?? 0) * 100000) + (RAION ?? 0));
				return _code.Value;
			}
			set { _code = value; }
		}

		public int? DISTRICT_ID { get; set; }
		public string DISTRICT_NAME { get; set; }
	}

	public class CLDITreeItem
	{
		public int Region { get; set; }
		public int GU { get; set; }
		public int Raion { get; set; }
		public string Name { get; set; }
		public string District { get; set; }
	}
}
