/*
 * Main window of a list checker. On construction it checks the local data sources, adds the
 * version to the title and opens a file named on the command line. Files from the menu dialog, a
 * drag-drop or the command line all go through HandleFileOpen. It resets the status, loads the
 * file through the shared ListRegistryLoader, colours the status by whether messages came back,
 * and shows them in ErrorListWindow.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Media;
using JetBrains.Annotations;
using Legacy.ListRegistry;
using MahApps.Metro.Controls;
using NLog;
using UniversalQuery.LocalData;
using UniversalQuery.Validation;

namespace Insurance {
	public partial class MainWindow : MetroWindow, INotifyPropertyChanged {
		[JetBrains.Annotations.NotNull]
		[SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
		private static readonly Logger Log = LogManager.GetCurrentClassLogger();

		public MainWindow() {
            // BeforeRun precedes InitializeComponent so a failed data-source check ends the
            // process before any UI is built; InitTitle and GetCommandLineArgs need the named
            // controls that InitializeComponent creates.
            BeforeRun();
			InitializeComponent();
			InitTitle();
			GetCommandLineArgs();
		}

        private static void BeforeRun() {
			using (var locator = new LocalDataSourceRegistry(Log)) {
				try {
					locator.Initialize(new[] {
						typeof (ILocalLinkerDataSource),
						typeof (ILocalCLDIDataSource),
						typeof (ILocalLocationDataSource)
					});
				}
				catch (Exception e) {
					// On failure the error is logged, a warning is shown on the default desktop
					// and the process exits, so the constructor never returns.
					Log.Fatal(e, "Failed to run application");
					MessageBox.Show("Пакет приложения поврежден", ListRegistryCheckerConst.ClaimMethodName, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
					Environment.Exit(0);
				}
			}
        }

		private void InitTitle() {
			using (var locator = new LocalDataSourceRegistry(Log)) {
				var appInfo = locator.Get<ILocalLinkerDataSource>().GetApp(true);
				VersionBlock.Text += appInfo.VersionBlock;
			}
		}

		private void GetCommandLineArgs() {
			var args = Environment.GetCommandLineArgs();
			// Parameter in args [0] is executable fileName
			if (args.Length == 2 && File.Exists(args[1])) {
				HandleFileOpen(args[1]);
			}
		}

		private void MenuItemLoadAs_OnClick(object sender, RoutedEventArgs e) {
			using (var openFileDialog = new System.Windows.Forms.OpenFileDialog()) {
				openFileDialog.FileName = "Список";
				openFileDialog.DefaultExt = ".xlsx";
				openFileDialog.Filter = "Список (*.DBF,*.XLS,*.XLSX)|*.dbf;*.xls;*.xlsx";
				if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) {
					return;
				}
				HandleFileOpen(openFileDialog.FileName);
			}
		}

		private void OnFileDrop(object sender, DragEventArgs e) {
			if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
				var files = ((string[])e.Data.GetData(DataFormats.FileDrop));
				// Only the first dropped file is opened; any others are ignored.
				HandleFileOpen(files[0]);
			}
		}

        private void HandleFileOpen(string fileName) {
			// Clears the previous result and closes any open error list first, so nothing from the
			// previous file stays on screen while the new one loads.
			FileName.Text = "";
			Status.Foreground = new SolidColorBrush(Colors.Black);
			Status.Text = "";
			ErrorListWindow.CloseDialog();
            ListRegistryModel lineList;
            MsgList log = ListRegistryLoader.Instance.TryLoad(fileName, out lineList);
			FileName.Text = Path.GetFileName(fileName);
			// A null log and an empty log both count as no errors.
			if (log != null && log.Count >= 1) {
				Status.Foreground = new SolidColorBrush(Colors.Red);
				Status.Text = "Найдены ошибки";
			}
			else {
				Status.Foreground = new SolidColorBrush(Colors.Green);
				Status.Text = "Не содержит ошибок";
			}
			ErrorListWindow.ShowDialog(GetWindow(this), fileName, log, true);
		}

		private void MenuItemClose_OnClick(object sender, RoutedEventArgs e) {
			Close();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged(string propertyName) {
			// Copying the handler to a local keeps an unsubscribe between the check and the call
			// from causing a null invocation.
			var handler = PropertyChanged;
			if (handler != null) {
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
