/*
 * Edits an RTF note in a rich text box and shows two pictures on other tabs. LoadRtfFile reads the
 * document at rtfFilePath and then the two pictures whose names come from that path. Its overload
 * instead draws an outline into the full picture and clears the text. Save and Upload both write
 * the editor back to rtfFilePath, so that path must be set first. Upload then sends the file to
 * Dropbox using a token and clinic ID taken from MainForm.Instance. When the user closes the form
 * under its MainForm owner, the close is cancelled and the owner's checkbox is unchecked instead.
 */
namespace QuaviRio.Forms
{
    using QuaviRio.Utility;
    using Dropbox.Api;
    using Dropbox.Api.Files;
    using devDept.Geometry;
    using System;
    using System.Linq;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class RTFLoaderForm : Form
    {
        /// <summary>
        /// Path of the current document, shared by loading, saving, picture lookup and upload; it
        /// stays null until a caller or the Load button sets it.
        /// </summary>
        private string _rtfFilePath;
        private ComponentResourceManager resources;
        /// <summary>
        /// True after a successful load or save, or after drawing a usable outline; false when the
        /// file is missing or the outline has fewer than two points.
        /// </summary>
        private bool isRtfFileLoaded = false;
        private IContainer components = null;
        public RichTextBox richTextBox_RTFLoader;
        private Button button_Save;
        private Button button_Upload;
        private Button button_SaveAs;
        private Button button_Load;
        private TabControl tabControl_RTF;
        private TabPage tabPage_Text;
        private TabPage tabPage_Images;
        private PictureBox MillingPictureBox;
        private Button button_BrowseMillingImg;
        private PictureBox FullPictureBox;
        private Button button_BrowseFullImg;
        private TabPage tabPage_Video;

        public bool IsRtfFileLoaded { get { return isRtfFileLoaded; } set { isRtfFileLoaded = value; } }
        public bool hiddenRtfChk;
        public string rtfFilePath { get { return _rtfFilePath; } set { _rtfFilePath = value; } }

        public RTFLoaderForm()
        {
            this.resources = new ComponentResourceManager(typeof(RTFLoaderForm));
            this.InitializeComponent();
        }

        public void LoadRtfFile()
        {
            // A null path or missing file clears the text and the flag, but any pictures already
            // shown are left in place.
            if (this.rtfFilePath != null && File.Exists(this.rtfFilePath))
            {
                isRtfFileLoaded = true;
                // LoadFile with a path reads the file as RTF, so a plain text file makes
                // RichTextBox throw rather than load.
                this.richTextBox_RTFLoader.LoadFile(this.rtfFilePath);
                this.LoadImageFiles();
            }
            else
            {
                isRtfFileLoaded = false;
                this.richTextBox_RTFLoader.Text = "";
            }
        }

        /// <summary>
        /// Shows a foot outline (points in millimetres, Y up) as the full picture, one pixel per
        /// millimetre, in place of a loaded note.
        /// </summary>
        public void LoadRtfFile(Point2D[] mmContour)
        {
            this.richTextBox_RTFLoader.Text = "";
            // At least two points are needed; otherwise the full picture is blanked and nothing is
            // drawn.
            isRtfFileLoaded = mmContour != null && mmContour.Length > 1;
            if (!isRtfFileLoaded)
            {
                FullPictureBox.Image = null;
                return;
            }
            // The bounding box sets the bitmap size. For example, X from 10.2 to 95.6 spans 85.4,
            // rounds up to 86 and gives a width of 89: a 1 pixel margin on the left and room on
            // the right.
            double minX = mmContour.Min(p => p.X), maxX = mmContour.Max(p => p.X);
            double minY = mmContour.Min(p => p.Y), maxY = mmContour.Max(p => p.Y);
            var bitmap = new Bitmap((int)Math.Ceiling(maxX - minX) + 3, (int)Math.Ceiling(maxY - minY) + 3);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                // Points shift by +1 into the margin, and Y is flipped (maxY - Y) so the highest
                // point lands on row 1. DrawPolygon also joins the last point back to the first.
                g.DrawPolygon(Pens.Black, mmContour.Select(p => new PointF((float)(p.X - minX) + 1, (float)(maxY - p.Y) + 1)).ToArray());
            }
            FullPictureBox.Image = bitmap;
        }

        public void LoadImageFiles()
        {
            // Only the extension is replaced, whatever its case. For example,
            // "C:\jobs\A12.rtf" gives "C:\jobs\A12_MILLING.jpg" and "C:\jobs\A12_FULL.jpg". The
            // pictures are looked up next to the document with these fixed suffixes.
            var Ruta_Milling = Path.ChangeExtension(this.rtfFilePath, null) + "_MILLING.jpg";
            var Ruta_Full = Path.ChangeExtension(this.rtfFilePath, null) + "_FULL.jpg";

            // Missing files give no picture rather than an error; a file that exists but is not an
            // image still throws from Image.FromFile.
            FullPictureBox.Image = (File.Exists(Ruta_Full)) ? Image.FromFile(Ruta_Full) : null;
            MillingPictureBox.Image = (File.Exists(Ruta_Milling)) ? Image.FromFile(Ruta_Milling) : null;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a user close under a MainForm owner is intercepted; any other reason, or any
            // other owner, closes normally.
            if (Owner is MainForm mainForm && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                // The form stays open, and what happens next is left to the owner's checkbox.
                mainForm.checkBox_ShowRtf.Checked = false;
            }
            else
                base.OnFormClosing(e);
        }

        private void Button_Save_Click(object sender, EventArgs e)
        {
            try
            {
                // SaveFile with a path writes RTF. Only IOException is caught here, so other
                // failures reach the caller of the click handler.
                this.richTextBox_RTFLoader.SaveFile(this.rtfFilePath);
                isRtfFileLoaded = true;
                var infoMsg = SharedResources.Message_FileSavedSuccessfully;
                MessageBox.Show(this, infoMsg, SharedResources.Caption_SavingFile, MessageBoxButtons.OK);
            }
            catch(IOException ee)
            {
                var infoMsg = SharedResources.Message_FailedToSaveFile;
                // The exception text goes on its own line under the fixed failure message.
                if (!string.IsNullOrEmpty(ee.Message))
                    infoMsg += "\n" + ee.Message;

                MessageBox.Show(this, infoMsg,SharedResources.Caption_SavingFile,MessageBoxButtons.OK,MessageBoxIcon.Error);
            }
        }

        private void Button_Upload_Click(object sender, EventArgs e)
        {
            // Uploading reads the file from disk, not the editor, so saving first makes the upload
            // match what is shown. This save is outside any try.
            this.richTextBox_RTFLoader.SaveFile(this.rtfFilePath);
            isRtfFileLoaded = true;
            var result = Uploading();
            // Uploading returns an empty string for success and the message to show in every other
            // case.
            if(result == "")
            {
                var infoMsg = SharedResources.Message_FileUploadedSuccessfully;
                MessageBox.Show(this, infoMsg, SharedResources.Caption_Uploading, MessageBoxButtons.OK);
            }
            else
            {
                var errorMsg = result;
                MessageBox.Show(this, errorMsg, SharedResources.Caption_Uploading, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void Button_SaveAs_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                var filter = "Zip files (*.rtf)|*.rtf|All files (*.*)|*.*";
                saveFileDialog.Filter = filter;
                saveFileDialog.AddExtension = true;
                saveFileDialog.CheckPathExists = true;
                saveFileDialog.ShowHelp = true;
                // With an empty editor no dialog opens. Save As never changes rtfFilePath or the
                // loaded flag, so later Save and Upload still use the old path.
                if (!string.IsNullOrEmpty(this.richTextBox_RTFLoader.Text))
                {
                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        this.richTextBox_RTFLoader.SaveFile(saveFileDialog.FileName);
                        var infoMsg = SharedResources.Message_FileSavedSuccessfully;
                        MessageBox.Show(this, infoMsg, SharedResources.Caption_SavingFile, MessageBoxButtons.OK);
                    }
                }
            }
        }

        private void Button_Load_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                var filter = "Zip files (*.rtf)|*.rtf|All files (*.*)|*.*";
                openFileDialog.Filter = filter;
                openFileDialog.RestoreDirectory = true;
                openFileDialog.Multiselect = false;
                openFileDialog.DereferenceLinks = false;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // The chosen path becomes the current document before loading, so the pictures
                    // are looked up beside it.
                    this.rtfFilePath = openFileDialog.FileName;
                    this.LoadRtfFile();
                    this.button_Save.Enabled = true;
                    this.button_Upload.Enabled = true;
                }
            }
        }

        private void BrowseFullImg_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                var filter = "Jpg files (*.jpg)|*.jpg|All files (*.*)|*.*";
                openFileDialog.Filter = filter;
                openFileDialog.RestoreDirectory = true;
                openFileDialog.Multiselect = false;
                openFileDialog.DereferenceLinks = false;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // Any error while reading the chosen picture is swallowed, and the
                        // previous picture stays.
                        if (!string.IsNullOrEmpty(openFileDialog.FileName))
                            FullPictureBox.Image = Image.FromFile(openFileDialog.FileName);
                    }
                    catch { }
                }
            }
        }

        private void BrowseMillingImg_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                var filter = "Jpg files (*.jpg)|*.jpg|All files (*.*)|*.*";
                openFileDialog.Filter = filter;
                openFileDialog.RestoreDirectory = true;
                openFileDialog.Multiselect = false;
                openFileDialog.DereferenceLinks = false;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(openFileDialog.FileName))
                            MillingPictureBox.Image = Image.FromFile(openFileDialog.FileName);
                    }
                    catch { }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the three tabs from resources. The milling picture box and button_BrowseFullImg
        /// sit on tabPage_Video, while the full picture box and button_BrowseMillingImg sit on
        /// tabPage_Images.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RTFLoaderForm));
            this.richTextBox_RTFLoader = new System.Windows.Forms.RichTextBox();
            this.button_Save = new System.Windows.Forms.Button();
            this.button_Upload = new System.Windows.Forms.Button();
            this.button_SaveAs = new System.Windows.Forms.Button();
            this.button_Load = new System.Windows.Forms.Button();
            this.tabControl_RTF = new System.Windows.Forms.TabControl();
            this.tabPage_Text = new System.Windows.Forms.TabPage();
            this.tabPage_Images = new System.Windows.Forms.TabPage();
            this.FullPictureBox = new System.Windows.Forms.PictureBox();
            this.button_BrowseMillingImg = new System.Windows.Forms.Button();
            this.tabPage_Video = new System.Windows.Forms.TabPage();
            this.MillingPictureBox = new System.Windows.Forms.PictureBox();
            this.button_BrowseFullImg = new System.Windows.Forms.Button();
            this.tabControl_RTF.SuspendLayout();
            this.tabPage_Text.SuspendLayout();
            this.tabPage_Images.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FullPictureBox)).BeginInit();
            this.tabPage_Video.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MillingPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // richTextBox_RTFLoader
            // 
            resources.ApplyResources(this.richTextBox_RTFLoader, "richTextBox_RTFLoader");
            this.richTextBox_RTFLoader.Name = "richTextBox_RTFLoader";
            // 
            // button_Save
            // 
            resources.ApplyResources(this.button_Save, "button_Save");
            this.button_Save.Name = "button_Save";
            this.button_Save.UseVisualStyleBackColor = true;
            this.button_Save.Click += new System.EventHandler(this.Button_Save_Click);
            // 
            // button_Upload
            // 
            resources.ApplyResources(this.button_Upload, "button_Upload");
            this.button_Upload.Name = "button_Upload";
            this.button_Upload.UseVisualStyleBackColor = true;
            this.button_Upload.Click += new System.EventHandler(this.Button_Upload_Click);
            // 
            // button_SaveAs
            // 
            resources.ApplyResources(this.button_SaveAs, "button_SaveAs");
            this.button_SaveAs.Name = "button_SaveAs";
            this.button_SaveAs.UseVisualStyleBackColor = true;
            this.button_SaveAs.Click += new System.EventHandler(this.Button_SaveAs_Click);
            // 
            // button_Load
            // 
            resources.ApplyResources(this.button_Load, "button_Load");
            this.button_Load.Name = "button_Load";
            this.button_Load.UseVisualStyleBackColor = true;
            this.button_Load.Click += new System.EventHandler(this.Button_Load_Click);
            // 
            // tabControl_RTF
            // 
            resources.ApplyResources(this.tabControl_RTF, "tabControl_RTF");
            this.tabControl_RTF.Controls.Add(this.tabPage_Text);
            this.tabControl_RTF.Controls.Add(this.tabPage_Images);
            this.tabControl_RTF.Controls.Add(this.tabPage_Video);
            this.tabControl_RTF.Name = "tabControl_RTF";
            this.tabControl_RTF.SelectedIndex = 0;
            // 
            // tabPage_Text
            // 
            this.tabPage_Text.Controls.Add(this.richTextBox_RTFLoader);
            this.tabPage_Text.Controls.Add(this.button_Load);
            this.tabPage_Text.Controls.Add(this.button_SaveAs);
            this.tabPage_Text.Controls.Add(this.button_Save);
            this.tabPage_Text.Controls.Add(this.button_Upload);
            resources.ApplyResources(this.tabPage_Text, "tabPage_Text");
            this.tabPage_Text.Name = "tabPage_Text";
            this.tabPage_Text.UseVisualStyleBackColor = true;
            // 
            // tabPage_Images
            // 
            this.tabPage_Images.Controls.Add(this.FullPictureBox);
            this.tabPage_Images.Controls.Add(this.button_BrowseMillingImg);
            resources.ApplyResources(this.tabPage_Images, "tabPage_Images");
            this.tabPage_Images.Name = "tabPage_Images";
            this.tabPage_Images.UseVisualStyleBackColor = true;
            // 
            // FullPictureBox
            // 
            resources.ApplyResources(this.FullPictureBox, "FullPictureBox");
            this.FullPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.FullPictureBox.Name = "FullPictureBox";
            this.FullPictureBox.TabStop = false;
            // 
            // button_BrowseMillingImg
            // 
            resources.ApplyResources(this.button_BrowseMillingImg, "button_BrowseMillingImg");
            this.button_BrowseMillingImg.Name = "button_BrowseMillingImg";
            this.button_BrowseMillingImg.UseVisualStyleBackColor = true;
            this.button_BrowseMillingImg.Click += new System.EventHandler(this.BrowseFullImg_Click);
            // 
            // tabPage_Video
            // 
            this.tabPage_Video.Controls.Add(this.MillingPictureBox);
            this.tabPage_Video.Controls.Add(this.button_BrowseFullImg);
            resources.ApplyResources(this.tabPage_Video, "tabPage_Video");
            this.tabPage_Video.Name = "tabPage_Video";
            this.tabPage_Video.UseVisualStyleBackColor = true;
            // 
            // MillingPictureBox
            // 
            resources.ApplyResources(this.MillingPictureBox, "MillingPictureBox");
            this.MillingPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.MillingPictureBox.Name = "MillingPictureBox";
            this.MillingPictureBox.TabStop = false;
            // 
            // button_BrowseFullImg
            // 
            resources.ApplyResources(this.button_BrowseFullImg, "button_BrowseFullImg");
            this.button_BrowseFullImg.Name = "button_BrowseFullImg";
            this.button_BrowseFullImg.UseVisualStyleBackColor = true;
            this.button_BrowseFullImg.Click += new System.EventHandler(this.BrowseMillingImg_Click);
            // 
            // RTFLoaderForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl_RTF);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RTFLoaderForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.tabControl_RTF.ResumeLayout(false);
            this.tabPage_Text.ResumeLayout(false);
            this.tabPage_Images.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.FullPictureBox)).EndInit();
            this.tabPage_Video.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.MillingPictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Declining the token or clinic ID prompt returns the cancel message. Any exception,
        /// including a failed token lookup, returns the connection message.
        /// </summary>
        private string Uploading()
        {
            try
            {
                var mainForm = MainForm.Instance;
                if (!mainForm.GetDropBoxToken(out string dropBox_Token))
                    return SharedResources.Message_UploadWasCanceled;

                if (!mainForm.GetClinicID(out string clinicID))
                    return SharedResources.Message_UploadWasCanceled;

                using (DropboxClient dropBox_Client = new DropboxClient(dropBox_Token))
                {
                    // For example, "C:\jobs\A12.rtf" with clinic ID "7" becomes
                    // "/Clinics/A12_7.rtf".
                    var dropBox_Path = "/Clinics/" + Path.GetFileNameWithoutExtension(this.rtfFilePath) + "_" + clinicID + ".rtf";
                    using (FileStream fileStream = new FileStream(this.rtfFilePath, FileMode.Open))
                    {
                        // WriteMode.Add with autorename set means a name clash stores a renamed
                        // copy instead of overwriting. Wait blocks the UI thread until the upload
                        // ends and wraps failures in AggregateException, which the general catch
                        // handles.
                        dropBox_Client.Files.UploadAsync(new CommitInfo(dropBox_Path, WriteMode.Add.Instance, true, null, false, null, false), fileStream).Wait();
                    }
                    return "";
                }
            }
            catch
            {
                return SharedResources.Message_UploadFailedPleaseCheckConnection;
            }
        }
    }
}
