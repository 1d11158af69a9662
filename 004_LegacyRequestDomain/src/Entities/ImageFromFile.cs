namespace Legacy.Request.Domain.Entities
{
    /// <summary>
    /// Вспомогательный класс для загрузки графической информации из файла
    /// </summary>
    public class ImageFromFile
    {
        /// <summary>
        /// No initializer, so both arrays stay null until assigned.
        /// </summary>
        public byte[] previewBytes;
        public byte[] imageBytes;

    }
}
