using System.Windows;

using GALRALIX.Helper;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// [Help > Version] Application title, version and copyright of this assembly.
    /// </summary>
    public partial class VersionWindow : Window
    {
        public VersionWindow()
        {
            InitializeComponent();

            textTitle.Text = CGDefine.AppTitle;
            textVersion.Text = "Version " + CAssemblyPropertyInfo.AssemblyVersion;
            textCopyright.Text = CAssemblyPropertyInfo.AssemblyCopyright;
        }
    }
}
