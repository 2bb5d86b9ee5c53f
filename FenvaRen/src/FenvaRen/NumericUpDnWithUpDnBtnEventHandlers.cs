using System.Windows.Forms;

namespace FenvaRen
{
    /// <summary>
    /// A NumericUpDown for read-only fields whose value is still changed with the up and down
    /// buttons: ReadOnly stops typing only, and each button press raises ValueChanged.
    /// </summary>
    public class NumericUpDnWithUpDnBtnEventHandlers : NumericUpDown
    {
    }
}
