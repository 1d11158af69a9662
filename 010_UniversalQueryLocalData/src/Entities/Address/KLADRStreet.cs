using System;

namespace UniversalQuery.LocalData.Entities.Address
{
    /// <summary>
    /// Структура объекта улиц классификатора КЛАДР.
    /// </summary>
    public class KLADRStreet : IKLADREntity
    {
        /// <summary>
        /// Получает пустой объект <see cref="KLADRStreet"/>.
        /// </summary>
        public static KLADRStreet Empty { get { return m_empty; } }
        private static readonly KLADRStreet m_empty = new KLADRStreet { SettlementCode = "", Code = "", Name = "" };

        /// <summary>
        /// Получает специальное наименование улицы для объекта, не указывающего на улицу.
        /// </summary>
        public static readonly string EmptyName = "<Без улицы>";

        /// <summary>
        /// Получает объект <see cref="KLADRStreet"/>, не указывающий на улицу.
        /// </summary>
        /// <returns>
        /// Возвращает объект <see cref="KLADRStreet"/>, не указывающий на улицу.
        /// </returns>
        public static KLADRStreet GetNone(KLADRSettlement settlement)
        {
            // The marker takes the settlement's code as its own street code. A null settlement
            // throws NullReferenceException.
            return new KLADRStreet { SettlementCode = settlement.Code, Code = settlement.Code, Name = EmptyName };
        }

        /// <summary>
        /// Outside this assembly, instances come only from Empty, GetNone or Copy.
        /// </summary>
        internal KLADRStreet()
        {
        }

        /// <summary>
        /// Получает код населенного пункта в соответствии с KLADR
        /// </summary>
        public string SettlementCode { get; set; }

        /// <summary>
        /// Получает код улицы в соответствии с KLADR
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Получает наименование улицы
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Копирует текущий объект
        /// </summary>
        /// <returns>Копия объекта</returns>
        public KLADRStreet Copy()
        {
            // This is a shallow copy, but every field is an immutable string, so setting a
            // property on the copy leaves the original unchanged.
            return (KLADRStreet)MemberwiseClone();
        }

        /// <summary>
        /// Получает строковое представление текущего объекта.
        /// </summary>
        /// <returns>
        /// Возвращает строковое представление текущего объекта.
        /// </returns>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(SettlementCode) && string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(Name))
            {
                return string.Empty;
            }
            // For example, Code "123" and Name "Main" give "Main (123)".
            return string.Format("{1} ({0})", Code, Name);
        }

        #region equatable

        protected bool Equals(KLADRStreet other)
        {
            if (!string.Equals(SettlementCode, other.SettlementCode)) return false;
            // Equality uses SettlementCode and Code only, so two streets with the same codes but
            // different names are equal; GetHashCode also ignores Name to stay consistent.
            return string.Equals(Code, other.Code);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type must match, so a derived instance never equals a base one.
            if (obj.GetType() != GetType()) return false;
            return Equals((KLADRStreet)obj);
        }

        public override int GetHashCode()
        {
            return (SettlementCode != null ? SettlementCode.GetHashCode() : 0) ^ (Code != null ? Code.GetHashCode() : 0);
        }

        #endregion
    }
}
