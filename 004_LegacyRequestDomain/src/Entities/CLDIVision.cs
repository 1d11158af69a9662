/*
 * Holds the region, district and raion pickers for a form and keeps the three lists consistent
 * with each other. Regions are loaded once in the constructor. Choosing a region refills the
 * district and raion lists from the local CLDI data source and recomputes HasDistrict. Choosing a
 * district refills the raion list again, falling back to the region's raions when the district has
 * none. The lists are readonly and refilled in place, so bound views keep the same instances and
 * follow changes through collection notifications.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;
using NLog;
using UniversalQuery.LocalData;
using UniversalQuery.LocalData.Entities.CLDI;

namespace Legacy.Request.Domain.Entities
{
    /// <summary>
    /// Представление КЛАДИ
    /// </summary>
    public class CLDIVision : INotifyPropertyChanged, IDataErrorInfo
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Регионы РФ
        /// </summary>
        private readonly ObservableCollection<CLDIRegion> _regions;
        /// <summary>
        /// Округи
        /// </summary>
        private readonly ObservableCollection<CLDIDistrict> _districts;
        /// <summary>
        /// Районы
        /// </summary>
        private readonly ObservableCollection<CLDIRaion> _raions;

        private CLDIRegion _selectedRegion;
        private bool _hasDistrict;
        private CLDIDistrict _selectedDistrict;
        private CLDIRaion _selectedRaion;

        /// <summary>
        /// Конструктор
        /// </summary>
        public CLDIVision()
        {
            // The selections start as the Empty placeholders rather than null. Only regions are
            // loaded here, so districts and raions stay empty until SelectedRegion is first set.
            _regions = new ObservableCollection<CLDIRegion>();
            _districts = new ObservableCollection<CLDIDistrict>();
            _raions = new ObservableCollection<CLDIRaion>();
            _selectedRegion = CLDIRegion.Empty;
            _selectedDistrict = CLDIDistrict.Empty;
            _selectedRaion = CLDIRaion.Empty;
            BuildRegionsCollection();
        }

        public ObservableCollection<CLDIRegion> Regions { get { return _regions; } }
        public ObservableCollection<CLDIDistrict> Districts { get { return _districts; } }
        public ObservableCollection<CLDIRaion> Raions { get { return _raions; } }

        [PropertyName("Регион")]
        public CLDIRegion SelectedRegion
        {
            get { return _selectedRegion; }
            set
            {
                // Districts are rebuilt before HasDistrict is computed because OnHasDistrict reads
                // _districts. The raion list is then rebuilt from the region, replacing any list
                // built for a previous district. A null region leaves both lists empty.
                _selectedRegion = value;
                OnPropertyChanged("SelectedRegion");
                BuildDistrictsCollectionByRegion();
                BuildRaionsCollectionByRegion();
                HasDistrict = OnHasDistrict();
            }
        }

        public bool HasDistrict
        {
            get { return _hasDistrict; }
            set
            {
                // HasDistrict is raised only on a real change, so picking another region with the
                // same district situation sends no notification.
                if(value.Equals(_hasDistrict)) return;
                _hasDistrict = value;
                OnPropertyChanged("HasDistrict");
            }
        }

        [PropertyName("Округ")]
        public CLDIDistrict SelectedDistrict
        {
            get { return _selectedDistrict; }
            set
            {
                // The region-wide raion list is replaced with the district's raions, or with the
                // region's raions again when the district yields none.
                _selectedDistrict = value;
                OnPropertyChanged("SelectedDistrict");
                BuildRaionsCollectionByDistrict();
            }
        }

        [PropertyName("Район")]
        public CLDIRaion SelectedRaion
        {
            get { return _selectedRaion; }
            set
            {
                _selectedRaion = value;
                // A null assignment is swapped for the region's "none" raion, so the notification
                // reports the replacement and the getter returns no null after a set.
                if(_selectedRaion==null)
                {
                    _selectedRaion = CLDIRaion.GetNone(_selectedRegion);
                }
                OnPropertyChanged("SelectedRaion");
            }
        }

        /// <summary>
        /// Определяет наличие округов в данном регионе
        /// </summary>
        /// <returns></returns>
        private bool OnHasDistrict()
        {
            // Every entry is counted, including the GetNone entry that
            // BuildDistrictsCollectionByRegion always adds. For a region with no real districts,
            // the result therefore depends on whether that entry's Name equals EmptyName.
            return _districts.Count(p => p.Name != CLDIDistrict.EmptyName) > 0;
        }

        /// <summary>
        /// Построение коллекции регионов
        /// </summary>
        private void BuildRegionsCollection()
        {
            // Empty is inserted first only when the source returned regions. Three regions give
            // four entries with Empty at index 0; no regions leave the list empty, with no
            // placeholder.
            _regions.Clear();
            List<CLDIRegion> regions;
            using (var registry = new LocalDataSourceRegistry(Log))
            {
                // The registry is disposed as soon as the fetch returns; the copy into _regions
                // happens afterwards.
                regions = registry.Get<ILocalCLDIDataSource>().GetRegions();
            }
            foreach (var region in regions)
            {
                _regions.Add(region);
            }
            if (_regions.Any())
                _regions.Insert(0, CLDIRegion.Empty);
        }

        /// <summary>
        /// Построение округов по регионам
        /// </summary>
        private void BuildDistrictsCollectionByRegion()
        {
            _districts.Clear();
            if (_selectedRegion == null)
                return;
            List<CLDIDistrict> districts;
            using (var registry = new LocalDataSourceRegistry(Log))
            {
                districts = registry.Get<ILocalCLDIDataSource>().GetDistricts(_selectedRegion);
            }
            foreach (var district in districts)
            {
                _districts.Add(district);
            }

            // With no districts, the GetNone entry is the only item; otherwise it goes last. Two
            // districts give three entries with the none entry at index 2.
            if (!_districts.Any())
                _districts.Insert(0, CLDIDistrict.GetNone(_selectedRegion));
            else
                _districts.Add(CLDIDistrict.GetNone(_selectedRegion));
        }

        /// <summary>
        /// Построение районов по регионам
        /// </summary>
        private void BuildRaionsCollectionByRegion()
        {
            _raions.Clear();
            if (_selectedRegion == null)
                return;
            List<CLDIRaion> raions;
            using (var registry = new LocalDataSourceRegistry(Log))
            {
                raions = registry.Get<ILocalCLDIDataSource>().GetRaions(_selectedRegion);
            }
            foreach (var raion in raions)
            {
                _raions.Add(raion);
            }
            // Unlike districts, the none raion is added only when the region has no raions at all.
            if (!_raions.Any())
                _raions.Insert(0, CLDIRaion.GetNone(_selectedRegion));
        }

        /// <summary>
        /// Построение районов по округам
        /// </summary>
        private void BuildRaionsCollectionByDistrict()
        {
            _raions.Clear();
            // A null district leaves the raion list empty, with no fallback to the region.
            if (_selectedDistrict == null)
                return;
            List<CLDIRaion> raions;
            using (var registry = new LocalDataSourceRegistry(Log))
            {
                raions = registry.Get<ILocalCLDIDataSource>().GetRaions(_selectedDistrict);
            }
            foreach (var raion in raions)
            {
                _raions.Add(raion);
            }
            // The fallback clears the list again and loads the region's raions, adding the none
            // entry if the region has none either.
            if (!_raions.Any())
                BuildRaionsCollectionByRegion();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Оповещает об изменении свойства
        /// </summary>
        /// <param name="propertyName">свойство</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // instance if a subscriber detaches in between.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #region IDataErrorInfo implementation

        public string Error { get { return null; } }

        /// <summary>
        /// No property ever reports an error: IsValid returns null for every name, and Error is
        /// always null.
        /// </summary>
        public string this[string propertyName]
        {
            get { return IsValid(propertyName); }
        }

        private string IsValid(string propertyName)
        {
            return null;
            
        }

        #endregion
    }
}
