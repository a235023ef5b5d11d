// Stand-in for the DevExpress WPF core library, which no registry here serves: the window class
// that the app's main window derives from, a plain WPF window.
using System.Windows;

namespace DevExpress.Xpf.Core
{
    public class ThemedWindow : Window
    {
    }
}
