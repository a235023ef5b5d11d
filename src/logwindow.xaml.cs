using System;
using System.Windows;
using System.Windows.Controls;

namespace Automotive_Refrigerant_Config_Pro
{
    /// <summary>
    /// Interaction logic for LogWindow.xaml
    /// </summary>
    public partial class LogWindow : UserControl
    {
        public LogWindow()
        {
            InitializeComponent();
        }

        private void cmdContextMenuClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _OutputRichText.Document.Blocks.Clear();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Clear operation failed due to following exception. " + ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void cmdContextMenuCopy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_OutputRichText.Selection.Text.Length <= 0)
                {
                    _OutputRichText.SelectAll();
                }
                _OutputRichText.Copy();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Copy operation failed due to following exception. " + ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
