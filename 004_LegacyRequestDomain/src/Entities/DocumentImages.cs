/*
 * Holds one scanned document for a request: its code, name and mask, image and signature bytes,
 * and a list of attachment images. Instances made by Create from a ScanDocumentType get a
 * user-editable name only for the AnyName type, and validation checks that name alone. Clear
 * empties the attachments, drops the image and detaches every PropertyChanged subscriber, so the
 * object notifies no one afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using Legacy.Request.Storage.Entities;
using UniversalQuery.Framework;

namespace Legacy.Request.Domain.Entities
{
    /// <summary>
    /// Образ документа
    /// </summary>
    public class DocumentImages: INotifyPropertyChanged, IDataErrorInfo
    {
        private readonly bool _canRename;
        private string _code;
        private string _name;
        private string _mask;
        private Byte[] _image;
        private Byte[] _sign;
        private Byte[] _p7s;
        private readonly ObservableCollection<AttachmentImage> _imageCollection; 

        /// <summary>
        /// Создает DocumentImages
        /// </summary>
        /// <param name="type">Тип документа</param>
        /// <returns></returns>
        public static DocumentImages Create(ScanDocumentType type)
        {
            // Only a type whose Name equals ScanDocumentType.AnyName yields a renamable document.
            // The initializer runs the setters before anyone can subscribe, so no notification is
            // seen for these values.
            var result = new DocumentImages(type.Name == ScanDocumentType.AnyName)
                {
                    Code = type.Code,
                    Name = type.Name,
                    Mask = type.Mask
                };
            return result;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="canRename">название можно изменить/нельзя</param>
        public DocumentImages(bool canRename=true)
        {
            _canRename = canRename;
            _imageCollection = new ObservableCollection<AttachmentImage>();
        }

        public bool CanRename { get {return _canRename;} }
        public string Code {
            get { return _code; }
            set {
                if (value == _code) return;
                _code = value; OnPropertyChanged("Code");
            }
        }
        public string Name {
            get { return _name; }
            set {
                if (value == _name) return;
                _name = value; OnPropertyChanged("Name");
            }
        }
        public string Mask {
            get { return _mask; }
            set {
                if (value == _mask) return;
                _mask = value; OnPropertyChanged("Mask");
            }
        }
        /// <summary>
        /// For byte arrays, == compares references. Assigning a different array with identical
        /// contents still raises PropertyChanged.
        /// </summary>
        public Byte[] Image {
            get { return _image; }
            set {
                if (value == _image) return;
                _image = value; OnPropertyChanged("Image");
            }
        }
        public Byte[] Sign {
            get { return _sign; }
            set {
                if (value == _sign) return;
                _sign = value; OnPropertyChanged("Sign");
            }
        }

        public Byte[] P7s
        {
            get { return _p7s; }
            set
            {
                if (value == _p7s) return;
                _p7s = value; OnPropertyChanged("P7s");
            }
        }

        public ObservableCollection<AttachmentImage> ImageCollection { get { return _imageCollection; } }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Оповещает об изменении свойства
        /// </summary>
        /// <param name="propertyName">свойство</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region IDataErrorInfo implementation

        public string Error { get { return null; } }

        public string this[string propertyName]
        {
            get { return IsValid(propertyName); }
        }

        private string IsValid(string propertyName)
        {
            #region
            // Only a renamable document validates its Name; a fixed name taken from the type is
            // never reported. A pattern that throws ArgumentException gives the same message as a
            // mismatch.
            if (_canRename && propertyName=="Name")
            {
                if (string.IsNullOrEmpty(Name))
                    return "Поле обязательно для заполнения";
                try
                {
                    if (!Regex.IsMatch(Name, RegexPattern.ManyWordOnRusPattern))
                        return "Укажите название документа";
                }
                catch (ArgumentException)
                {
                    return "Укажите название документа";
                }
            }
            #endregion
            return null;
        }

        #endregion

        /// <summary>
        /// Очищает объект
        /// </summary>
        public void Clear()
        {
            // Each attachment's own Clear is called before the list itself is emptied.
            foreach (var attachment in _imageCollection)
                attachment.Clear();
            _imageCollection.Clear(); 
            // The field is set directly, so no Image notification is raised. Sign and P7s keep
            // their values.
            _image = null;
            var handler = PropertyChanged;
            // With no subscribers the method returns here, so GC.Collect runs only after handlers
            // have been detached.
            if (handler == null)
                return;
            // GetInvocationList returns a copy, so handlers can be removed while looping over it.
            // Later setter calls then notify no one.
            foreach (var @delegate in handler.GetInvocationList())
                PropertyChanged -= (PropertyChangedEventHandler)@delegate;
            GC.Collect();            
        }
    }
}
