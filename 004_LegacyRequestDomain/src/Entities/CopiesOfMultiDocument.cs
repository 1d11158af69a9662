/*
 * Adds to CopiesOfDocument a second collection of image byte arrays; it is created once in the
 * constructor and has only a getter, so callers can change and observe its items but cannot
 * replace it.
 */
using System.Collections.ObjectModel;

namespace Legacy.Request.Domain.Entities
{
    /// <summary>
    /// Фрагмент документа (изображение)
    /// </summary>
    public class CopiesOfMultiDocument : CopiesOfDocument
    {
        private readonly ObservableCollection<byte[]> _imageSecondCollection;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public CopiesOfMultiDocument()
        {
            _imageSecondCollection = new ObservableCollection<byte[]>();
        }
        public ObservableCollection<byte[]> ImageSecondCollection
        {
            get { return _imageSecondCollection; }
        }
    }
}
