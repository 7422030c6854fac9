using System.Windows.Forms;

namespace QuaviRio.Utility
{
    /// <summary>
    /// The group box the program's forms use; it paints double-buffered so the many nested
    /// panels of the tool windows do not flicker while they resize.
    /// </summary>
    public class BetterGroupBox : GroupBox
    {
        public BetterGroupBox()
        {
            DoubleBuffered = true;
        }
    }
}
