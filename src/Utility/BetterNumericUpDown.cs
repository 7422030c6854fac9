using System.Windows.Forms;

namespace QuaviRio.Utility
{
    /// <summary>
    /// The numeric box the program's forms use; the forms only set the standard members, so it
    /// adds nothing to NumericUpDown.
    /// </summary>
    public class BetterNumericUpDown : NumericUpDown
    {
    }
}
