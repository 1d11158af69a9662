/*
 * Contract for an entity that holds a postcode and can be filled from a collection of IKLADREntity
 * address items.
 */
using System.Collections.Generic;
using UniversalQuery.LocalData.Entities.Address;

namespace Legacy.Request.Domain.Entities
{
    public interface IEnterAddress
    {
        /// <summary>
        /// Почтовый индекс
        /// </summary>
        string Postcode { set; get; }
        void SetLocalAddress(IEnumerable<IKLADREntity> collection);
    }

}
