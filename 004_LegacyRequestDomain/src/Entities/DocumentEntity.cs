/*
 * Keeps the chosen identity document type for a bound form. It loads the Document list from the
 * in-memory storage, preselects the entry with Document.PassportCode, and keeps IsPassport in step
 * with DocType through OnPassport, which runs after loading and on every DocType change. Passport
 * is a single instance created with the entity and exposed read-only.
 */
namespace Legacy.Request.Domain.Entities
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using NLog;
    using Storage;
    using Storage.Entities;
    using JetBrains.Annotations;

    public sealed class DocumentEntity : INotifyPropertyChanged
    {
        #region [.field's.]

        /// <summary>Лог</summary>
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>База данных в памяти</summary>
        private readonly RamStorage _db;

        /// <summary>Тип документа это паспорт</summary>
        private bool _isPassport;

        /// <summary>Источник коллекции</summary>
        private readonly ObservableCollection<Document> _docTypeSet;

        /// <summary>Тип документа</summary>
        private Document _docType;

        /// <summary>Паспорт</summary>
        private readonly Passport _passport;

        #endregion

        #region [.ctor().]

        public DocumentEntity()
        {
            _db = RamStorage.Instance;
            _docTypeSet = new ObservableCollection<Document>();
            _passport = new Passport();

            // OnPassport must run after BuildDocTypeSet so that IsPassport reflects the
            // preselected type. If loading fails, _docType stays null and IsPassport becomes true.
            BuildDocTypeSet();
            OnPassport();
        }

        #endregion

        #region [.props.]

        public ObservableCollection<Document> DocTypeSet
        {
            get { return _docTypeSet; }
        }

        [PropertyName("Документ", false)]
        public Document DocType
        {
            get
            {
                return _docType;
            }
            set
            {
                // Assigning the current value returns early, so neither DocType nor IsPassport is
                // re-raised.
                if (value == _docType)
                    return;

                _docType = value;
                OnPropertyChanged("DocType");
                OnPassport();
            }
        }

        public bool IsPassport
        {
            get { return _isPassport; }
            set
            {
                if (value.Equals(_isPassport))
                {
                    return;
                }

                _isPassport = value;
                OnPropertyChanged("IsPassport");
            }
        }

        [PropertyName("Паспорт", true)]
        public Passport Passport
        {
            get { return _passport; }
        }

        #endregion

        #region [.private method's.]

        /// <summary>Заполнить коллекцию типов документов</summary>
        private void BuildDocTypeSet()
        {
            List<Document> items;
            // If storage has no document list, the error is logged and DocTypeSet stays empty.
            if (!_db.TryGet(out items))
            {
                Log.Error("Not found 'Document' collection on storage");
                return;
            }

            _docTypeSet.Clear();
            foreach (var item in items)
            {
                _docTypeSet.Add(item);
            }

            // The passport type is the default only if it is in the loaded list. It is assigned to
            // the field directly, so no event is raised during construction.
            var passport = _docTypeSet.FirstOrDefault(p => p.Code ==
                                                                Document.PassportCode);
            if (passport != null)
            {
                _docType = passport;
            }
        }

        /// <summary>Обработать свойсто IsPassport</summary>
        private void OnPassport()
        {
            // A missing document type is treated as a passport. Any loaded type whose Code differs
            // from Document.PassportCode sets IsPassport to false.
            var isPassport = true;

            if (null != _docType)
            {
                isPassport = _docType.Code == Document.PassportCode;
            }

            IsPassport = isPassport;
        }

        #endregion

        #region [.Implementation of INotifyPropertyChanged.]

        /// <summary>
        /// Событие на изменения свойства
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Вызов события на изменения свойства
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
