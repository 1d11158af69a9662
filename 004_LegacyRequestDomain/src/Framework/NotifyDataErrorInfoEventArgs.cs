using System;

namespace Legacy.Request.Domain.Framework
{
	/// <summary>
	/// Define a class for arguments passed when an entity raises an NotifyDataErrorInfoChanged
	/// event.
	/// </summary>
	internal class NotifyDataErrorInfoEventArgs : EventArgs
	{
		#region Private Declarations

		private readonly string _propertyName;

		#endregion

		#region Public Methods

		/// <summary>
		/// Name of property where object error occurred
		/// </summary>
		public virtual string PropertyName
		{
			// Virtual, so a derived class can override it; the base value never changes after
			// construction.
			get { return _propertyName; }
		}

		/// <summary>
		/// Public Constructor
		/// </summary>
		/// <param name="propertyName">Name of property where object error occurred</param>
		public NotifyDataErrorInfoEventArgs(string propertyName)
        {
            // Stored as given, with no check for null or empty.
            _propertyName = propertyName;
        }

		#endregion
	}
}
