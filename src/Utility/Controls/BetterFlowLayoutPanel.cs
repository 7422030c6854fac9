using System.Windows.Forms;

namespace QuaviRio.Utility.Controls
{
    /// <summary>
    /// The flow panel the program's forms use; double-buffered so the controls it lays out do not
    /// flicker while the form resizes.
    /// </summary>
    public class BetterFlowLayoutPanel : FlowLayoutPanel
    {
        public BetterFlowLayoutPanel()
        {
            DoubleBuffered = true;
        }
    }
}
