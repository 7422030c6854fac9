/*
 * Defines a small dialog with no control box or taskbar entry that shows a single progress bar
 * under a wait cursor; callers move the bar through the public progressBar1 field.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuaviRio
{
	/// <summary>
	/// Summary description for ProgressBarForm.
	/// </summary>
	public class ProgressBarForm : System.Windows.Forms.Form
	{
		public System.Windows.Forms.ProgressBar progressBar1;

		private System.ComponentModel.Container components = null;

		public ProgressBarForm()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressBarForm));
			progressBar1 = new System.Windows.Forms.ProgressBar();
			SuspendLayout();

			resources.ApplyResources(progressBar1, "progressBar1");
			progressBar1.ForeColor = System.Drawing.Color.LawnGreen;
			progressBar1.Name = "progressBar1";
			progressBar1.UseWaitCursor = true;

			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
			ControlBox = false;
			Controls.Add(progressBar1);
			Cursor = System.Windows.Forms.Cursors.WaitCursor;
			FormBorderStyle = FormBorderStyle.FixedSingle;
			Name = "ProgressBarForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			UseWaitCursor = true;
			ResumeLayout(false);
		}
		#endregion
	}
}
