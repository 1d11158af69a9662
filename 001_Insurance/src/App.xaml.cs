using System.Windows;

namespace Insurance {
	/// <summary>
	/// Точка входа: открывает главное окно (StartupUri).
	/// </summary>
	public partial class App : Application {
	}
}
