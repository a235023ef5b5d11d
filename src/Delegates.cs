/*
 * Declares callback signatures for passing status messages, coloured output and verbose text, and
 * caret or selection updates.
 */
namespace Automotive_Refrigerant_Config_Pro
{
    public delegate void UpdateStatusInfo_Delegate(string msg);
    /// <summary>
    /// Foreground and background are WPF media colours.
    /// </summary>
    public delegate void UpdateOutputRichText_Delegate(string msg, System.Windows.Media.Color foreColor, System.Windows.Media.Color backColor);
    public delegate void UpdateVerbosRichText_Delegate(string msg, System.Windows.Media.Color foreColor, System.Windows.Media.Color backColor);
    public delegate void SetOutputRickTextSelectionStart_Delegate(int start);
    public delegate void SetVerbosBoxCaret_Delegate();
}
