using System.ComponentModel;
using JetBrains.Annotations;

namespace Legacy.Request.Domain.Entities
{
	/// <summary>
	/// Базовый класс для получения значения представления, после изменения данных
	/// </summary>
	public abstract class NotifyValue : INotifyPropertyChanged
	{
		/// <summary>
		/// Событие, срабатывающее при изменении свойства
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Метод который вызывется при изменении свойства
		/// </summary>
		/// <param name="propertyName">Имя свойства, которое изменилось</param>
		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the delegate first means a subscriber removed on another thread between the
			// null check and the call cannot cause a NullReferenceException.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
