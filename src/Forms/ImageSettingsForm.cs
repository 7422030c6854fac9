/*
 * Lets the user choose a texture image, its forward direction, a DPI value and a flip flag, and
 * pushes these onto the owner form's insole and foot pieces. The constructor reads the active
 * piece and its auxiliary material, then fills the controls either from that piece's existing
 * mapping or from saved defaults, and lists candidate images in the tree. Picking a tree node or
 * browsing for a file sets Image and ImageFileName through SetTexture and then runs
 * ApplyImageFileWrapper. Later edits to DPI, direction or flip go through ApplyImageFile instead.
 * The shared bInProgrammingMode flag keeps those handlers from applying anything while the form
 * fills its own controls.
 */
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using QuaviRio.UserControls;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QuaviRio.Forms
{
    public partial class ImageSettingsForm : Form
    {
        /// <summary>
        /// Supplies the workpieces, workset, texture checkboxes, viewport and the
        /// MaterialTextureDatas dictionary that every apply path reads.
        /// </summary>
        public MainForm OwnerForm;

        /// <summary>
        /// Kept in step with the combo box by its SelectedIndexChanged handler, so it is also set
        /// while the form fills its controls.
        /// </summary>
        public Vector3D ImageForward;
        /// <summary>
        /// Null means no texture is chosen; every apply path checks it first and does nothing when
        /// it is null.
        /// </summary>
        public Image Image;
        /// <summary>
        /// Only the DPI text box handler writes this after construction; the DPI setter writes
        /// text, and the parse in textBox1_TextChanged turns it back into a number.
        /// </summary>
        double dpi;
        /// <summary>
        /// True only while UpdateFormSetting or SetDefaultFormSetting set controls, so their change
        /// handlers record values without applying them.
        /// </summary>
        bool bInProgrammingMode;
        /// <summary>
        /// Two-way map between the four directions and in-plane unit vectors: Up is +Y, Right is
        /// +X. Lookups work in both directions.
        /// </summary>
        public static OneToOne<Directions, Vector3D> DirectionDictionary = new OneToOne<Directions, Vector3D>()
        {
            { Directions.Up,    new Vector3D( 0,  1)},
            { Directions.Down,  new Vector3D( 0, -1)},
            { Directions.Left,  new Vector3D(-1,  0)},
            { Directions.Right, new Vector3D( 1,  0)}
        };

        private bool IsVirtualImage
        {
            get { return ImageFileName == AppConst.VIRTUAL_IMAGE_FILE_NAME; }
        }

        private bool IsFootImageFile
        {
            // True only when the file name equals that constant exactly, with no path or extension
            // test.
            get { return ImageFileName == AppConst.FOOT_EXT; }
        }

        public double DPI
        {
            get { return dpi; }
            // Example: DPI = 300 puts the formatted text in tDPI, and its TextChanged handler
            // parses it back into dpi.
            set { tDPI.Text = string.Format(AppConst.DPI_FORMAT, value); }
        }

        public string ImageFileName
        {
            get { return tImageFile.Text; }
            set
            {
                // A null name is stored as an empty string, so the Length test below is safe.
                value = value ?? "";
                tImageFile.Text = value;
                if (value.Length > 0)
                {
                    // Moves the caret to the last character and scrolls to it, so the end of a
                    // long name stays visible in the read-only box.
                    tImageFile.SelectionStart = tImageFile.Text.Length - 1;
                    tImageFile.SelectionLength = 0;
                    tImageFile.ScrollToCaret();
                }
            }
        }

        public ImageSettingsForm(MainForm form)
        {
            InitializeComponent();
            // Starting value until the DPI text box first parses a number.
            dpi = 71.0;

            OwnerForm = form;

            Material auxiliary_material = null;

            WorkPiece WorkingPiece = OwnerForm.ActivePiece;
            // Only the insole or the foot has an auxiliary material; for any other active piece it
            // stays null and the defaults branch runs.
            if (OwnerForm.ActivePiece == OwnerForm.insole)
                auxiliary_material = OwnerForm.workset.InsoleAuxMaterial;
            else if (OwnerForm.ActivePiece == OwnerForm.foot)
                auxiliary_material = OwnerForm.workset.FootAuxMaterial;

            // Binding raises SelectedIndexChanged, but Image is still null here, so the handler
            // only sets ImageForward.
            cbImageForward.DataSource = EnumLocalizer.GetNamedValues<Directions>();

            cbImageForward.DisplayMember = "Key";
            cbImageForward.ValueMember = "Value";

            // Existing mapping data and a stored material are both needed to rebuild the current
            // settings; otherwise the preview is cleared and saved defaults are loaded.
            if (WorkingPiece.TextureMappingData != null && auxiliary_material != null)
            {
                WorkingPiece.TextureImage = auxiliary_material.TextureImage;
                SetTexture(WorkingPiece.ImageFileName, WorkingPiece.TextureImage);
                UpdateFormSetting(WorkingPiece);
            }
            else
            {
                SetTexture("", null);
                SetDefaultFormSetting();
            }

            UpdateContent();
        }

        void UpdateContent()
        {
            tvFiles.BeginUpdate();
            Populate();
            tvFiles.EndUpdate();
        }

        public void Populate()
        {
            // The tree is rebuilt from scratch on each call, so the button handler can call this
            // again after copying a file in.
            tvFiles.Nodes.Clear();
            tvFiles.BeginUpdate();

            var dir_work_wiht_cmped = new DirectoryInfo(OwnerForm.file_info.Directory.FullName);
            var file_list_in_dir_work_wiht_cmped = dir_work_wiht_cmped.GetFiles();

            string workset_parent_path = OwnerForm.file_info.Directory.FullName;
            DirNode dir_node_internal = new DirNode(workset_parent_path, "Workset Internal Images");
            tvFiles.Nodes.Add(dir_node_internal);

            DirNode dir_node_imported = new DirNode(workset_parent_path, "Workset Imported Images");
            tvFiles.Nodes.Add(dir_node_imported);

            DirNode dir_node_all_available = new DirNode(workset_parent_path, "All Other Available Images");
            tvFiles.Nodes.Add(dir_node_all_available);

            //Find workset images
            foreach (var twkm in OwnerForm.MaterialTextureDatas.Keys)
            {
                // Workset entries are split by name: the insole and virtual-image keys go to the
                // internal group, and every other key goes to the imported group. The key doubles
                // as the node's path and display name.
                if (twkm == AppConst.INSOLE_EXT || twkm == AppConst.VIRTUAL_IMAGE_FILE_NAME)
                {
                    FileNode file_node = new FileNode(twkm, twkm, true, false);
                    dir_node_internal.Nodes.Add(file_node);
                }
                else
                {
                    FileNode file_node = new FileNode(twkm, twkm, true, false);
                    dir_node_imported.Nodes.Add(file_node);
                }
            }

            //Find other available images in dir_work_wiht_cmped
            foreach (var file_info in file_list_in_dir_work_wiht_cmped)
            {
                string[] image_file_ext_arr = new string[] { AppConst.JPG_EXT, AppConst.JPEG_EXT, AppConst.PNG_EXT, AppConst.BITMAP_EXT };
                // Extension includes the dot and is lowercased, so "Photo.JPG" gives ".jpg" before
                // the test against the list.
                bool b_image_file = image_file_ext_arr.Contains(file_info.Extension.ToLower());

                // Files already known by name as workset textures are skipped, so an image never
                // shows in two groups.
                if (OwnerForm.MaterialTextureDatas.Keys.Contains(file_info.Name) == false && b_image_file)
                {
                    FileNode file_node = new FileNode(file_info.FullName, file_info.Name, true, false);
                    dir_node_all_available.Nodes.Add(file_node);
                }
            }

            if (tvFiles.Nodes.Count > 0)
                tvFiles.Nodes[0].EnsureVisible();

            tvFiles.EndUpdate();
            tvFiles.ExpandAll();
        }

        void ApplyImageFile()
        {
            if (Image != null)
            {
                // A virtual image is applied only in design-from-photo mode. The foot branch also
                // needs that mode to be off, so a virtual image only ever tweaks the insole.
                if (!IsVirtualImage || OwnerForm.workset.IsDesignFromPhoto == true)
                {
                    if (OwnerForm.InsoleTextureCheckBox.Checked == true)
                        OwnerForm.TweakTextureMapping(ImageForward, DPI, nbFootOrInsole.Checked, (WorkPiece)OwnerForm.insole);

                    if (OwnerForm.FootTextureCheckBox.Checked == true)
                    {
                        if (OwnerForm.workset.IsDesignFromPhoto == false)
                        {
                            // OBJ-loaded feet never get a texture. When the insole is active, the
                            // foot first loads the saved texture data for this file before its
                            // mapping is tweaked.
                            if (OwnerForm.foot.LoadFileType != FileTypes.OBJ)
                            {
                                if (OwnerForm.ActivePiece == OwnerForm.insole)
                                {
                                    OwnerForm.RetriveMaterialTextureData(OwnerForm.foot, ImageFileName, false);
                                }
                                OwnerForm.TweakTextureMapping(ImageForward, DPI, nbFootOrInsole.Checked, (WorkPiece)OwnerForm.foot);
                            }
                        }
                    }
                }
            }
        }

        private void cbImageForward_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ImageForward is updated before the flag check, so programmatic selections still
            // record the direction.
            var entry = (NamedValue<Directions>)cbImageForward.SelectedItem;
            ImageForward = GetDirectionVector(entry.Value);

            if (bInProgrammingMode == true) // This flag will prevent event handler calls when form data is transfered.
                return;

            if (Image != null)
            {
                ApplyImageFile();
            }
        }

        public void UpdatePreview()
        {
            pbImagePreview.Image = Image;
            this.Refresh();
        }

        public void ApplyImage(WorkPiece Piece)
        {
            // Does nothing without an image; otherwise it passes the current direction, DPI and
            // flip state to the owner for the given piece.
            if (Image != null)
            {
                OwnerForm.ChangeTexture(ImageFileName, Image, ImageForward, DPI, nbFootOrInsole.Checked, Piece);
            }
        }


        public void ResetImage()
        {
            // Clears the active piece's material and file name, then regenerates entities so the
            // viewport redraws without the texture.
            OwnerForm.ActivePiece.Mesh.MaterialName = null;
            OwnerForm.ActivePiece.ImageFileName = "";
            OwnerForm.Viewport.Entities.Regen();
            OwnerForm.Viewport.Refresh();
        }

        /// <summary>
        /// Set the texture image file name and the texture image here. We also need
        /// to update the preview picture box.
        /// </summary>
        /// <param name="image_file_name"></param>
        /// <param name="texture_image"></param>
        private void SetTexture(string image_file_name, Image texture_image)
        {
            ImageFileName = image_file_name;
            Image = texture_image;
            UpdatePreview();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter =
                    AppConst.FILE_FILTER_FOR_DIPLAYING_JPEG_PNG_BITMAP_FILES_IN_OPEN_FILE_DIALOG;

                openFileDialog.Multiselect = false;
                openFileDialog.CheckFileExists = true;

                if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    UpdatePreview();

                    string directory_work_with_cmped_full_path = OwnerForm.file_info.Directory.FullName;
                    var directory_work_with_cmped = new DirectoryInfo(directory_work_with_cmped_full_path);

                    // A file already in the workset folder with the same name is kept, not
                    // overwritten. Example: picking a.png elsewhere when the folder already has
                    // a.png loads the folder's copy.
                    if (File.Exists(
                        directory_work_with_cmped_full_path + AppConst.PATH_SEPARATOR + openFileDialog.SafeFileName)
                        == false)
                    {
                        File.Copy(openFileDialog.FileName,
                            directory_work_with_cmped_full_path + AppConst.PATH_SEPARATOR
                                                                + openFileDialog.SafeFileName);
                    }

                    SetTexture(
                        openFileDialog.SafeFileName,
                        Image.FromFile((
                            directory_work_with_cmped_full_path
                            + AppConst.PATH_SEPARATOR + openFileDialog.SafeFileName))
                    );

                    // Texture data is retrieved for the insole under the bare file name, the same
                    // key the tree and ApplyImageFileWrapper use.
                    OwnerForm.RetriveMaterialTextureData(OwnerForm.insole, openFileDialog.SafeFileName, false);

                    // Rebuilds the tree so the copied file shows under its group.
                    UpdateContent();
                }

                openFileDialog.Dispose();
                openFileDialog.Reset();

                // This runs even when the dialog was cancelled, re-applying whatever image is
                // currently selected, if there is one.
                if (Image != null)
                    ApplyImageFileWrapper();
            }
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            double local_dpi;
            // Invariant culture with only whitespace and a decimal point allowed: "72.5" parses,
            // while "1,200" or "-5" fails and dpi keeps its last value.
            if (double.TryParse(
                tDPI.Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite
                                                          | NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture, out local_dpi))
            {
                dpi = local_dpi;
            }

            // ApplyImageFile still runs after a failed parse, using the previous dpi.
            if (bInProgrammingMode == true) // This flag will prevent event handler calls when form data is transfered.
                return;
            ApplyImageFile();
        }

        private void nbFootOrInsole_CheckedChanged(object sender, EventArgs e)
        {
            if (bInProgrammingMode == true) // This flag will prevent event handler calls when form data is transfered.
                return;
            ApplyImageFile();
        }

        void ApplyImageFileWrapper()
        {
            // A saved entry for this file name means its earlier mapping is restored; without one,
            // ApplyTo builds a fresh mapping from the current settings.
            var fnd = OwnerForm.MaterialTextureDatas.TryGetValue(ImageFileName, out var prev_i_data);

            // The insole is skipped when the chosen name equals the foot constant.
            if (OwnerForm.InsoleTextureCheckBox.Checked && !IsFootImageFile)
            {
                ApplyTo(OwnerForm.insole, prev_i_data, fnd);
            }

            // Same foot conditions as ApplyImageFile: the foot box is checked, design-from-photo
            // is off and the foot is not loaded from OBJ.
            if (OwnerForm.FootTextureCheckBox.Checked == true &&
                OwnerForm.workset.IsDesignFromPhoto == false && OwnerForm.foot.LoadFileType != FileTypes.OBJ)
            {
                ApplyTo(OwnerForm.foot, prev_i_data, fnd);
            }

            OwnerForm.UpdateViewport();
            this.Refresh();
        }

        void ApplyTo(WorkPiece Piece, MaterialTextureData prev_i_data, bool fnd)
        {
            // The piece's identity chooses between the foot and insole material names and
            // auxiliary slots.
            bool bFoot = Piece == OwnerForm.foot;
            string new_m_name;
            if (IsVirtualImage)
            {
                // With the virtual image, the foot gets no material name, and the insole gets the
                // virtual material set up from the current image.
                if (bFoot)
                {
                    new_m_name = null;
                }
                else
                {
                    new_m_name = AppConst.DM_INSOLE_WITH_VIRTUAL;
                    OwnerForm.Projection_InitMaterial(Image);
                }
            }
            else if (bFoot)
            {
                new_m_name = AppConst.FM_INSOLE_WITH_IMAGE;
                // The stored auxiliary material is what the constructor reads back next time the
                // form opens.
                OwnerForm.workset.FootAuxMaterial = new Material(Image);
            }
            else
            {
                new_m_name = AppConst.DM_INSOLE_WITH_IMAGE;
                OwnerForm.workset.InsoleAuxMaterial = new Material(Image);
            }

            // The piece and its mesh get the same material name.
            Piece.MaterialName = Piece.Mesh.MaterialName = new_m_name;
            if (fnd)
            {
                OwnerForm.ApplyMaterialTextureData(Piece, ImageFileName, prev_i_data, false);
            }
            else
            {
                // With no saved data, the transform is reset to identity before a new mapping is
                // built, so earlier adjustments are not carried over.
                Piece.AppliedTransform = new Identity();
                OwnerForm.ChangeTexture(ImageFileName, Image, ImageForward, dpi, nbFootOrInsole.Checked, Piece);
            }

            // Runs in both branches, so the piece's mapping is recomputed from whatever was just
            // applied.
            Piece.UpdateMapping();
        }

        private void PopdirloFilesNodePreview_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Group nodes are ignored; only file nodes change the texture.
            if (tvFiles.SelectedNode != null && tvFiles.SelectedNode is FileNode)
            {
                Image local_image = null;

                FileNode file_node = tvFiles.SelectedNode as FileNode;

                // Workset nodes always match here, because their display name is a dictionary key,
                // so only directory files are read from disk.
                if (OwnerForm.MaterialTextureDatas.TryGetValue(file_node.DisplayName, out MaterialTextureData i_data))
                {
                    local_image = i_data.Image;
                }
                else
                {
                    local_image = Image.FromFile(file_node.FilePath);
                }

                SetTexture(file_node.DisplayName, local_image);

                ApplyImageFileWrapper();
            }
        }

        public void UpdateFormSetting(WorkPiece WorkingPiece)
        {
            bInProgrammingMode = true;
            // The DPI setter goes through the text box, whose handler updates dpi but does not
            // apply while the flag is set.
            DPI = OwnerForm.GetImageDPI(WorkingPiece.TextureImage, WorkingPiece.TextureMappingData);
            this.ImageForward = OwnerForm.GetImageForward(WorkingPiece, out var IsFlipped);
            var d = GetDirectionEnum(ImageForward);
            var a = cbImageForward.Items.Cast<NamedValue<Directions>>().ToList();
            // The combo entry is found by matching enum value; if none matches, FindIndex returns
            // -1 and the selection is cleared.
            cbImageForward.SelectedIndex = a.FindIndex(item => item.Value == d);
            nbFootOrInsole.Checked = IsFlipped;
            this.Refresh();         // This is used to update image preview and GUI.
            bInProgrammingMode = false;
        }

        public void SetDefaultFormSetting()
        {
            bInProgrammingMode = true;

            Directions d;
            // A saved direction string that does not parse falls back to default(Directions)
            // before mapping it to a vector.
            ImageForward = GetDirectionVector(
                Enum.TryParse(Properties.Settings.Default.ImageSettings_ImageForward, out d)
                ? d : default);

            var e = GetDirectionEnum(ImageForward);
            var a = cbImageForward.Items.Cast<NamedValue<Directions>>().ToList();
            cbImageForward.SelectedIndex = a.FindIndex(item => item.Value == e);
            DPI = (double)Properties.Settings.Default.ImageSettings_DPI;
            nbFootOrInsole.Checked = Properties.Settings.Default.ImageSettings_FlipLeftRight;
            bInProgrammingMode = false;
        }

        /*****************************************/
        /*** Static Members and Static Methods ***/

        public static Directions GetDirectionEnum(Vector3D v)
        {
            // Reverse lookup: (0,1) gives Up; a vector not among the four gives
            // default(Directions).
            if (!DirectionDictionary.TryGetBySecond(v, out var d))
                return default;
            return d;
        }

        public static Vector3D GetDirectionVector(Directions e)
        {
            // Example: Left gives (-1,0); an unmapped value falls back to the vector stored for
            // default(Directions).
            if (!DirectionDictionary.TryGetByFirst(e, out var v))
                return DirectionDictionary[default];
            return v;
        }
    }
}
