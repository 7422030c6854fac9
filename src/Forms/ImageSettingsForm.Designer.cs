namespace QuaviRio.Forms
{
    partial class ImageSettingsForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageSettingsForm));
            this.pbImagePreview = new System.Windows.Forms.PictureBox();
            this.pb_set_image_file = new System.Windows.Forms.Button();
            this.tImageFile = new System.Windows.Forms.TextBox();
            this.nbFootOrInsole = new System.Windows.Forms.CheckBox();
            this.tvFiles = new System.Windows.Forms.TreeView();
            this.tDPI = new System.Windows.Forms.TextBox();
            this.cbImageForward = new System.Windows.Forms.ComboBox();
            this.tx_dpi = new System.Windows.Forms.Label();
            this.tx_image_forward = new System.Windows.Forms.Label();
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.pbImagePreview)).BeginInit();
            this.tlpMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbImagePreview
            // 
            resources.ApplyResources(this.pbImagePreview, "pbImagePreview");
            this.pbImagePreview.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.pbImagePreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbImagePreview.Name = "pbImagePreview";
            this.pbImagePreview.TabStop = false;
            // 
            // pb_set_image_file
            // 
            resources.ApplyResources(this.pb_set_image_file, "pb_set_image_file");
            this.pb_set_image_file.Name = "pb_set_image_file";
            this.pb_set_image_file.UseVisualStyleBackColor = true;
            this.pb_set_image_file.Click += new System.EventHandler(this.button1_Click);
            // 
            // tImageFile
            // 
            resources.ApplyResources(this.tImageFile, "tImageFile");
            this.tImageFile.Name = "tImageFile";
            this.tImageFile.ReadOnly = true;
            // 
            // nbFootOrInsole
            // 
            resources.ApplyResources(this.nbFootOrInsole, "nbFootOrInsole");
            this.nbFootOrInsole.Name = "nbFootOrInsole";
            this.nbFootOrInsole.UseVisualStyleBackColor = true;
            this.nbFootOrInsole.CheckedChanged += new System.EventHandler(this.nbFootOrInsole_CheckedChanged);
            // 
            // tvFiles
            // 
            resources.ApplyResources(this.tvFiles, "tvFiles");
            this.tvFiles.Name = "tvFiles";
            this.tvFiles.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.PopdirloFilesNodePreview_AfterSelect);
            // 
            // tDPI
            // 
            resources.ApplyResources(this.tDPI, "tDPI");
            this.tDPI.Name = "tDPI";
            this.tDPI.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // cbImageForward
            // 
            this.cbImageForward.DisplayMember = "Key";
            resources.ApplyResources(this.cbImageForward, "cbImageForward");
            this.cbImageForward.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbImageForward.FormattingEnabled = true;
            this.cbImageForward.Name = "cbImageForward";
            this.cbImageForward.ValueMember = "Value";
            this.cbImageForward.SelectedIndexChanged += new System.EventHandler(this.cbImageForward_SelectedIndexChanged);
            // 
            // tx_dpi
            // 
            resources.ApplyResources(this.tx_dpi, "tx_dpi");
            this.tx_dpi.Name = "tx_dpi";
            // 
            // tx_image_forward
            // 
            resources.ApplyResources(this.tx_image_forward, "tx_image_forward");
            this.tx_image_forward.Name = "tx_image_forward";
            // 
            // tlpMain
            // 
            resources.ApplyResources(this.tlpMain, "tlpMain");
            this.tlpMain.Controls.Add(this.tx_image_forward, 0, 1);
            this.tlpMain.Controls.Add(this.pb_set_image_file, 1, 4);
            this.tlpMain.Controls.Add(this.tImageFile, 0, 4);
            this.tlpMain.Controls.Add(this.tx_dpi, 0, 0);
            this.tlpMain.Controls.Add(this.cbImageForward, 1, 1);
            this.tlpMain.Controls.Add(this.nbFootOrInsole, 0, 2);
            this.tlpMain.Controls.Add(this.tDPI, 1, 0);
            this.tlpMain.Controls.Add(this.pbImagePreview, 0, 3);
            this.tlpMain.Controls.Add(this.tvFiles, 1, 3);
            this.tlpMain.Name = "tlpMain";
            // 
            // ImageSettingsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tlpMain);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImageSettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pbImagePreview)).EndInit();
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.PictureBox pbImagePreview;
        private System.Windows.Forms.Button pb_set_image_file;
        private System.Windows.Forms.TextBox tImageFile;
        private System.Windows.Forms.CheckBox nbFootOrInsole;
        private System.Windows.Forms.TreeView tvFiles;
        private System.Windows.Forms.TextBox tDPI;
        private System.Windows.Forms.ComboBox cbImageForward;
        private System.Windows.Forms.Label tx_dpi;
        private System.Windows.Forms.Label tx_image_forward;
        private System.Windows.Forms.TableLayoutPanel tlpMain;
    }
}
