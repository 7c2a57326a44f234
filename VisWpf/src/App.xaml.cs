/*
 * Entry point for the WPF application: shows a splash image that closes itself once startup
 * finishes, then loads App and runs its message loop until shutdown.
 */
using System;
using System.Windows;
namespace VisWpf
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        [STAThread]
        public static void Main()
        {
            SplashScreen splashScreen = new SplashScreen("images/imagecloudsplash.png");
            splashScreen.Show(true);
            App app = new App();
            app.InitializeComponent();
            // Run the application
            app.Run();

        }
    }
}
