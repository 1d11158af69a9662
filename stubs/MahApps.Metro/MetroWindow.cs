// Stand-in for MahApps.Metro's MetroWindow (MahApps.Metro is not served): a plain WPF window
// without the Metro styling, so the program's windows build and run.
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
