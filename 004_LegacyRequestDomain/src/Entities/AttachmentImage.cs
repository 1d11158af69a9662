namespace Legacy.Request.Domain.Entities
{
    /// <summary>
    /// Изображение (страница) отсканированного документа
    /// </summary>
    public class AttachmentImage
    {
        /// <summary>
        /// Содержимое файла
        /// </summary>
        public byte[] Image { get; set; }

        /// <summary>
        /// Порядковый номер
        /// </summary>
        public int No { get; set; }

        /// <summary>
        /// Drops the bytes.
        /// </summary>
        public void Clear()
        {
            Image = null;
        }
    }
}
