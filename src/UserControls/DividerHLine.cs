/*
 * Draws a thin horizontal rule: a 2-pixel Fixed3D-bordered label, anchored left and right so it
 * stretches with the control's width, whose height is capped at 10 pixels.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviRio.UserControls
{
  public class DividerHLine : UserControl
  {
    private IContainer components = null;
    private Label line;

    protected override Padding DefaultMargin
    {
      get
      {
        return new Padding(1, 0, 1, 0);
      }
    }

    public DividerHLine()
    {
      InitializeComponent();
      line.Visible = true;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      line = new Label();
      SuspendLayout();
      //
      // line
      //
      line.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      line.BorderStyle = BorderStyle.Fixed3D;
      line.Location = new Point(-1, 3);
      line.Margin = new Padding(3);
      line.Name = nameof(line);
      line.Size = new Size(152, 2);
      line.TabIndex = 0;
      line.Text = nameof(line);
      line.UseMnemonic = false;
      //
      // DividerHLine
      //
      AutoScaleMode = AutoScaleMode.None;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;
      Controls.Add(line);
      Margin = new Padding(1, 0, 1, 0);
      MaximumSize = new Size(1000000, 10);
      MinimumSize = new Size(5, 2);
      Name = nameof(DividerHLine);
      Size = new Size(150, 8);
      ResumeLayout(false);
    }

  }
}
