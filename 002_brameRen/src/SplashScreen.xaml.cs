using System;
using System.Reflection;
using System.Windows;

namespace brameRen
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        public SplashScreen()
        {
            InitializeComponent();

            try
            {
                var assembly = Assembly.GetEntryAssembly();
                var version = assembly.GetName().Version;

                AppVersion.Text = $"{version.Major}.{version.Minor}.{version.Build}";
                BuildNumber.Text = $"{version.Revision}";

                var attribute = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute), false);
                Copyright.Text = attribute != null ? attribute.Copyright : "-";
            }
            catch
            {
                // Any exception while reading the assembly data, such as a null entry assembly,
                // shows dashes in all three fields instead of stopping the window.
                AppVersion.Text = "-";
                BuildNumber.Text = "-";
                Copyright.Text = "-";
            }
        }
    }
}
