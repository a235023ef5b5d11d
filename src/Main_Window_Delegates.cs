/*
 * Declares delegate types for clearing the output and verbose rich text boxes, setting the output
 * selection color and length, reading its length, and moving the log caret.
 */
using System.Windows.Media;

namespace Automotive_Refrigerant_Config_Pro
{

    public delegate void ClearOutputRTB_Delegate();
    public delegate void ClearVerbosRTB_Delegate();
    public delegate void SetOutputRickTextSelectionColor_Delegate(Color Forecolor, Color Backcolor);
    public delegate void SetOutputRichTextSelectionLen_Delegate(int len);
    public delegate int GetOutputRickTextLength_Delegate();
    public delegate void SetLogBoxCaret_Delegate();
}
