/*
 * A WPF log panel that appends coloured text to a rich text box, clears it, and serves Clear and
 * Copy context-menu commands. The two public methods can be called from any thread: off the UI
 * thread they re-invoke themselves through the box's dispatcher, and they silently drop any
 * exception.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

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

        /// <summary>
        /// Appends msg in the given colours at the end of the log; callable from any thread.
        /// </summary>
        public void updateOutputrichtext(String msg, Color foreColor, Color backColor)
        {
            // Any exception, including one raised inside the dispatched call, is swallowed, so
            // logging never throws to the caller.
            try
            {
                if (!_OutputRichText.Dispatcher.CheckAccess())
                {
                    // Invoke blocks the caller until the UI thread has run this same method, where
                    // CheckAccess passes and the else branch runs.
                    _OutputRichText.Dispatcher.Invoke(new UpdateOutputRichText_Delegate(updateOutputrichtext), new object[] { msg, foreColor, backColor });
                }
                else
                {
                    // An empty range at the document end; setting Text inserts msg there, so the
                    // colours below touch only the new text.
                    TextRange textRange = new TextRange(_OutputRichText.Document.ContentEnd, _OutputRichText.Document.ContentEnd);
                    textRange.Text = msg;
                    textRange.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(foreColor));
                    textRange.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(backColor));
                }
            }
            catch (Exception) { }
        }

        public void ClearOutputRTB()
        {
            try
            {
                if (!_OutputRichText.Dispatcher.CheckAccess())
                {
                    _OutputRichText.Dispatcher.Invoke(new ClearOutputRTB_Delegate(ClearOutputRTB));
                }
                else
                {
                    _OutputRichText.Document.Blocks.Clear();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs on the UI thread, so no dispatcher check is needed; failures are reported to the
        /// user rather than swallowed.
        /// </summary>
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
                // With nothing selected, Copy takes the whole log, which is left selected
                // afterwards.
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
