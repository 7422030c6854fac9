/*
 * Lets the user pick one of the three coordinate axes and a sign, and exposes the choice as a
 * Vector3D. Reading Axis builds a unit vector from the three radio buttons and the neg checkbox.
 * Writing Axis passes the value through Utils.PrincipalAxis and then sets those controls. Every
 * control change goes through one handler, which raises AxisChangedByUser only when the change did
 * not come from the Axis setter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using QuaviRio.Utility;

using devDept.Geometry;

namespace QuaviRio.UserControls
{
  public class AxisPicker : UserControl
  {
    /// <summary>
    /// Raised while the Axis setter updates the controls, so the changes it makes do not raise
    /// AxisChangedByUser.
    /// </summary>
    private bool initializing = false;

    private IContainer components = null;
    private RadioButton radioX;
    private RadioButton radioY;
    private RadioButton radioZ;
    private CheckBox neg;
    private Label label;

    [Description("User modified the axis.")]
    [Category("Behavior")]
    public event EventHandler AxisChangedByUser;

    [Description("Label text.")]
    [Category("Appearance")]
    public string Label
    {
      get => label.Text;
      set => label.Text = value;
    }

    [Description("The selected axis.")]
    [Category("Appearance")]
    public Vector3D Axis
    {
      get
      {
        // X is checked first, then Y; Z is used when neither is checked.
        Vector3D axis = radioX.Checked ? Vector3D.AxisX : (radioY.Checked ? Vector3D.AxisY : Vector3D.AxisZ);
        if (neg.Checked)
          axis.Negate();
        return axis;
      }
      set
      {
        Vector3D axis = Utils.PrincipalAxis(value);
        initializing = true;
        // The first nonzero component in X, Y, Z order decides the axis. An all-zero result falls
        // through to Z, and because 0 < 0 is false, it gives +Z.
        if (axis[0] != 0.0)
        {
          radioX.Checked = true;
          neg.Checked = (axis[0] < 0.0);
        }
        else if (axis[1] != 0.0)
        {
          radioY.Checked = true;
          neg.Checked = (axis[1] < 0.0);
        }
        else
        {
          radioZ.Checked = true;
          neg.Checked = (axis[2] < 0.0);
        }
        initializing = false;
      }
    }

    public AxisPicker()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Shared by radioX, radioY, radioZ and neg, so a sign change alone also raises the event.
    /// </summary>
    private void radio2_CheckedChanged(object sender, EventArgs e)
    {
      if (!initializing)
        OnAxisChangedByUser(e);
    }

    private void OnAxisChangedByUser(EventArgs e)
    {
      AxisChangedByUser?.Invoke(this, e);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(AxisPicker));
      radioX = new RadioButton();
      radioY = new RadioButton();
      radioZ = new RadioButton();
      neg = new CheckBox();
      label = new Label();
      SuspendLayout();
      //
      // radioX
      //
      resources.ApplyResources(radioX, nameof(radioX));
      radioX.FlatAppearance.BorderColor = SystemColors.ControlDark;
      radioX.Name = nameof(radioX);
      radioX.UseVisualStyleBackColor = true;
      radioX.CheckedChanged += new EventHandler(radio2_CheckedChanged);
      //
      // radioY
      //
      resources.ApplyResources(radioY, nameof(radioY));
      radioY.Name = nameof(radioY);
      radioY.UseVisualStyleBackColor = true;
      radioY.CheckedChanged += new EventHandler(radio2_CheckedChanged);
      //
      // radioZ
      //
      resources.ApplyResources(radioZ, nameof(radioZ));
      radioZ.Checked = true;
      radioZ.Name = nameof(radioZ);
      radioZ.TabStop = true;
      radioZ.UseVisualStyleBackColor = true;
      radioZ.CheckedChanged += new EventHandler(radio2_CheckedChanged);
      //
      // neg
      //
      resources.ApplyResources(neg, nameof(neg));
      neg.Name = nameof(neg);
      neg.UseVisualStyleBackColor = true;
      neg.CheckedChanged += new EventHandler(radio2_CheckedChanged);
      //
      // label
      //
      resources.ApplyResources(label, nameof(label));
      label.Name = nameof(label);
      //
      // AxisPicker
      //
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.None;
      Controls.Add(label);
      Controls.Add(radioX);
      Controls.Add(radioY);
      Controls.Add(radioZ);
      Controls.Add(neg);
      Name = nameof(AxisPicker);
      ResumeLayout(false);
      PerformLayout();
    }

  }
}
