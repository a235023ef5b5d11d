/*
 * Routes application and trace messages to three places: the main window's output box, an appended
 * log file and an appended exceptions file. All three sit under a folder in the roaming
 * ApplicationData directory. The constructor registers the instance in Trace.Listeners, so every
 * Trace.Write and WriteLine call reaches pb from then on. Every on-screen path ends in
 * updateLogMain, which stamps each new line with the time, colors the text, buffers partial lines
 * until a carriage return, then writes the finished line to the log file and copies any line
 * containing "fail" to the exceptions file. The verbose setting on the main form decides whether
 * pb and exhaust_pipe_big show text on screen or only write it to the log file. Both always update
 * the status bar. UI work is sent to the control's Dispatcher when the call comes from another
 * thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using Color = System.Windows.Media.Color;

namespace Automotive_Refrigerant_Config_Pro
{
    public class Exhaust : TraceListener
    {
        private MainWindow _mainForm;
        public bool _stopflow;
        /// <summary>
        /// The log file path is built from ApplicationData plus the client, app name and file name
        /// in AppSettings; the constructor makes sure the file exists.
        /// </summary>
        public string _logfilePath   = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +  @"\" + AppSettings.CLIENT + @"\" + AppSettings.APP_NAME + @"\" + AppSettings.LOG_FILE;
        private string _exceptionsfilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +  @"\" + AppSettings.CLIENT + @"\" + AppSettings.APP_NAME + @"\" + AppSettings.EXCEPTION_FILE;
        private string _dataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\" + AppSettings.CLIENT + @"\" + AppSettings.APP_NAME;
        /// <summary>
        /// Holds text shown with a manual line end until a piece containing "\r" arrives, so the
        /// log file receives whole lines instead of fragments.
        /// </summary>
        private string MessageReadForLog = string.Empty;

        public string log_stack = "";
        
        public Exhaust(MainWindow MainForm)
        {
            _mainForm = MainForm;
            // Once added here, every Trace output in the process is sent through Write/WriteLine
            // to pb, starting during construction.
            Trace.Listeners.Add(this);
            
            try
            {
                // The directory must exist first, because File.Create does not create missing
                // folders; Dispose closes each new handle at once so later StreamWriter appends
                // can open the file.
                if (!Directory.Exists(_dataDir))
                {
                    Directory.CreateDirectory(_dataDir);
                }
                if (!File.Exists(_logfilePath))
                {
                    File.Create(_logfilePath).Dispose();
                }
                
                if (!File.Exists(_exceptionsfilePath))
                {
                    File.Create(_exceptionsfilePath).Dispose();
                }
            }
            catch
            {
                // A setup failure is shown in the output window rather than thrown; the file
                // writers swallow their own errors after this.
                pc("Failed to create log directory.", Colors.Crimson);
            }
        }

        
        /// <summary>
        /// Appends the text after a short date and time, with no newline added, so callers pass
        /// their own "\r\n"; any I/O error is ignored.
        /// </summary>
        private void exhaust_log_pipe(string Msg)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(_logfilePath,true))
                {
                    sw.Write("{0} {1}: {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), Msg);
                }
            }
            catch
            {
                // what to do when we cant even log the crash???
            }
            
        }

        /// <summary>
        /// Chooses a color from keywords in a lowercased, trimmed copy but displays the original
        /// text, then scrolls to the end; always returns 0.
        /// </summary>
        public ushort p(string msg)
        {
            string Msg = msg.ToLower().Trim();
            // The red test runs first, so "Device disconnected" is red even though it also
            // contains "connected"; any text with a slash or backslash, such as a path, is green.
            if (Msg.Contains("exception") | Msg.Contains("disconnected") | Msg.Contains("aborted") |
                Msg.Contains("detached"))
            {
                updateLogMain(msg, Colors.Red, Colors.White, false, true);
            }
            else if (Msg.Contains("success") | Msg.Contains("ready") | Msg.Contains("connected") |
                     Msg.Contains("attached") | Msg.Contains("//") | Msg.Contains(@"\"))
            {
                updateLogMain(msg, Colors.Green, Colors.White, false, true);
            }
            else
            {
                updateLogMain(msg, Colors.Black, Colors.White, false, true);
            }

            scrolltoend();
            return 0;
        }

        /// <summary>
        /// Every colored output path ends here: it draws a timestamp when a new line starts, draws
        /// the message, feeds the log-file buffer and forwards failure text to the exceptions file.
        /// </summary>
        private void updateLogMain(string msg, Color ForeColor, Color BackColor, bool isendoflinemanual,
            bool islinestart)
        {
            try
            {
                msg = msg.Trim();
                // Only messages shorter than 150 characters after trimming are passed to s.
                if (msg.Length < 150)
                {
                    s(msg);
                }

                if (islinestart)
                {
                    string newTimeStamp = String.Empty;
                    newTimeStamp += DateTime.Now.ToShortDateString();
                    newTimeStamp += " ";
                    newTimeStamp += DateTime.Now.ToString("HH:mm:ss");
                    if (!string.IsNullOrEmpty(newTimeStamp))
                    {
                        // The timestamp uses the message's foreground color but always a white
                        // background, whatever BackColor is.
                        _mainForm._outputlog_box.updateOutputrichtext(newTimeStamp + "   ", ForeColor, Colors.White);
                    }
                }

                // With a manual line end, consecutive pieces stay on the same line of the box;
                // p_tip relies on this to build one line from several colored parts.
                if (!isendoflinemanual)
                {
                    msg += "\r";
                }

                _mainForm._outputlog_box.updateOutputrichtext(msg, ForeColor, BackColor);
                // The log file gets a line only when the text contains "\r"; for example, p_tip's
                // " Tip > " piece is buffered and written together with the following message that
                // ends in "\r\n".
                if (msg.Contains("\r"))
                {
                    MessageReadForLog += msg;
                    l(MessageReadForLog);
                    MessageReadForLog = string.Empty;
                }
                else
                {
                    MessageReadForLog += msg;
                }

                // This runs after display, so a line containing "fail" is both shown and copied to
                // the exceptions file.
                throw_in_exception_pipe(msg);
            }
            catch (Exception e)
            {
                // Errors raised while updating the box, for example by the UI control, go to both
                // files instead of reaching the caller.
                l(e.Message + "\r\n");
                ex("______" + e + "\r\n");
            }
        }

        /// <summary>
        /// ex must not be null, because its Message is read first; the short message goes through
        /// the normal path and status bar, then msg and the full exception text go to the
        /// exceptions file.
        /// </summary>
        public ushort exhaust_pipe_big(string msg, Exception ex)
        {
            exhaust_icon(false, ex.Message);
            exhaust_pipe_big(ex.Message);
            exhaust_exception_pipe(msg+"______"+ex+"\r\n");
            return 0;
        }

        public void exhaust_exception_pipe(string Msg)
        {
            try
            {

                // Whitespace-only text is skipped, so empty calls add no banner to the file.
                if (Msg.Trim() == string.Empty)
                {
                    return;
                }
                
                using (StreamWriter sw = new StreamWriter(_exceptionsfilePath,true))
                {
                    sw.Write("\r\n");
                    // Each entry is preceded by blank lines and a fixed banner so entries stand
                    // apart when the file is read.
                    sw.Write("\r\n" +
                        "                               _\\o/_                              "
                        +"\r\n" +
                        "                                /(_)\\                              "+"\r\n");
                    sw.Write("\r\n");
                    sw.Write("{0} {1}: {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), Msg);
                }
            }
            catch
            {
                // what to do when we cant even log the crash???
            }
        }

        

        /// <summary>
        /// Invoke runs synchronously on the status item's dispatcher thread and re-enters this
        /// method there, where CheckAccess passes and the content is set.
        /// </summary>
        public void exhaust_status_pipe(string msg)
        {
            if (!_mainForm.siStatusMsg2.Dispatcher.CheckAccess())
            {
                _mainForm.siStatusMsg2.Dispatcher.Invoke(new UpdateStatusInfo_Delegate(exhaust_status_pipe),
                    new object[] {msg});
                return;
            }

            _mainForm.siStatusMsg2.Content = msg;

        }
        /// <summary>
        /// In verbose mode the message is shown in gray, and updateLogMain also writes it to the
        /// log file; otherwise it goes only to the log file. The status bar is updated either way.
        /// </summary>
        public ushort exhaust_pipe_big(string msg)
        {
            if (_mainForm._app_settings.isVerboseMode)
            {
                exhaust_pipe_colored(msg, Colors.Gray, Colors.White, false, true);
            }
            else
            {
                exhaust_log_pipe(msg+"\r\n");
            }
            exhaust_status_pipe(msg);

            return 0;
        }

        /// <summary>
        /// The overloads below differ only in defaults: a white background and a timestamped new
        /// line unless stated otherwise.
        /// </summary>
        public void exhaust_pipe_colored(string msg, Color ForeColor)
        {
            updateLogMain(msg, ForeColor, Colors.White, false, true);
            scrolltoend();
        }

        public void exhaust_pipe_colored(string msg , Color ForeColor, Color BackColor)
        {
            updateLogMain(msg, ForeColor, BackColor, false, true);
            scrolltoend();
        }

        public void exhaust_pipe_colored(string msg, Color ForeColor, Color BackColor, bool ismanualEndline, bool isnewLine)
        {
            updateLogMain(msg, ForeColor, BackColor, ismanualEndline, isnewLine);
            scrolltoend();
        }

        /// <summary>
        /// Same keyword coloring as p, with the lowercase match done on untrimmed text, which
        /// yields the same colors.
        /// </summary>
        public ushort exhaust_pipe(string msg)
        {
            string Msg = msg.ToLower();
            if (Msg.Contains("exception") | Msg.Contains("disconnected") | Msg.Contains("aborted") | Msg.Contains("detached"))
            {
                updateLogMain(msg, Colors.Red, Colors.White, false, true);
            }
            else if (Msg.Contains("success") | Msg.Contains("ready") | Msg.Contains("connected") | Msg.Contains("attached") | Msg.Contains("//") | Msg.Contains(@"\"))
            {
                updateLogMain(msg, Colors.Green, Colors.White, false, true);
            }
            else
            {
                updateLogMain(msg, Colors.Black, Colors.White, false, true);
            }
            scrolltoend();

            return 0;
        }

        /// <summary>
        /// The match ignores case and looks for a substring, so "Write failed" and "FAILURE" are
        /// both copied to the exceptions file.
        /// </summary>
        public void throw_in_exception_pipe(string msg)
        {
            if (msg.Trim().ToLower().Contains("fail") )
            {
                ex(msg);
            }
        }


        /// <summary>
        /// Has the same display rules as exhaust_pipe_big, but uses pc and l; the message is also
        /// passed to s.
        /// </summary>
        public ushort pb(string msg)
        {
            if (_mainForm._app_settings.isVerboseMode)
            {
                pc(msg, Colors.Gray, Colors.White, false, true);
            }
            else
            {
                l(msg + "\r\n");
            }
            s(msg);

            return 0;
        }
        
        /// <summary>
        /// Uses an empty prefix, so the exceptions file entry begins with the separator.
        /// </summary>
        public ushort pb(Exception exp)
        {
            return pb("", exp);
        }

        public ushort pb(string msg, Exception exp )
        {
            exhaust_icon(false, exp.Message);
            pb(exp.Message);
            ex(msg+"______"+exp+"\r\n");
            return 0;
        }
        /// <summary>
        /// StackFrame(1, true) is the caller's frame, so its source file and line number are read.
        /// Without debug symbols FileName is null and the line is 0, giving " [0]" plus the
        /// message.
        /// </summary>
        public ushort pbger(string msg)
        {
            if (_mainForm._app_settings.isVerboseMode)
            {
                pc(msg, Colors.Gray, Colors.White, false, true);
            }
            int lineNo = new StackFrame(1, true).GetFileLineNumber();
            string FileName = new StackFrame(1, true).GetFileName();
            string cmsg = FileName?.ToUpper()+" ["+lineNo.ToString()+"]" + msg;
            s(cmsg);

            return 0;
        }

        public ushort exhaust_icon(bool _success, string message)
        {
            return 0;
        }

        public void WriteDatalogPacketVerbose(string msg)
        {
        }
        public void s(string msg)
        {
        }
        
        /// <summary>
        /// Appends the text to the log file after a short date and time; callers supply the line
        /// ending, and failures are ignored.
        /// </summary>
        private void l(string Msg)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(_logfilePath, true))
                {
                    sw.Write("{0} {1}: {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), Msg);
                }
            }
            catch
            {
                // what to do when we cant even log the crash???
            }
        }


        /// <summary>
        /// Appends to the exceptions file with the same banner and skip rules as
        /// exhaust_exception_pipe.
        /// </summary>
        public void ex(string Msg)
        {
            try
            {

                if (Msg.Trim() == string.Empty)
                {
                    return;
                }

                using (StreamWriter sw = new StreamWriter(_exceptionsfilePath, true))
                {
                    sw.Write("\r\n");
                    sw.Write("\r\n" +
                        "                               _\\o/_                              "
                        + "\r\n" +
                        "                                /(_)\\                              " + "\r\n");
                    sw.Write("\r\n");
                    sw.Write("{0} {1}: {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), Msg);
                }
            }
            catch
            {
                // what to do when we cant even log the crash???
            }
        }
        public void pc(string msg, Color ForeColor, Color BackColor, bool ismanualEndline, bool isnewLine)
        {
            updateLogMain(msg, ForeColor, BackColor, ismanualEndline, isnewLine);
            scrolltoend();

        }
             /// <summary>
             /// Builds a tip block: a blank line, a timestamped indent, a white-on-blue " Tip &gt;
             /// " label and the blue message on the same line, then another blank line.
             /// </summary>
             public void p_tip(string msg)
        {
            // An empty message still becomes "\r" in updateLogMain, producing a blank timestamped
            // line.
            pc("",Colors.Black);
            pc("                       ", Colors.Black,Colors.White, true, true);
            pc(" Tip > ", Colors.White, Colors.RoyalBlue, true, false);
            pc(msg + "\r\n", Colors.RoyalBlue, Colors.White, true, false);
            pc("",Colors.Black);
        }

        /// <summary>
        /// Long text is split into 110-character pieces, each on its own timestamped line; for
        /// example, 250 characters become pieces of 110, 110 and 30.
        /// </summary>
        public void pc(string msg, Color ForeColor)
        {
            int chunkSize = 110; // Control it by your own or make it UI control dependent
            if (msg.Length > chunkSize)
            {
                int msgLenght = msg.Length;
                int loopCount = 0;
                while (loopCount < msgLenght)
                {
                    string chunk = msg.Substring(loopCount, msg.Length - loopCount > chunkSize ? chunkSize : msg.Length - loopCount);
                    updateLogMain(chunk, ForeColor, Colors.White, false, true);
                    loopCount += chunkSize;
                }

            }
            else
            {
                updateLogMain(msg, ForeColor, Colors.White, false, true);
            }

            scrolltoend();
        }
        public void pc(string msg, Color ForeColor, Color BackColor)
        {
            updateLogMain(msg, ForeColor, BackColor, false, true);
            scrolltoend();
        }

        /// <summary>
        /// Invoke is synchronous, so the box has scrolled before the call returns, whichever thread
        /// calls; errors are written to both files.
        /// </summary>
        public void scrolltoend()
        {
            try
            {
                if (!_mainForm.LogWindow._OutputRichText.Dispatcher.CheckAccess())
                {
                    _mainForm.LogWindow._OutputRichText.Dispatcher.Invoke(new SetLogBoxCaret_Delegate(scrolltoend));
                }
                else
                {
                    _mainForm.LogWindow._OutputRichText.ScrollToEnd();
                }
            }
            catch (Exception exp)
            {
                l(exp.Message + "\r\n");
                ex("Error : ______" + exp + "\r\n");
            }
        }

        /// <summary>
        /// Each byte becomes two uppercase hex digits, joined by dots, so {0x0A, 0xFF} gives
        /// "0A.FF"; an empty array gives an empty string. The result goes through exhaust_pipe_big.
        /// </summary>
        public void writeFormattedPacketString(byte[] array, string msg)
        {
            string packetReadData = "";
            for (int i = 0; i < array.Length; i++)
            {
                packetReadData += (array[i].ToString("X").PadLeft(2, '0'));
                if (i != array.Length - 1)
                {
                    packetReadData += '.';
                }
            }
            exhaust_pipe_big(msg + packetReadData);

        }

        /// <summary>
        /// Logs the dotted hex through pb with a "^ : " prefix and also returns it.
        /// </summary>
        public string getFormattedPacketString(byte[] array, string msg)
        {
            string packetReadData = "";
            for (int i = 0; i < array.Length; i++)
            {
                packetReadData += (array[i].ToString("X").PadLeft(2, '0'));
                if (i != array.Length - 1)
                {
                    packetReadData += '.';
                }
            }
            pb("^ : " + packetReadData);
            return packetReadData;

        }
        /// <summary>
        /// Starts at start and runs to the end of the array; a start at or past the length gives an
        /// empty string.
        /// </summary>
        public void writeFormattedPacketString(byte[] array, string msg, int start)
        {
            string packetReadData = "";
            for (int i = start; i < array.Length; i++)
            {
                packetReadData += (array[i].ToString("X").PadLeft(2, '0'));
                if (i != array.Length - 1)
                {
                    packetReadData += '.';
                }
            }
            pb(msg + packetReadData);

        }

        /// <summary>
        /// length is an end index, not a count: start 2 and length 5 format indices 2, 3 and 4, so
        /// it must not exceed the array length.
        /// </summary>
        public void writeFormattedPacketString(byte[] array, string msg, int start, int length)
        {
            string packetReadData = "";
            for (int i = start; i < length; i++)
            {
                packetReadData += (array[i].ToString("X").PadLeft(2, '0'));
                if (i != length - 1)
                {
                    packetReadData += '.';
                }
            }
            pb(msg + packetReadData);
        }

        /// <summary>
        /// Goes through p, so the text is always shown on screen with keyword coloring rather than
        /// following the verbose setting.
        /// </summary>
        public void writeFormattedPacketString_small(byte[] array, string msg)
        {
            string packetReadData = "";
            for (int i = 0; i < array.Length; i++)
            {
                packetReadData += (array[i].ToString("X").PadLeft(2, '0'));
                if (i != array.Length - 1)
                {
                    packetReadData += '.';
                }
            }
            p(msg + packetReadData);

        }
        /// <summary>
        /// Reads the linker timestamp from the PE header of the assembly that called this method
        /// and returns it as local time.
        /// </summary>
        public DateTime RetrieveLinkerTimestamp()
        {
            string filePath = Assembly.GetCallingAssembly().Location;
            const int c_PeHeaderOffset = 60;
            const int c_LinkerTimestampOffset = 8;
            byte[] b = new byte[2048];
            Stream s = null;
 
            try
            {
                s = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                // Only the first 2048 bytes are read, so the PE header must lie within them; bytes
                // not filled by the read stay zero.
                s.Read(b, 0, 2048);
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                }  
            }
 
            // Offset 60 holds the position of the PE header; the timestamp sits 8 bytes after it,
            // past the 4-byte signature and the machine and section-count fields, and counts
            // seconds since 1970 UTC.
            int i = BitConverter.ToInt32(b, c_PeHeaderOffset);
            int secondsSince1970 = BitConverter.ToInt32(b, i + c_LinkerTimestampOffset);
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
            dt = dt.AddSeconds(secondsSince1970);
            // Adds the local UTC offset in force on that date to turn UTC into local time.
            dt = dt.Add(TimeZone.CurrentTimeZone.GetUtcOffset(dt));
            return dt;
        }
  
        /// <summary>
        /// Trace writes without a line end are still shown as complete, timestamped lines because
        /// pb always starts a new line.
        /// </summary>
        public override void Write(string message)
        {
            pb(message);
        }

        public override void WriteLine(string message)
        {
            pb(message);
        }

        public void ClearOutputRTB()
        {
            _mainForm._outputlog_box.ClearOutputRTB();
        }
    }
}
