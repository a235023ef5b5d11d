// Stand-in for the DevExpress WPF bars library, which no registry here serves: plain WPF
// controls with only the members that the app uses.
using System.Windows.Controls;

namespace DevExpress.Xpf.Bars
{
    /// <summary>
    /// Shows a piece of text (Content), such as the status line.
    /// </summary>
    public class BarStaticItem : Label
    {
    }

    /// <summary>
    /// A command button on a bar.
    /// </summary>
    public class BarButtonItem : Button
    {
    }
}
