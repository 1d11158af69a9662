/*
 * Holds one registry row as flat fields: strings for most columns, including the A_-prefixed
 * group, and two non-nullable DateTime values, BIRTHDAY and DATA_PENS, which default to
 * DateTime.MinValue when not set.
 */
using System;
using JetBrains.Annotations;

namespace UniversalQuery.Data.Entities.Registry
{
	public class RegistryItemData
	{
		public string FAM { get; set; }
		public string IM { get; set; }
		public string OT { get; set; }
		public DateTime BIRTHDAY { get; set; }
		public string SEX { get; set; }
		public string SNILS { get; set; }
		public string A_INDEX { get; set; }
		public string A_REGION { get; set; }
		public string A_RN { get; set; }
		public string A_RAYON { get; set; }
		public string A_NAS { get; set; }
		public string A_STREET { get; set; }
		public string A_DOM { get; set; }
		public string A_KORP { get; set; }
		public string A_STROEN { get; set; }
		public string A_KV { get; set; }
		public string OSNOV { get; set; }
		public DateTime DATA_PENS { get; set; }
		public string PRIM { get; set; }
		public string DEL { get; set; }
	}
}
