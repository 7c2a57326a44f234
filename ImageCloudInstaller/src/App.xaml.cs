using System.Windows;

namespace ImageCloudInstaller
{
    public partial class App : Application
    {
    }
}
