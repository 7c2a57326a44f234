/*
 * Unpacks every embedded .exe and .msi resource into the working directory at startup, then probes
 * for the runtime by loading its DLL and colours two buttons green or red to show which installer
 * may run. The runtime button runs the runtime installer, waits for it to finish, then starts the
 * setup package. The other button starts the setup package alone. The shared installer field
 * tracks the last launched process so that a second launch is refused while it runs, and closing
 * the window deletes the two unpacked files by name.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
                   
namespace ImageCloudInstaller
{
    /// <summary>
    /// Wraps the kernel32 library loader so that a DLL can be probed by loading it and then
    /// releasing it.
    /// </summary>
    class InteropClass
    {
        [DllImport("kernel32")]
        private static extern IntPtr LoadLibrary(string lpLibFileName);
        [DllImport("kernel32")]
        private static extern bool FreeLibrary(IntPtr hLibModule);

        public IntPtr LoadLib(string lpLibFileName){
            return LoadLibrary(lpLibFileName);
        }
        public bool FreeLib(IntPtr hLibModule){
            return FreeLibrary(hLibModule);
        }
    }
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private InteropClass ioClass = new InteropClass();
        private Brush greenBrush;
        private Brush redBrush;
        private Process installer;

        /// <summary>
        /// check if matlab runtime has already been installed
        /// </summary>
        /// <returns>return if matlab runtime found</returns>
        private Boolean checkIfMatlabRuntimeExists()
        {
            ioClass = new InteropClass();
            // LoadLibrary returns a zero handle when the DLL cannot be found or loaded through the
            // normal search path, so a nonzero handle means the runtime is reachable.
            IntPtr h = ioClass.LoadLib("mclmcrrt713.dll");

            //if file has loaded
            if (h != IntPtr.Zero)
            {
                // The handle is released at once, because only the success of the load matters.
                ioClass.FreeLib(h);
                return true;
            }
            return false;
        }
      
        public MainWindow()
        {
            InitializeComponent();
            
            //get the asembly
            Assembly assembly = Assembly.GetExecutingAssembly();
            //get listbof resources names
            String[] res = assembly.GetManifestResourceNames();

            //search for msi iand exe files
            foreach (String resource in res)
            {
                if (resource.EndsWith(".exe") || resource.EndsWith(".msi"))
                {
                    // The file is created under the full manifest resource name, relative to the
                    // current directory, and File.Create overwrites any earlier copy; the click
                    // handlers and Window_Closed build paths that must match these names.
                    var fs = System.IO.File.Create(resource);
                    var stream = assembly.GetManifestResourceStream(resource);
                    stream.CopyTo(fs);
                    stream.Close();
                    fs.Close();
                }
            }

            // The designer-set backgrounds become the red and green brushes, so later colour tests
            // compare against these exact brush objects.
            redBrush = installiic.Background;
            greenBrush = installmcr.Background;
            checkButtons();
        }

        /// <summary>
        /// check and change the buttons status Green:will call the installer Red:will not call the installer
        /// </summary>
        private void checkButtons()
        {
            // If the runtime is present, its button turns red and the setup button green;
            // otherwise the colours are reversed.
            if (checkIfMatlabRuntimeExists())
            {
                installmcr.Background = redBrush;
                installiic.Background = greenBrush;
            }
            else
            {
                installiic.Background = redBrush;
                installmcr.Background = greenBrush;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A green runtime button launches only when no tracked installer is still running.
            if (installmcr.Background != redBrush) { 
                    if (installer == null || installer.HasExited)
                    {
                        installer = Process.Start(System.Environment.CurrentDirectory
                                + "/ImageCloudInstaller.exe.MCRInstaller.exe");
                        // WaitForExit blocks the UI thread until the runtime installer ends, so
                        // the setup package starts only afterwards, opened through its file
                        // association.
                        installer.WaitForExit();
                        installer = Process.Start(System.Environment.CurrentDirectory
                            +"/ImageCloudInstaller.exe.ImageCloudSetup.msi");
                    }
                    else
                    {
                        MessageBox.Show("A Installer is already running !");
                    }
                }
                else if (installer != null && !installer.HasExited)
                {
                    MessageBox.Show("A Installer is already running !");
                }
                else
                {
                    // A red button with no running installer means the runtime probe succeeded.
                    MessageBox.Show("Matlab Runtime 7.13 is already installed !");
                }
        }

        private void quit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void installiic_Click(object sender, RoutedEventArgs e)
        {
            // Green means the runtime was found at the last check.
            if (installiic.Background == greenBrush)
            {
                if (installer == null || installer.HasExited)
                {
                    installer = Process.Start(System.Environment.CurrentDirectory
                        + "/ImageCloudInstaller.exe.ImageCloudSetup.msi");
                }
                else
                {
                    MessageBox.Show("A Installer is already running !");
                }
            }
            else if (installer != null && !installer.HasExited)
            {
                MessageBox.Show("A Installer is already running !");
            }
            else
            {
                MessageBox.Show("Matlab Runtime 7.13 must be installed to proceed");
            }
            // Re-probes the runtime so that the button colours follow its current state.
            checkButtons();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // File.Delete does nothing for a missing file but throws if an installer still holds
            // it open.
            System.IO.File.Delete(System.Environment.CurrentDirectory
                        + "/ImageCloudInstaller.exe.ImageCloudSetup.msi");
            System.IO.File.Delete(System.Environment.CurrentDirectory
                        + "/ImageCloudInstaller.exe.MCRInstaller.exe");

        }
    }
}
