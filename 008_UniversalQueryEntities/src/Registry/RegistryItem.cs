/*
 * Plain record of upper-case properties. All of them are strings except BIRTHDAY and DATA_PENS,
 * and the class has no attributes or logic, so it holds exactly what a caller assigns.
 */
using System;

namespace UniversalQuery.Entities.Registry
{
    public class RegistryItem
    {
        public string FAM { get; set; }

        public string IM { get; set; }

        public string OT { get; set; }

        /// <summary>
        /// BIRTHDAY, like DATA_PENS, is a non-nullable DateTime, so an unset value reads as
        /// DateTime.MinValue, not null.
        /// </summary>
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
