/*
 * Dialog that edits four boolean user settings, a solver choice and a stress choice, through radio
 * buttons: the constructor copies the stored values into the buttons, Save writes them back and
 * persists them, and Cancel closes without writing anything.
 */
using System.Windows;
using VisWpf.Properties;

namespace VisWpf
{
    /// <summary>
    /// Interaction logic for Configuration.xaml
    /// </summary>
    public partial class Configuration : Window
    {
        public Configuration()
        {
            InitializeComponent();
            rbtSolverRussell.IsChecked = Settings.Default.solverTypeRussell;
            rbtSolverVogel.IsChecked = Settings.Default.solverTypeVogel;
            rbtSStress.IsChecked = Settings.Default.sstress;
            rbtStress.IsChecked = Settings.Default.stress;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an undetermined button state is stored as false.
            Settings.Default.solverTypeRussell = rbtSolverRussell.IsChecked.HasValue ? rbtSolverRussell.IsChecked.Value : false;
            Settings.Default.solverTypeVogel = rbtSolverVogel.IsChecked.HasValue ? rbtSolverVogel.IsChecked.Value : false;
            Settings.Default.sstress = rbtSStress.IsChecked.HasValue ? rbtSStress.IsChecked.Value : false;
            Settings.Default.stress = rbtStress.IsChecked.HasValue ? rbtStress.IsChecked.Value : false;
            // Persisting the user-scoped values lets the constructor read them back the next time
            // the dialog opens.
            Settings.Default.Save();
            MessageBox.Show("Settings saved !");
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
