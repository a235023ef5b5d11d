/*
 * Appends colored text to the verbose pane's rich text box, and can be called from any thread. Write
 * passes the message through updateVebosLog, which can first add a timestamp prefix, into
 * updateVerbosrichtext, and then scrolls to the end. Each helper checks the dispatcher and, if
 * called off the UI thread, re-invokes itself synchronously on it. Exceptions in the writing path
 * are silently swallowed, while the Clear menu item reports failures in a message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Automotive_Refrigerant_Config_Pro
{
	public partial class VerboseControl : UserControl
	{
		public delegate void ClearVerbosRTB_Delegate();
		public delegate void UpdateOutputRichText_Delegate(string msg, Color foreColor, Color backColor);
		public delegate void UpdateVerbosRichText_Delegate(string msg, Color foreColor, Color backColor);

		public VerboseControl()
		{
			InitializeComponent();
		}

		private void cmdContextMenuClear_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				_verbosRichText.Document.Blocks.Clear();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Clear operation failed due to following exception. " + ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// The background is always white, and newLine is passed as islinestart, so true starts a
		/// timestamped line before the message.
		/// </summary>
		public void Write(String msg, System.Windows.Media.Color ForeColor, bool newLine = false)
		{
			updateVebosLog(msg, ForeColor, Colors.White, true, newLine);

			verbosscrolltoend();
		}

		private void ClearVerbosRTB()
		{
			try
			{
				if (!_verbosRichText.Dispatcher.CheckAccess())
				{
					_verbosRichText.Dispatcher.Invoke(new ClearVerbosRTB_Delegate(ClearVerbosRTB));
				}
				else
				{
					_verbosRichText.Document.Blocks.Clear();
				}
			}
			catch (Exception)
			{ }
		}

		private void updateVerbosrichtext(String msg, Color foreColor, Color backColor)
		{
			try
			{

				if (!_verbosRichText.Dispatcher.CheckAccess())
				{
					_verbosRichText.Dispatcher.Invoke(new UpdateVerbosRichText_Delegate(updateVerbosrichtext), new object[] { msg, foreColor, backColor });
				}
				else
				{

					// An empty range at ContentEnd, so setting its Text appends the message at the
					// end.
					TextRange textRange = new TextRange(_verbosRichText.Document.ContentEnd, _verbosRichText.Document.ContentEnd);

					// Once the document holds more than 2097152 characters it is emptied first, so
					// the current message becomes the first text in the cleared box.
					if (new TextRange(_verbosRichText.Document.ContentStart, _verbosRichText.Document.ContentEnd).Text.Length > 2097152)
					{
						ClearVerbosRTB();
					}

					textRange.Text = msg;
					textRange.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(foreColor));
					textRange.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(backColor));

				}

			}
			catch (Exception) { }
		}

		private void verbosscrolltoend()
		{
			try
			{

				if (!_verbosRichText.Dispatcher.CheckAccess())
				{
					_verbosRichText.Dispatcher.Invoke(new SetVerbosBoxCaret_Delegate(verbosscrolltoend));
				}
				else
				{
					_verbosRichText.ScrollToEnd();
				}
			}
			catch (Exception) { }
		}

		private void updateVebosLog(String msg, System.Windows.Media.Color ForeColor, System.Windows.Media.Color BackColor, bool isendoflinemanual, bool islinestart)
		{
			try
			{


				if (islinestart)
				{
					String _TimeStamp = string.Empty;
					//date
					_TimeStamp += System.DateTime.Now.ToShortDateString();
					_TimeStamp += " ";
					//time
					_TimeStamp += System.DateTime.Now.ToString("HH:mm:ss");

					if (!String.IsNullOrEmpty(_TimeStamp))
					{
						// The leading carriage return starts a new line, so at 14:05:09 the prefix
						// is the short date, a space, "14:05:09" and three spaces.
						updateVerbosrichtext("\r" + _TimeStamp + "   ", ForeColor, BackColor);
					}
				}

				updateVerbosrichtext(msg, ForeColor, BackColor);

			}
			catch (Exception) { }
		}
	}
}
