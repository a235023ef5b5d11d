// Stand-in for the DevExpress WPF docking library, which no registry here serves: plain WPF
// controls with only the members that the app's XAML uses.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/docking", "DevExpress.Xpf.Docking")]

namespace DevExpress.Xpf.Docking
{
    /// <summary>
    /// Hosts one layout group, which fills the manager.
    /// </summary>
    public class DockLayoutManager : ContentControl
    {
    }

    /// <summary>
    /// Lays out its panels side by side, each with an equal share of the width.
    /// </summary>
    public class LayoutGroup : UniformGrid
    {
        public LayoutGroup()
        {
            Rows = 1;
        }
    }

    /// <summary>
    /// A framed panel that shows Caption as its header above its content. It has no close
    /// button, so AllowClose only records whether closing would be allowed.
    /// </summary>
    public class LayoutPanel : GroupBox
    {
        public object Caption
        {
            get { return Header; }
            set { Header = value; }
        }

        public bool AllowClose { get; set; }
    }
}
