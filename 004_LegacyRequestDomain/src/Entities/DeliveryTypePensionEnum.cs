namespace Legacy.Request.Domain.Entities
{
    public enum DeliveryTypePensionEnum
    {
        /// <summary>
        /// None is the zero value, so an unset field reads as no delivery place chosen.
        /// </summary>
        None,
        /// <summary>
        /// По месту регистрации
        /// </summary>
        AtPermanentResidence,
        /// <summary>
        /// По месту временной регистрации
        /// </summary>
        AtTemporaryResidence,
        /// <summary>
        /// По месту фактического проживания
        /// </summary>
        AtActualResidence,
    }
}
