using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Legacy.ListRegistry;
using MahApps.Metro.Controls;
using UniversalQuery.Validation;

namespace Insurance {
	/// <summary>
	/// Окно со списком сообщений проверки. Немодальное: открытие и перетаскивание файлов остаются доступны.
	/// </summary>
	public partial class ErrorListWindow : MetroWindow {
		private static ErrorListWindow m_instance;

		private ErrorListWindow() {
			InitializeComponent();
		}

		/// <summary>
		/// Closes the open window, if any.
		/// </summary>
		public static void CloseDialog() {
			if (m_instance != null) {
				m_instance.Close();
			}
		}

		/// <summary>
		/// Shows the messages as an HTML report; with showEmpty false an empty list opens nothing.
		/// </summary>
		public static void ShowDialog(Window owner, string fileName, MsgList log, bool showEmpty) {
			if (log == null) {
				log = new MsgList();
			}
			if (!showEmpty && log.Count == 0) {
				return;
			}

			var window = new ErrorListWindow { Title = ListRegistryCheckerConst.ClaimMethodName };
			// WPF refuses an owner that was never shown: a file from the command line is handled
			// before the main window is.
			if (owner != null && owner.IsLoaded) {
				window.Owner = owner;
			}
			else if (owner != null) {
				owner.Loaded += (sender, e) => window.Owner = owner;
			}
			window.Closed += (sender, e) => {
				if (m_instance == window) {
					m_instance = null;
				}
			};
			m_instance = window;
			// The page declares charset=utf-16: the browser gets UTF-16 bytes behind their byte-order mark.
			var html = log.Sort().GetHtml(ListRegistryCheckerConst.ClaimMethodName, Path.GetFileName(fileName));
			window.Browser.NavigateToStream(new MemoryStream(Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes(html)).ToArray()));
			window.Show();
		}
	}
}
