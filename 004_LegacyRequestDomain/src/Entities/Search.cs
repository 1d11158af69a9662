/*
 * Drives an incremental address search against a local address data source. The constructor starts
 * a background check for that source. Text typed into AddressPart is handed to
 * BeginUpdateAddressPartCallBack, which queries the source and builds a list capped by the current
 * Height. EndUpdateAddressPartCallBack then publishes that list and toggles the help hint.
 * OnNext(code) loads the chosen entry's parents and postcode, then hides the search panel through
 * the shared showSearchAddress flag. Width and Height raise internal events, which Copy uses to
 * push a copy's size back onto its source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using JetBrains.Annotations;
using NLog;
using UniversalQuery.LocalData;
using UniversalQuery.LocalData.Entities.Address;

namespace Legacy.Request.Domain.Entities
{
	public class Search : INotifyPropertyChanged
	{
		/// <summary>
		/// Passed to NotifyValueEvents as its update timeout for AddressPart.
		/// </summary>
		private const int TimeoutToUpdate = 500;
		private static readonly Logger Log = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Starts false and is filled by the task run at the end of the constructor. Until it
		/// reports true, searches are refused.
		/// </summary>
		private readonly NotifyValueTask<bool> _sourceExists;
		/// <summary>
		/// Supplied and shared by the caller; OnNext sets it to false.
		/// </summary>
		private readonly NotifyValue<bool> _showSearchAddress;
		private bool _showHelp;
		private readonly NotifyValueEvents<string> _addressPart;
		private ObservableCollection<SearchAddressPart> _collection;
		private string _postcode;
		private List<IKLADREntity> _entityList;

		private double _width;

		internal event Action<double> UpdateWidth;

		public class SearchAddressPart : INotifyPropertyChanged
		{
			private string _code;
			private string _search;
			private string _name;

			public event PropertyChangedEventHandler PropertyChanged;

			public SearchAddressPart()
			{
				_search = string.Empty;
				_name = string.Empty;
			}

			public string Code
			{
				get { return _code; }
				set
				{
					_code = value;
					OnPropertyChanged("Code");
				}
			}

			public string Search
			{
				get { return _search; }
				set
				{
					_search = value;
					OnPropertyChanged("Search");
				}
			}

			public string Name
			{
				get { return _name; }
				set
				{
					_name = value;
					OnPropertyChanged("Name");
				}
			}

			[NotifyPropertyChangedInvocator]
			protected virtual void OnPropertyChanged(string propertyName)
			{
				PropertyChangedEventHandler handler = PropertyChanged;
				if (handler != null)
				{
					handler(this, new PropertyChangedEventArgs(propertyName));
				}
			}
		}

		public Search(NotifyValue<bool> showSearchAddress)
		{
			_showSearchAddress = showSearchAddress;
			_sourceExists = new NotifyValueTask<bool>(false, () =>
			{
				using (var registry = new LocalDataSourceRegistry(Log))
				{
					var kladrDataSource = registry.Get<ILocalKLADRDataSource>();
					return kladrDataSource.Exists();
				}
			});
			_showHelp = true;
			// AddressPart starts empty and routes updates through the begin and end callbacks
			// below.
			_addressPart = new NotifyValueEvents<string>(string.Empty, BeginUpdateAddressPartCallBack, EndUpdateAddressPartCallBack, TimeoutToUpdate);
			_collection = new ObservableCollection<SearchAddressPart>();
			_postcode = string.Empty;
			_entityList = new List<IKLADREntity>();
			// Run last, after every field the callbacks read has been initialized.
			_sourceExists.Run();
		}

		public NotifyValueTask<bool> SourceExists
		{
			get { return _sourceExists; }
		}

		public bool ShowHelp
		{
			get { return _showHelp; }
			set
			{
				if (value == _showHelp) return;
				_showHelp = value;
				OnPropertyChanged("ShowHelp");
			}
		}

		public NotifyValueEvents<string> AddressPart
		{
			get { return _addressPart; }
		}

		public ObservableCollection<SearchAddressPart> Collection
		{
			get { return _collection; }
			set
			{
				_collection = value;
				OnPropertyChanged("Collection");
			}
		}

		public string Postcode
		{
			get { return _postcode; }
			set
			{
				_postcode = value;
				OnPropertyChanged("Postcode");
			}
		}

		public List<IKLADREntity> EntityList
		{
			get { return _entityList; }
			set
			{
				_entityList = value;
				OnPropertyChanged("EntityList");
			}
		}

		public double Width
		{
			get { return _width; }
			set
			{
				_width = value;
				// There is no equality check, so every assignment raises UpdateWidth and then
				// PropertyChanged.
				OnWidth(_width);
				OnPropertyChanged("Width");
			}
		}

		private void OnWidth(double value)
		{
			if (UpdateWidth != null)
			{
				UpdateWidth(value);
			}
		}

		private double _height;
		internal event Action<double> UpdateHeight;

		public double Height
		{
			get { return _height; }
			set
			{
				_height = value;
				OnHeight(_height);
				OnPropertyChanged("Height");
			}
		}

		private void OnHeight(double value)
		{
			if (UpdateHeight != null)
			{
				UpdateHeight(value);
			}
		}

		private int MaxItemsInList()
		{
			var availableHeight = 220d;
			// высота одного элемента в списке
			// 36 - 22+14+0
			const double heightItems = (double) 36;
			// Rows of 36 fit below a reserved 220: Height 400 gives floor(180/36) = 5. A Height
			// below 256 gives zero or less, so no rows are added.
			return (int) Math.Floor((Height - availableHeight)/heightItems);
		}

		private bool OnShowHelp()
		{
			// Help is shown only when the result list is empty.
			return _collection.Count == 0;
		}

		public void OnUpdateAddress()
		{
			_addressPart.OnUpdate();
		}

		/// <summary>
		/// Переход к выбору адреса
		/// </summary>
		/// <param name="code">Код улицы или Код дома</param>
		public void OnNext(string code)
		{
			string outPostcode;
			IEnumerable<IKLADREntity> select;
			using (var registry = new LocalDataSourceRegistry(Log))
			{
				var source = registry.Get<ILocalKLADRDataSource>();
				// The postcode comes back through the out parameter alongside the parent chain.
				select = source.GetAllParent(code, out outPostcode, KLADRWithReduction.OnlyName);
			}
			Postcode = outPostcode;
			EntityList = select.ToList();

			OnNext();
		}

		public void OnNext()
		{
			_showSearchAddress.Value = false;
			// The shared flag carries the change, and listeners of this object are also told under
			// the name ShowSearchAddress.
			OnPropertyChanged("ShowSearchAddress");
		}

		private bool BeginUpdateAddressPartCallBack(string value, out object state)
		{
			state = null;
			if (!_sourceExists.Value)
			{
				return false;
			}
			IEnumerable<AddressPartIndexSearch> select;
			using (var registry = new LocalDataSourceRegistry(Log))
			{
				var kladrDataSource = registry.Get<ILocalKLADRDataSource>();
				select = kladrDataSource.Search(value);
			}
			var observable = new ObservableCollection<SearchAddressPart>();
			var i = 0;
			foreach (AddressPartIndexSearch item in select)
			{
				i++;
				// The count rises before the check, so with a limit of 5 the sixth result breaks
				// the loop. The limit is recomputed from the current Height on every pass.
				if (i > MaxItemsInList())
				{
					break;
				}
				var searchAddressPart = new SearchAddressPart
				{
					Code = item.Id,
					Search = value,
					Name = item.FullName
				};
				observable.Add(searchAddressPart);
			}
			state = observable;
			return true;
		}

		private void EndUpdateAddressPartCallBack(object state)
		{
			// The cast relies on state having been set to this collection type by
			// BeginUpdateAddressPartCallBack.
			Collection = (ObservableCollection<SearchAddressPart>)state;
			ShowHelp = OnShowHelp();
		}

		/// <summary>
		/// Создание копии объекта
		/// </summary>
		public Search Copy()
		{
			// MemberwiseClone is shallow. The copy shares the same AddressPart, source task,
			// shared flag, collection and list, and its event fields start with this object's
			// subscribers.
			var copy = (Search)MemberwiseClone();
			// The handlers capture this instance, so setting the copy's Height or Width also sets
			// this object's.
			copy.UpdateHeight += height =>
			{
				Height = height;
			};
			copy.UpdateWidth += width =>
			{
				Width = width;
			};
			return copy;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		internal virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

	}
}
