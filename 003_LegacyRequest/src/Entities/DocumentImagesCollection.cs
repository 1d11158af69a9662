/*
 * Holds the bindable state behind a scanned-documents view: a list of selectable document types,
 * the chosen type, and the collection of scanned images. Build stores a context and fills the type
 * list from DocumentChecker, then preselects the passport type if it is listed. ShowOnlyList,
 * ShowOther and ShowAll act as a radio group: setting one clears the other two, clearing the only
 * set one is undone, and each change refills the type list from the matching DocumentChecker
 * source. Clear empties the images and detaches every PropertyChanged subscriber.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Legacy.Request.Domain;
using Legacy.Request.Domain.Entities;
using Legacy.Request.Storage.Entities;
using JetBrains.Annotations;

namespace Legacy.Request.Entities
{
    // Вспомогательный класс для привязки вывода коллекции сканов
    public sealed class DocumentImagesCollection
        :INotifyPropertyChanged
    {
        /// <summary>
        /// The view binds to this instance, so it is only cleared and refilled in place, never
        /// replaced.
        /// </summary>
        private readonly ObservableCollection<ScanDocumentType> _docTypeSet;
        private ScanDocumentType _docType;
        private bool _canAdd;
        private bool _showOnlyList;
        private bool _showOther;
        private bool _showAll;
        private readonly ObservableCollection<DocumentImages> _imagesCollection;
        /// <summary>
        /// Context saved by Build and reused whenever ShowOnlyList mode refills the list; until
        /// Build runs it is null and both flags are false.
        /// </summary>
        private PensionGranting _selected;
        private bool _extradite;
        private bool _simplified;

        public DocumentImagesCollection()
        {
            _docTypeSet = new ObservableCollection<ScanDocumentType>();
            _imagesCollection = new ObservableCollection<DocumentImages>();
            // Because the field starts false, this runs the setter, which calls Rebuild and
            // queries DocumentChecker with the still empty context.
            ShowOnlyList = true;
        }

        public void Build(PensionGranting selected, bool extradite, bool simplified)
        {
            _selected = selected;
            _extradite = extradite;
            _simplified = simplified;

            var docTypes = DocumentChecker.Instance.GetDocuments(_selected, _extradite, _simplified);
            Rebuild(docTypes);
            // If no passport type is listed, DocType keeps its previous value.
            var passportType = _docTypeSet.FirstOrDefault(p => p.Code == ScanDocumentType.PassportCode);
            if (passportType != null)
                DocType = passportType;
        }

        public ObservableCollection<ScanDocumentType> DocTypeSet { get { return _docTypeSet; } }

        public ScanDocumentType DocType
        { 
            get { return _docType; } 
            set 
            {
                // Reference comparison, so assigning the same object raises no notifications.
                if (value == _docType)
                    return;
                _docType = value;
                OnPropertyChanged("DocType");
                // Keeps CanAdd true exactly when a type is chosen.
                OnCanAdd();
            } 
        }

        public bool CanAdd
        {
            get { return _canAdd; }
            set
            {
                if (value == _canAdd)
                    return;
                _canAdd = value;
                OnPropertyChanged("CanAdd");
            }
        }

        public bool ShowOnlyList 
            { 
                get { return _showOnlyList; }
                set 
                {
                    if (value == _showOnlyList)
                        return;
                    _showOnlyList = value;
                    if (_showOnlyList)
                    {
                        // Assigns the fields directly, so the other setters and their Rebuild
                        // calls do not run; Rebuild below notifies all three flags instead.
                        _showOther = _showAll = false;
                    }
                    else
                    {
                        // Turning off the only active mode is reverted: with only ShowOnlyList
                        // true, setting it false leaves it true.
                        if (!_showOther && !_showAll)
                        {
                            _showOnlyList = true;
                        }
                    }
                    // Runs even after a reverted change, so the notifications reset a bound
                    // control that tried to uncheck itself.
                    Rebuild();
                }
            }
        public bool ShowOther 
        { 
            get { return _showOther; }
            set
            {
                if (value == _showOther)
                    return;
                _showOther = value;
                if (_showOther)
                {
                    _showOnlyList = _showAll = false;
                }
                else
                {
                    // Same revert as in ShowOnlyList, keeping exactly one mode active.
                    if (!_showOnlyList && !_showAll)
                    {
                        _showOther = true;
                    }
                }
                Rebuild();

            }
        }

        public bool ShowAll 
        { 
            get { return _showAll; }
            set
            {
                if (value == _showAll)
                    return;
                _showAll = value;
                if (_showAll)
                {
                    _showOnlyList = _showOther = false;
                }
                else
                {
                    // Same revert as in ShowOnlyList, keeping exactly one mode active.
                    if (!_showOnlyList && !_showOther)
                    {
                        _showAll = true;
                    }
                }
                Rebuild();
            }
                
        }


        [PropertyName("Отсканированные документы", false)]
        public ObservableCollection<DocumentImages> ImagesCollection { get { return _imagesCollection; } }

        /// <summary>
        /// Пересоздание
        /// </summary>
        private void Rebuild()
        {
            // The first set flag wins; only ShowOnlyList mode depends on the context from Build.
            if(_showOnlyList)
            {
                Rebuild(DocumentChecker.Instance.GetDocuments(_selected, _extradite, _simplified));
            }
            else if (_showOther)
            {
                Rebuild(DocumentChecker.Instance.GetOtherDocuments());
            }
            else if (_showAll)
            {
                Rebuild(DocumentChecker.Instance.GetAllDocuments());
            }
            else
            {
                // Fallback when no mode is set, leaving the type list empty.
                Rebuild(m_empty_list);
            }
            // All three are raised because one setter may have changed the other two fields
            // directly.
            OnPropertyChanged("ShowOnlyList");
            OnPropertyChanged("ShowOther");
            OnPropertyChanged("ShowAll");
        }

        /// <summary>
        /// Пересоздание
        /// </summary>
        private void Rebuild(IEnumerable<ScanDocumentType> collection)
        {
            // DocType is not reset, so it may point to a type no longer in the list.
            _docTypeSet.Clear();
            foreach (var docType in collection)
            {
                _docTypeSet.Add(docType);
            }
        }

        private void OnCanAdd()
        {
            CanAdd = DocType != null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged(string propertyName)
        {
            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // a null delegate.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Clear()
        {
            // Each image entry is cleared before the collection drops its references.
            foreach (var documentImagese in _imagesCollection)
            {
                documentImagese.Clear();
            }
            _imagesCollection.Clear();
            var handler = PropertyChanged;
            if (handler == null)
                return;
            // Removes each delegate in the invocation list, so later changes raise no events until
            // someone subscribes again.
            foreach (var subscriber in handler.GetInvocationList())
            {
                PropertyChanged -= (PropertyChangedEventHandler)subscriber;
            }
        }

        /// <summary>
        /// Shared across instances; Rebuild only reads from it.
        /// </summary>
        private static readonly List<ScanDocumentType> m_empty_list = new List<ScanDocumentType>();
    }
}
