namespace QuaviRio
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Windows.Forms;

    using devDept.Eyeshot;
    using devDept.Eyeshot.Entities;
    using devDept.Eyeshot.Translators;
    using devDept.Geometry;
    using devDept.Graphics;

    using QuaviRio.Properties;

    using Environment = System.Environment;

    #endregion

    public partial class MainForm : Form
    {
        #region Private Methods

        /// <summary>
        /// Builds every control, wires its handler and suspends layout first; layout resumes only
        /// after all resources apply, so the controls don't reflow once per property set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuaviRio.MainForm));
            devDept.Graphics.LightSettings lightSettings1 = new devDept.Graphics.LightSettings(new devDept.Geometry.Vector3D(0D, 1D, 0D), System.Drawing.Color.Silver, System.Drawing.Color.FromArgb(((int)(((byte)(146)))), ((int)(((byte)(146)))), ((int)(((byte)(146))))), true, true, true, devDept.Graphics.lightType.Directional, new devDept.Geometry.Point3D(0D, 0D, 0D), 0.7853981633974483D, 0D, 1D, 0D, 0D); // Light4
            devDept.Eyeshot.CancelToolBarButton cancelToolBarButton1 = new devDept.Eyeshot.CancelToolBarButton("Cancel queued regeneration of the model", devDept.Eyeshot.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.ProgressBar progressBar1 = new devDept.Eyeshot.ProgressBar(devDept.Eyeshot.ProgressBar.styleType.Circular, 0, "Graphics regeneration in progress", System.Drawing.Color.Black, System.Drawing.Color.Transparent, System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(69)))), ((int)(((byte)(124))))), 6D, true, cancelToolBarButton1, true); // progressBar1
            devDept.Eyeshot.ShortcutKeysSettings shortcutKeysSettings1 = new devDept.Eyeshot.ShortcutKeysSettings(System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.Space | System.Windows.Forms.Keys.ShiftKey | System.Windows.Forms.Keys.Control, System.Windows.Forms.Keys.Add | System.Windows.Forms.Keys.Control, System.Windows.Forms.Keys.Subtract | System.Windows.Forms.Keys.Control, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.Right, System.Windows.Forms.Keys.Up, System.Windows.Forms.Keys.Left, System.Windows.Forms.Keys.Down, System.Windows.Forms.Keys.LButton | System.Windows.Forms.Keys.RButton | System.Windows.Forms.Keys.MButton | System.Windows.Forms.Keys.Space | System.Windows.Forms.Keys.Control, System.Windows.Forms.Keys.RButton | System.Windows.Forms.Keys.MButton | System.Windows.Forms.Keys.Space | System.Windows.Forms.Keys.Control, System.Windows.Forms.Keys.LButton | System.Windows.Forms.Keys.MButton | System.Windows.Forms.Keys.Space | System.Windows.Forms.Keys.Control, System.Windows.Forms.Keys.Back | System.Windows.Forms.Keys.Space | System.Windows.Forms.Keys.Control, System.Windows.Forms.Keys.Escape, System.Windows.Forms.Keys.D, System.Windows.Forms.Keys.A, System.Windows.Forms.Keys.E, System.Windows.Forms.Keys.Q, System.Windows.Forms.Keys.W, System.Windows.Forms.Keys.S); // shortcutKeysSettings1
            devDept.Graphics.BackgroundSettings backgroundSettings1 = new devDept.Graphics.BackgroundSettings(devDept.Graphics.backgroundStyleType.BottomToTopGradient, System.Drawing.Color.LightSteelBlue, System.Drawing.Color.Transparent, System.Drawing.Color.SteelBlue, 0.75D, null, devDept.Graphics.colorThemeType.Light, 1D);
            devDept.Eyeshot.Camera camera1 = new devDept.Eyeshot.Camera(new devDept.Geometry.Point3D(0D, 8321.888337660306D, 3446.798273770679D), 600D, new devDept.Geometry.Quaternion(0.6644630243886748D, 0.4545194776720437D, 0.24184476264797528D, 0.541675220419702D), devDept.Graphics.projectionType.Perspective, 50D, 213147243.13631207D, false, 0.001);
            devDept.Eyeshot.ToolBarButton toolBarButton1 = new devDept.Eyeshot.ToolBarButton((System.Drawing.Image)QuaviRio.Properties.Resources.Up, "Rotate view 90° up", StringTables.StringLookup.FWl1mr5TH8(4876), devDept.Eyeshot.ToolBarButton.styleType.PushButton, true, true, (System.Drawing.Image)QuaviRio.Properties.Resources.Up, (System.Drawing.Image)QuaviRio.Properties.Resources.Up); // toolBarButton1
            devDept.Eyeshot.ToolBarButton toolBarButton2 = new devDept.Eyeshot.ToolBarButton((System.Drawing.Image)QuaviRio.Properties.Resources.Up, "Rotate view 90° right", StringTables.StringLookup.FWl1mr5TH8(4916), devDept.Eyeshot.ToolBarButton.styleType.PushButton, true, true, (System.Drawing.Image)QuaviRio.Properties.Resources.Up, (System.Drawing.Image)QuaviRio.Properties.Resources.Up); // toolBarButton2
            devDept.Eyeshot.ToolBarButton toolBarButton3 = new devDept.Eyeshot.ToolBarButton((System.Drawing.Image)QuaviRio.Properties.Resources.Up, "Rotate view 90° down", StringTables.StringLookup.FWl1mr5TH8(4960), devDept.Eyeshot.ToolBarButton.styleType.PushButton, true, true, (System.Drawing.Image)QuaviRio.Properties.Resources.Up, (System.Drawing.Image)QuaviRio.Properties.Resources.Up); // toolBarButton3
            devDept.Eyeshot.ToolBarButton toolBarButton4 = new devDept.Eyeshot.ToolBarButton((System.Drawing.Image)QuaviRio.Properties.Resources.Up, "Rotate view 90° left", StringTables.StringLookup.FWl1mr5TH8(5000), devDept.Eyeshot.ToolBarButton.styleType.PushButton, true, true, (System.Drawing.Image)QuaviRio.Properties.Resources.Up, (System.Drawing.Image)QuaviRio.Properties.Resources.Up); // toolBarButton4
            devDept.Eyeshot.ToolBarButton toolBarButton5 = new devDept.Eyeshot.ToolBarButton((System.Drawing.Image)QuaviRio.Properties.Resources.Up, "Rotate view 90° anticlockwise", StringTables.StringLookup.FWl1mr5TH8(5042), devDept.Eyeshot.ToolBarButton.styleType.PushButton, true, true, (System.Drawing.Image)QuaviRio.Properties.Resources.Up, (System.Drawing.Image)QuaviRio.Properties.Resources.Up); // toolBarButton5
            devDept.Eyeshot.ToolBarButton toolBarButton6 = new devDept.Eyeshot.ToolBarButton((System.Drawing.Image)QuaviRio.Properties.Resources.Up, "Rotate view 90° clockwise", StringTables.StringLookup.FWl1mr5TH8(5090), devDept.Eyeshot.ToolBarButton.styleType.PushButton, true, true, (System.Drawing.Image)QuaviRio.Properties.Resources.Up, (System.Drawing.Image)QuaviRio.Properties.Resources.Up); // toolBarButton6
            devDept.Eyeshot.ToolBar toolBar1 = new devDept.Eyeshot.ToolBar(devDept.Eyeshot.ToolBar.positionType.HorizontalTopCenter, false, new devDept.Eyeshot.ToolBarButton[] {
            toolBarButton1,
            toolBarButton2,
            toolBarButton3,
            toolBarButton4,
            toolBarButton5,
            toolBarButton6});
            devDept.Eyeshot.HomeToolBarButton homeToolBarButton1 = new devDept.Eyeshot.HomeToolBarButton("Rotate view to default position", devDept.Eyeshot.ToolBarButton.styleType.PushButton, true, true); // homeToolBarButton1
            devDept.Eyeshot.ZoomWindowToolBarButton zoomWindowToolBarButton1 = new devDept.Eyeshot.ZoomWindowToolBarButton("Window zoom", devDept.Eyeshot.ToolBarButton.styleType.ToggleButton, true, true); // zoomWindowToolBarButton1
            devDept.Eyeshot.ZoomToolBarButton zoomToolBarButton1 = new devDept.Eyeshot.ZoomToolBarButton("Zoom", devDept.Eyeshot.ToolBarButton.styleType.ToggleButton, true, true); // zoomToolBarButton1
            devDept.Eyeshot.PanToolBarButton panToolBarButton1 = new devDept.Eyeshot.PanToolBarButton("Pan", devDept.Eyeshot.ToolBarButton.styleType.ToggleButton, true, true); // panToolBarButton1
            devDept.Eyeshot.RotateToolBarButton rotateToolBarButton1 = new devDept.Eyeshot.RotateToolBarButton("Trackball rotation", devDept.Eyeshot.ToolBarButton.styleType.ToggleButton, true, true); // rotateToolBarButton1
            devDept.Eyeshot.ZoomFitToolBarButton zoomFitToolBarButton1 = new devDept.Eyeshot.ZoomFitToolBarButton("Fit the drawing to the area of the viewport", devDept.Eyeshot.ToolBarButton.styleType.PushButton, true, true); // zoomFitToolBarButton1
            devDept.Eyeshot.ToolBar toolBar2 = new devDept.Eyeshot.ToolBar(devDept.Eyeshot.ToolBar.positionType.HorizontalTopCenter, false, new devDept.Eyeshot.ToolBarButton[] {
            homeToolBarButton1,
            zoomWindowToolBarButton1,
            zoomToolBarButton1,
            panToolBarButton1,
            rotateToolBarButton1,
            zoomFitToolBarButton1});
            devDept.Eyeshot.Grid grid1 = new devDept.Eyeshot.Grid(new devDept.Geometry.Point2D(-100D, -100D), new devDept.Geometry.Point2D(100D, 100D), 10D, new devDept.Geometry.Plane(new devDept.Geometry.Point3D(0D, 0D, 0D), new devDept.Geometry.Vector3D(0D, 1D, 0D)), System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128))))), System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32))))), System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32))))), true, false, false, false, 10, 100, 10, System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(90)))), ((int)(((byte)(90)))), ((int)(((byte)(90))))), System.Drawing.Color.Transparent, true);
            devDept.Eyeshot.Grid grid2 = new devDept.Eyeshot.Grid(new devDept.Geometry.Point2D(-100D, -100D), new devDept.Geometry.Point2D(100D, 100D), 10D, new devDept.Geometry.Plane(new devDept.Geometry.Point3D(0D, 0D, 0D), new devDept.Geometry.Vector3D(0D, 1D, 0D)), System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128))))), System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32))))), System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32))))), true, false, false, false, 10, 100, 10, System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(90)))), ((int)(((byte)(90)))), ((int)(((byte)(90))))), System.Drawing.Color.Transparent, true);
            devDept.Eyeshot.RotateSettings rotateSettings1 = new devDept.Eyeshot.RotateSettings(new devDept.Eyeshot.MouseButton(devDept.Eyeshot.mouseButtonsZPR.Middle, devDept.Eyeshot.modifierKeys.None), 10D, true, 1D, devDept.Eyeshot.rotationType.Trackball, devDept.Eyeshot.rotationCenterType.CursorLocation, new devDept.Geometry.Point3D(0D, 0D, 0D), false); // rotateSettings1
            devDept.Eyeshot.ZoomSettings zoomSettings1 = new devDept.Eyeshot.ZoomSettings(new devDept.Eyeshot.MouseButton(devDept.Eyeshot.mouseButtonsZPR.Middle, devDept.Eyeshot.modifierKeys.Shift), 25, true, devDept.Eyeshot.zoomStyleType.AtCursorLocation, false, 1D, System.Drawing.Color.DeepSkyBlue, devDept.Eyeshot.Camera.perspectiveFitType.Accurate, false, 10, true); // zoomSettings1
            devDept.Eyeshot.PanSettings panSettings1 = new devDept.Eyeshot.PanSettings(new devDept.Eyeshot.MouseButton(devDept.Eyeshot.mouseButtonsZPR.Middle, devDept.Eyeshot.modifierKeys.Ctrl), 25, true); // panSettings1
            devDept.Eyeshot.NavigationSettings navigationSettings1 = new devDept.Eyeshot.NavigationSettings(devDept.Eyeshot.Camera.navigationType.Examine, new devDept.Eyeshot.MouseButton(devDept.Eyeshot.mouseButtonsZPR.Left, devDept.Eyeshot.modifierKeys.None), new devDept.Geometry.Point3D(-1000D, -1000D, -1000D), new devDept.Geometry.Point3D(1000D, 1000D, 1000D), 8D, 50D, 50D); // navigationSettings1
            devDept.Eyeshot.Viewport.SavedViewsManager savedViewsManager1 = new devDept.Eyeshot.Viewport.SavedViewsManager(8);
            devDept.Eyeshot.Viewport viewport1 = new devDept.Eyeshot.Viewport(new System.Drawing.Point(0, 0), new System.Drawing.Size(277, 197), backgroundSettings1, camera1, new devDept.Eyeshot.ToolBar[] {
            toolBar1,
            toolBar2}, devDept.Eyeshot.displayType.Shaded, true, false, false, false, new devDept.Eyeshot.Grid[] {
            grid1,
            grid2}, false, rotateSettings1, zoomSettings1, panSettings1, navigationSettings1, savedViewsManager1, devDept.Eyeshot.viewType.Trimetric);
            devDept.Eyeshot.CoordinateSystemIcon coordinateSystemIcon1 = new devDept.Eyeshot.CoordinateSystemIcon(System.Drawing.Color.Black, System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0))))), System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0))))), System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192))))), StringTables.StringLookup.FWl1mr5TH8(5202), StringTables.StringLookup.FWl1mr5TH8(5218), StringTables.StringLookup.FWl1mr5TH8(5224), StringTables.StringLookup.FWl1mr5TH8(5230), true, devDept.Eyeshot.coordinateSystemPositionType.BottomLeft, 40, true);
            devDept.Eyeshot.OriginSymbol originSymbol1 = new devDept.Eyeshot.OriginSymbol(10, devDept.Eyeshot.originSymbolStyleType.Ball, System.Drawing.Color.Black, System.Drawing.Color.Red, System.Drawing.Color.Green, System.Drawing.Color.Blue, "", StringTables.StringLookup.FWl1mr5TH8(5218), StringTables.StringLookup.FWl1mr5TH8(5224), StringTables.StringLookup.FWl1mr5TH8(5230), false, null, true);
            devDept.Eyeshot.ViewCubeIcon viewCubeIcon1 = new devDept.Eyeshot.ViewCubeIcon(devDept.Eyeshot.coordinateSystemPositionType.BottomLeft, false, System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(43)))), ((int)(((byte)(226))))), true, StringTables.StringLookup.FWl1mr5TH8(5236), StringTables.StringLookup.FWl1mr5TH8(5242), StringTables.StringLookup.FWl1mr5TH8(5248), StringTables.StringLookup.FWl1mr5TH8(5254), StringTables.StringLookup.FWl1mr5TH8(5260), StringTables.StringLookup.FWl1mr5TH8(5266), System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(14)))), ((int)(((byte)(54)))), ((int)(((byte)(178))))), System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(14)))), ((int)(((byte)(54)))), ((int)(((byte)(178))))), System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(14)))), ((int)(((byte)(54)))), ((int)(((byte)(178))))), System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(14)))), ((int)(((byte)(54)))), ((int)(((byte)(178))))), System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(14)))), ((int)(((byte)(54)))), ((int)(((byte)(178))))), System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(14)))), ((int)(((byte)(54)))), ((int)(((byte)(178))))), 'S', 'N', 'W', 'E', false, System.Drawing.Color.Black, System.Drawing.Color.Black, 240, true, true, null, null, null, null, null, null, true);
            mirrorCheckBox2 = new System.Windows.Forms.CheckBox();
            button_openfile = new System.Windows.Forms.Button();
            button_moldGeneration = new System.Windows.Forms.Button();
            button_save = new System.Windows.Forms.Button();
            button_perfectfit = new System.Windows.Forms.Button();
            button_moveforward = new System.Windows.Forms.Button();
            button_moveleft = new System.Windows.Forms.Button();
            button_moveright = new System.Windows.Forms.Button();
            button_moveback = new System.Windows.Forms.Button();
            rotateLeftButton = new System.Windows.Forms.Button();
            rotateRightButton = new System.Windows.Forms.Button();
            button_zoomfit = new System.Windows.Forms.Button();
            button_tiltleft = new System.Windows.Forms.Button();
            button_tiltright = new System.Windows.Forms.Button();
            button_widen = new System.Windows.Forms.Button();
            button_lengthen = new System.Windows.Forms.Button();
            footMeshCheckBox = new System.Windows.Forms.CheckBox();
            leftPanel = new System.Windows.Forms.Panel();
            buttonPanel = new System.Windows.Forms.Panel();
            button_tweakfit = new System.Windows.Forms.Button();
            infoLabel = new System.Windows.Forms.Label();
            hintToolTip = new System.Windows.Forms.ToolTip(this.components);
            button_heeladjust = new System.Windows.Forms.Button();
            markButton = new System.Windows.Forms.Button();
            button_thicken = new System.Windows.Forms.Button();
            mirrorCheckBox = new System.Windows.Forms.CheckBox();
            button_deform = new System.Windows.Forms.Button();
            checkBox_ShowRtf = new System.Windows.Forms.CheckBox();
            button_skiving = new System.Windows.Forms.Button();
            button_smooth = new System.Windows.Forms.Button();
            button_twist = new System.Windows.Forms.Button();
            ImageSettingsButton = new System.Windows.Forms.CheckBox();
            pictureBox_info = new System.Windows.Forms.PictureBox();
            addPointButton = new System.Windows.Forms.Button();
            button_setting = new System.Windows.Forms.Button();
            importButton = new System.Windows.Forms.Button();
            button_leftview = new System.Windows.Forms.Button();
            button_rightview = new System.Windows.Forms.Button();
            button_bottomview = new System.Windows.Forms.Button();
            button_rearview = new System.Windows.Forms.Button();
            button_topview = new System.Windows.Forms.Button();
            button_frontview = new System.Windows.Forms.Button();
            exportContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            exportMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            insolePresetMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            uploadMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            insoleExportMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            bottomPanel = new System.Windows.Forms.Panel();
            layoutTable = new System.Windows.Forms.TableLayoutPanel();
            actionFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
            previewCheckBox = new System.Windows.Forms.CheckBox();
            ViewFitCheckBox = new System.Windows.Forms.CheckBox();
            animateCheckBox = new System.Windows.Forms.CheckBox();
            checkBoxAr_axis_z = new System.Windows.Forms.CheckBox();
            titleLabel = new System.Windows.Forms.Label();
            perspectiveCheckBox = new System.Windows.Forms.CheckBox();
            statusLabel = new System.Windows.Forms.Label();
            GridYCheckBox = new System.Windows.Forms.CheckBox();
            GridZCheckBox = new System.Windows.Forms.CheckBox();
            label_coordinatesXYZ = new System.Windows.Forms.Label();
            rightPanel = new System.Windows.Forms.Panel();
            bottomFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
            Viewport = new QuaviRio.Utility.MyViewportLayout();
            middleFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
            topFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
            contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            viewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            presetMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            scanMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            canvasPanel = new System.Windows.Forms.Panel();
            leftPanel.SuspendLayout();
            buttonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox_info)).BeginInit();
            exportContextMenu.SuspendLayout();
            bottomPanel.SuspendLayout();
            layoutTable.SuspendLayout();
            actionFlowPanel.SuspendLayout();
            bottomFlowPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(Viewport)).BeginInit();
            middleFlowPanel.SuspendLayout();
            topFlowPanel.SuspendLayout();
            contextMenu.SuspendLayout();
            canvasPanel.SuspendLayout();
            SuspendLayout();
            // 
            // mirrorCheckBox2
            // 
            resources.ApplyResources(mirrorCheckBox2, "tb_isselectable");
            mirrorCheckBox2.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
            mirrorCheckBox2.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Selection_Tool;
            mirrorCheckBox2.Name = "tb_isselectable";
            hintToolTip.SetToolTip(mirrorCheckBox2, resources.GetString("tb_isselectable.ToolTip"));
            mirrorCheckBox2.UseVisualStyleBackColor = true;
            mirrorCheckBox2.Click += new System.EventHandler(OnPointSelectChanged);
            // 
            // button_openfile
            // 
            button_openfile.Image = (System.Drawing.Image)QuaviRio.Utility.SharedResources.Open;
            resources.ApplyResources(button_openfile, "button_openfile");
            button_openfile.Name = "button_openfile";
            hintToolTip.SetToolTip(button_openfile, resources.GetString("button_openfile.ToolTip"));
            button_openfile.UseVisualStyleBackColor = true;
            button_openfile.MouseDown += new System.Windows.Forms.MouseEventHandler(OnOpenFileMouseDown);
            // 
            // button_moldGeneration
            // 
            resources.ApplyResources(button_moldGeneration, "button_moldGeneration");
            button_moldGeneration.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Generate_Insole;
            button_moldGeneration.Name = "button_moldGeneration";
            hintToolTip.SetToolTip(button_moldGeneration, resources.GetString("button_moldGeneration.ToolTip"));
            button_moldGeneration.UseVisualStyleBackColor = true;
            button_moldGeneration.Click += new System.EventHandler(ImportInsole);
            // 
            // button_save
            // 
            resources.ApplyResources(button_save, "button_save");
            button_save.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Save;
            button_save.Name = "button_save";
            hintToolTip.SetToolTip(button_save, resources.GetString("button_save.ToolTip"));
            button_save.UseVisualStyleBackColor = true;
            button_save.Click += new System.EventHandler(OnShowExportMenuClick);
            // 
            // button_perfectfit
            // 
            resources.ApplyResources(button_perfectfit, "button_perfectfit");
            button_perfectfit.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Perfect_Fit;
            button_perfectfit.Name = "button_perfectfit";
            hintToolTip.SetToolTip(button_perfectfit, resources.GetString("button_perfectfit.ToolTip"));
            button_perfectfit.UseVisualStyleBackColor = true;
            button_perfectfit.Click += new System.EventHandler(OnPerfectFitClick);
            // 
            // button_moveforward
            // 
            resources.ApplyResources(button_moveforward, "button_moveforward");
            button_moveforward.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Up;
            button_moveforward.Name = "button_moveforward";
            hintToolTip.SetToolTip(button_moveforward, resources.GetString("button_moveforward.ToolTip"));
            button_moveforward.UseVisualStyleBackColor = true;
            button_moveforward.Click += new System.EventHandler(MoveFootUp);
            // 
            // button_moveleft
            // 
            resources.ApplyResources(button_moveleft, "button_moveleft");
            button_moveleft.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Left;
            button_moveleft.Name = "button_moveleft";
            hintToolTip.SetToolTip(button_moveleft, resources.GetString("button_moveleft.ToolTip"));
            button_moveleft.UseVisualStyleBackColor = true;
            button_moveleft.Click += new System.EventHandler(MoveFootRight);
            // 
            // button_moveright
            // 
            resources.ApplyResources(button_moveright, "button_moveright");
            button_moveright.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Right;
            button_moveright.Name = "button_moveright";
            hintToolTip.SetToolTip(button_moveright, resources.GetString("button_moveright.ToolTip"));
            button_moveright.UseVisualStyleBackColor = true;
            button_moveright.Click += new System.EventHandler(MoveFootLeft);
            // 
            // button_moveback
            // 
            resources.ApplyResources(button_moveback, "button_moveback");
            button_moveback.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Down;
            button_moveback.Name = "button_moveback";
            hintToolTip.SetToolTip(button_moveback, resources.GetString("button_moveback.ToolTip"));
            button_moveback.UseVisualStyleBackColor = true;
            button_moveback.Click += new System.EventHandler(MoveFootDown);
            // 
            // rotateLeftButton
            // 
            resources.ApplyResources(rotateLeftButton, "button_rotleft");
            rotateLeftButton.FlatAppearance.BorderSize = 2;
            rotateLeftButton.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Rotate_Left;
            rotateLeftButton.Name = "button_rotleft";
            hintToolTip.SetToolTip(rotateLeftButton, resources.GetString("button_rotleft.ToolTip"));
            rotateLeftButton.UseVisualStyleBackColor = true;
            rotateLeftButton.Click += new System.EventHandler(RotateFootPositive);
            // 
            // rotateRightButton
            // 
            resources.ApplyResources(rotateRightButton, "button_rotright");
            rotateRightButton.FlatAppearance.BorderSize = 2;
            rotateRightButton.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Rotate_Right;
            rotateRightButton.Name = "button_rotright";
            hintToolTip.SetToolTip(rotateRightButton, resources.GetString("button_rotright.ToolTip"));
            rotateRightButton.UseVisualStyleBackColor = true;
            rotateRightButton.Click += new System.EventHandler(RotateFootNegative);
            // 
            // button_zoomfit
            // 
            resources.ApplyResources(button_zoomfit, "button_zoomfit");
            button_zoomfit.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Expand;
            button_zoomfit.Name = "button_zoomfit";
            hintToolTip.SetToolTip(button_zoomfit, resources.GetString("button_zoomfit.ToolTip"));
            button_zoomfit.UseVisualStyleBackColor = true;
            button_zoomfit.Click += new System.EventHandler(OnShowInsoleClick);
            // 
            // button_tiltleft
            // 
            resources.ApplyResources(button_tiltleft, "button_tiltleft");
            button_tiltleft.FlatAppearance.BorderSize = 2;
            button_tiltleft.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Tilt_Left;
            button_tiltleft.Name = "button_tiltleft";
            hintToolTip.SetToolTip(button_tiltleft, resources.GetString("button_tiltleft.ToolTip"));
            button_tiltleft.UseVisualStyleBackColor = true;
            button_tiltleft.Click += new System.EventHandler(NudgeInsoleNegative);
            // 
            // button_tiltright
            // 
            resources.ApplyResources(button_tiltright, "button_tiltright");
            button_tiltright.FlatAppearance.BorderSize = 2;
            button_tiltright.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Tilt_Right;
            button_tiltright.Name = "button_tiltright";
            hintToolTip.SetToolTip(button_tiltright, resources.GetString("button_tiltright.ToolTip"));
            button_tiltright.UseVisualStyleBackColor = true;
            button_tiltright.Click += new System.EventHandler(NudgeInsolePositive);
            // 
            // button_widen
            // 
            resources.ApplyResources(button_widen, "button_widen");
            button_widen.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Widthen;
            button_widen.Name = "button_widen";
            hintToolTip.SetToolTip(button_widen, resources.GetString("button_widen.ToolTip"));
            button_widen.UseVisualStyleBackColor = true;
            button_widen.Click += new System.EventHandler(OnWidenClick);
            // 
            // button_lengthen
            // 
            resources.ApplyResources(button_lengthen, "button_narrow");
            button_lengthen.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Lengthen;
            button_lengthen.Name = "button_narrow";
            hintToolTip.SetToolTip(button_lengthen, resources.GetString("button_narrow.ToolTip"));
            button_lengthen.UseVisualStyleBackColor = true;
            button_lengthen.Click += new System.EventHandler(OnLengthenClick);
            // 
            // footMeshCheckBox
            // 
            resources.ApplyResources(footMeshCheckBox, "checkBox_ShapeEditSetting");
            footMeshCheckBox.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
            footMeshCheckBox.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Edit_Mesh;
            footMeshCheckBox.Name = "checkBox_ShapeEditSetting";
            hintToolTip.SetToolTip(footMeshCheckBox, resources.GetString("checkBox_ShapeEditSetting.ToolTip"));
            footMeshCheckBox.UseVisualStyleBackColor = true;
            footMeshCheckBox.Click += new System.EventHandler(OnFootMeshToggled);
            // 
            // leftPanel
            // 
            leftPanel.BackColor = System.Drawing.SystemColors.Window;
            leftPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            leftPanel.Controls.Add(buttonPanel);
            leftPanel.Controls.Add(infoLabel);
            resources.ApplyResources(leftPanel, "panel2dviewToolBar");
            leftPanel.Name = "panel2dviewToolBar";
            leftPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(BeginControlDrag);
            leftPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(ContinueControlDrag);
            leftPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(EndControlDrag);
            // 
            // buttonPanel
            // 
            buttonPanel.Controls.Add(rotateLeftButton);
            buttonPanel.Controls.Add(button_tweakfit);
            buttonPanel.Controls.Add(button_perfectfit);
            buttonPanel.Controls.Add(button_moveforward);
            buttonPanel.Controls.Add(button_tiltright);
            buttonPanel.Controls.Add(button_moveleft);
            buttonPanel.Controls.Add(button_tiltleft);
            buttonPanel.Controls.Add(button_moveright);
            buttonPanel.Controls.Add(rotateRightButton);
            buttonPanel.Controls.Add(button_moveback);
            resources.ApplyResources(buttonPanel, "panel_dropper");
            buttonPanel.Name = "panel_dropper";
            // 
            // button_tweakfit
            // 
            button_tweakfit.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Perfect_Fit2;
            resources.ApplyResources(button_tweakfit, "button_whatsthis");
            button_tweakfit.Name = "button_whatsthis";
            hintToolTip.SetToolTip(button_tweakfit, resources.GetString("button_whatsthis.ToolTip"));
            button_tweakfit.UseVisualStyleBackColor = true;
            button_tweakfit.Click += new System.EventHandler(OnTweakFitToggle);
            // 
            // infoLabel
            // 
            infoLabel.BackColor = System.Drawing.Color.Silver;
            resources.ApplyResources(infoLabel, "label_displayangle");
            infoLabel.Name = "label_displayangle";
            infoLabel.UseMnemonic = false;
            // 
            // button_heeladjust
            // 
            resources.ApplyResources(button_heeladjust, "button_heeladjust");
            button_heeladjust.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.RaiseHeel;
            button_heeladjust.Name = "button_heeladjust";
            hintToolTip.SetToolTip(button_heeladjust, resources.GetString("button_heeladjust.ToolTip"));
            button_heeladjust.UseVisualStyleBackColor = true;
            button_heeladjust.Click += new System.EventHandler(OnHeelRaiseClick);
            // 
            // markButton
            // 
            resources.ApplyResources(markButton, "button_archheight");
            markButton.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Solidify_Specific;
            markButton.Name = "button_archheight";
            hintToolTip.SetToolTip(markButton, resources.GetString("button_archheight.ToolTip"));
            markButton.UseVisualStyleBackColor = true;
            markButton.Click += new System.EventHandler(OnImport3DClick);
            // 
            // button_thicken
            // 
            resources.ApplyResources(button_thicken, "button_thicken");
            button_thicken.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Solidify1;
            button_thicken.Name = "button_thicken";
            hintToolTip.SetToolTip(button_thicken, resources.GetString("button_thicken.ToolTip"));
            button_thicken.UseVisualStyleBackColor = true;
            button_thicken.Click += new System.EventHandler(OnThickenClick);
            // 
            // mirrorCheckBox
            // 
            resources.ApplyResources(mirrorCheckBox, "checkBox_displayangle_xy");
            mirrorCheckBox.BackColor = System.Drawing.SystemColors.ControlLight;
            mirrorCheckBox.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            mirrorCheckBox.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Flip_Model;
            mirrorCheckBox.Name = "checkBox_displayangle_xy";
            hintToolTip.SetToolTip(mirrorCheckBox, resources.GetString("checkBox_displayangle_xy.ToolTip"));
            mirrorCheckBox.UseVisualStyleBackColor = true;
            mirrorCheckBox.CheckedChanged += new System.EventHandler(MirrorCheckBox_CheckedChanged);
            // 
            // button_deform
            // 
            resources.ApplyResources(button_deform, "button_deform");
            button_deform.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Deform;
            button_deform.Name = "button_deform";
            hintToolTip.SetToolTip(button_deform, resources.GetString("button_deform.ToolTip"));
            button_deform.UseVisualStyleBackColor = true;
            button_deform.Click += new System.EventHandler(OnDeformClick);
            // 
            // checkBox_ShowRtf
            // 
            resources.ApplyResources(checkBox_ShowRtf, "checkBox_ShowRtf");
            checkBox_ShowRtf.BackColor = System.Drawing.SystemColors.ControlLight;
            checkBox_ShowRtf.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            checkBox_ShowRtf.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.TextFile;
            checkBox_ShowRtf.Name = "checkBox_ShowRtf";
            hintToolTip.SetToolTip(checkBox_ShowRtf, resources.GetString("checkBox_ShowRtf.ToolTip"));
            checkBox_ShowRtf.UseVisualStyleBackColor = true;
            checkBox_ShowRtf.CheckedChanged += new System.EventHandler(checkBox_ShowRtf_CheckedChanged);
            // 
            // button_skiving
            // 
            resources.ApplyResources(button_skiving, "button_skiving");
            button_skiving.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Skive;
            button_skiving.Name = "button_skiving";
            hintToolTip.SetToolTip(button_skiving, resources.GetString("button_skiving.ToolTip"));
            button_skiving.UseVisualStyleBackColor = true;
            button_skiving.Click += new System.EventHandler(OnSkiveClick);
            // 
            // button_smooth
            // 
            resources.ApplyResources(button_smooth, "button_smooth");
            button_smooth.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(152)))), ((int)(((byte)(219)))));
            button_smooth.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Smooth;
            button_smooth.Name = "button_smooth";
            hintToolTip.SetToolTip(button_smooth, resources.GetString("button_smooth.ToolTip"));
            button_smooth.UseVisualStyleBackColor = true;
            button_smooth.Click += new System.EventHandler(OnSmoothClick);
            // 
            // button_twist
            // 
            resources.ApplyResources(button_twist, "button_twist3");
            button_twist.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Twist3;
            button_twist.Name = "button_twist3";
            hintToolTip.SetToolTip(button_twist, resources.GetString("button_twist3.ToolTip"));
            button_twist.UseVisualStyleBackColor = true;
            button_twist.Click += new System.EventHandler(OnTwistClick);
            // 
            // ImageSettingsButton
            // 
            resources.ApplyResources(ImageSettingsButton, StringTables.StringLookup.FWl1mr5TH8(7464));
            ImageSettingsButton.AutoCheck = false;
            ImageSettingsButton.BackColor = System.Drawing.SystemColors.ControlLight;
            ImageSettingsButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            ImageSettingsButton.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Photo;
            ImageSettingsButton.Name = StringTables.StringLookup.FWl1mr5TH8(7464);
            hintToolTip.SetToolTip(ImageSettingsButton, resources.GetString(StringTables.StringLookup.FWl1mr5TH8(7506)));
            ImageSettingsButton.UseVisualStyleBackColor = true;
            ImageSettingsButton.Click += new System.EventHandler(ToggleImageSettings);
            // 
            // pictureBox_info
            // 
            pictureBox_info.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.info;
            resources.ApplyResources(pictureBox_info, "pictureBox_info");
            pictureBox_info.Name = "pictureBox_info";
            pictureBox_info.TabStop = false;
            hintToolTip.SetToolTip(pictureBox_info, resources.GetString("pictureBox_info.ToolTip"));
            // 
            // addPointButton
            // 
            resources.ApplyResources(addPointButton, "button_reliefsolidify");
            addPointButton.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.ReleifSolidify;
            addPointButton.Name = "button_reliefsolidify";
            hintToolTip.SetToolTip(addPointButton, resources.GetString("button_reliefsolidify.ToolTip"));
            addPointButton.UseVisualStyleBackColor = true;
            addPointButton.Click += new System.EventHandler(OnModifiersToggle);
            // 
            // button_setting
            // 
            resources.ApplyResources(button_setting, "button_setting");
            button_setting.Image = (System.Drawing.Image)QuaviRio.Utility.SharedResources.GearSmall;
            button_setting.Name = "button_setting";
            hintToolTip.SetToolTip(button_setting, resources.GetString("button_setting.ToolTip"));
            button_setting.UseVisualStyleBackColor = true;
            button_setting.Click += new System.EventHandler(OpenSettings);
            // 
            // importButton
            // 
            resources.ApplyResources(importButton, StringTables.StringLookup.FWl1mr5TH8(7808));
            importButton.Name = StringTables.StringLookup.FWl1mr5TH8(7808);
            hintToolTip.SetToolTip(importButton, resources.GetString(StringTables.StringLookup.FWl1mr5TH8(7850)));
            importButton.UseVisualStyleBackColor = true;
            importButton.Click += new System.EventHandler(ShowMenuAtButton);
            // 
            // button_leftview
            // 
            resources.ApplyResources(button_leftview, StringTables.StringLookup.FWl1mr5TH8(7908));
            button_leftview.Name = StringTables.StringLookup.FWl1mr5TH8(7908);
            button_leftview.UseVisualStyleBackColor = true;
            button_leftview.Click += new System.EventHandler(OnLeftViewClick);
            // 
            // button_rightview
            // 
            resources.ApplyResources(button_rightview, StringTables.StringLookup.FWl1mr5TH8(7938));
            button_rightview.Name = StringTables.StringLookup.FWl1mr5TH8(7938);
            button_rightview.UseVisualStyleBackColor = true;
            button_rightview.Click += new System.EventHandler(OnRightViewClick);
            // 
            // button_bottomview
            // 
            resources.ApplyResources(button_bottomview, StringTables.StringLookup.FWl1mr5TH8(7974));
            button_bottomview.Name = StringTables.StringLookup.FWl1mr5TH8(7974);
            button_bottomview.UseVisualStyleBackColor = true;
            button_bottomview.Click += new System.EventHandler(OnBottomViewClick);
            // 
            // button_rearview
            // 
            resources.ApplyResources(button_rearview, StringTables.StringLookup.FWl1mr5TH8(8006));
            button_rearview.Name = StringTables.StringLookup.FWl1mr5TH8(8006);
            button_rearview.UseVisualStyleBackColor = true;
            button_rearview.Click += new System.EventHandler(OnRearViewClick);
            // 
            // button_topview
            // 
            resources.ApplyResources(button_topview, StringTables.StringLookup.FWl1mr5TH8(8040));
            button_topview.Name = StringTables.StringLookup.FWl1mr5TH8(8040);
            button_topview.UseVisualStyleBackColor = true;
            button_topview.Click += new System.EventHandler(OnTopViewClick);
            // 
            // button_frontview
            // 
            resources.ApplyResources(button_frontview, StringTables.StringLookup.FWl1mr5TH8(8074));
            button_frontview.Name = StringTables.StringLookup.FWl1mr5TH8(8074);
            button_frontview.UseVisualStyleBackColor = true;
            button_frontview.Click += new System.EventHandler(OnFrontViewClick);
            // 
            // exportContextMenu
            // 
            exportContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            exportMenuItem,
            insolePresetMenuItem,
            uploadMenuItem,
            insoleExportMenuItem});
            exportContextMenu.Name = "contextMenuStrip_Save";
            resources.ApplyResources(exportContextMenu, StringTables.StringLookup.FWl1mr5TH8(8126));
            // 
            // exportMenuItem
            // 
            exportMenuItem.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Save;
            exportMenuItem.Name = "saveToolStripMenuItem";
            resources.ApplyResources(exportMenuItem, "saveToolStripMenuItem");
            exportMenuItem.Click += new System.EventHandler(OnExportClick);
            // 
            // insolePresetMenuItem
            // 
            insolePresetMenuItem.Name = StringTables.StringLookup.FWl1mr5TH8(8198);
            resources.ApplyResources(insolePresetMenuItem, StringTables.StringLookup.FWl1mr5TH8(8198));
            insolePresetMenuItem.Click += new System.EventHandler(OnExportPositiveClick);
            // 
            // uploadMenuItem
            // 
            uploadMenuItem.Image = (System.Drawing.Image)QuaviRio.Properties.Resources.Dropbox;
            uploadMenuItem.Name = "dropboxToolStripMenuItem";
            resources.ApplyResources(uploadMenuItem, "dropboxToolStripMenuItem");
            uploadMenuItem.Click += new System.EventHandler(OnUploadClick);
            // 
            // insoleExportMenuItem
            // 
            insoleExportMenuItem.Name = "dxfToolStripMenuItem";
            resources.ApplyResources(insoleExportMenuItem, "dxfToolStripMenuItem");
            insoleExportMenuItem.Click += new System.EventHandler(OnExportInsolePresetClick);
            // 
            // bottomPanel
            // 
            bottomPanel.BackColor = System.Drawing.SystemColors.Window;
            bottomPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            bottomPanel.Controls.Add(layoutTable);
            resources.ApplyResources(bottomPanel, "panelAccheck");
            bottomPanel.Name = "panelAccheck";
            bottomPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(BeginControlDrag);
            bottomPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(ContinueControlDrag);
            bottomPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(EndControlDrag);
            // 
            // layoutTable
            // 
            resources.ApplyResources(layoutTable, "tableLayoutPanel1");
            layoutTable.Controls.Add(actionFlowPanel, 0, 7);
            layoutTable.Controls.Add(ViewFitCheckBox, 0, 9);
            layoutTable.Controls.Add(animateCheckBox, 0, 5);
            layoutTable.Controls.Add(checkBoxAr_axis_z, 0, 8);
            layoutTable.Controls.Add(titleLabel, 0, 6);
            layoutTable.Controls.Add(button_frontview, 1, 3);
            layoutTable.Controls.Add(perspectiveCheckBox, 0, 4);
            layoutTable.Controls.Add(statusLabel, 0, 0);
            layoutTable.Controls.Add(button_topview, 0, 3);
            layoutTable.Controls.Add(button_bottomview, 0, 1);
            layoutTable.Controls.Add(button_rightview, 1, 2);
            layoutTable.Controls.Add(button_rearview, 1, 1);
            layoutTable.Controls.Add(button_leftview, 0, 2);
            layoutTable.Controls.Add(GridYCheckBox, 0, 10);
            layoutTable.Controls.Add(GridZCheckBox, 1, 10);
            layoutTable.Name = "tableLayoutPanel1";
            // 
            // actionFlowPanel
            // 
            resources.ApplyResources(actionFlowPanel, "flowLayoutPanel4");
            layoutTable.SetColumnSpan(actionFlowPanel, 2);
            actionFlowPanel.Controls.Add(previewCheckBox);
            actionFlowPanel.Controls.Add(pictureBox_info);
            actionFlowPanel.Name = "flowLayoutPanel4";
            // 
            // previewCheckBox
            // 
            resources.ApplyResources(previewCheckBox, StringTables.StringLookup.FWl1mr5TH8(8382));
            previewCheckBox.Name = StringTables.StringLookup.FWl1mr5TH8(8382);
            previewCheckBox.UseVisualStyleBackColor = false;
            previewCheckBox.CheckedChanged += new System.EventHandler(FootTextureCheckBox_CheckedChanged);
            // 
            // ViewFitCheckBox
            // 
            resources.ApplyResources(ViewFitCheckBox, "checkBox_ShapeInfo");
            layoutTable.SetColumnSpan(ViewFitCheckBox, 2);
            ViewFitCheckBox.Name = "checkBox_ShapeInfo";
            ViewFitCheckBox.UseVisualStyleBackColor = true;
            ViewFitCheckBox.CheckedChanged += new System.EventHandler(ToggleGuideLayer);
            // 
            // animateCheckBox
            // 
            resources.ApplyResources(animateCheckBox, "checkBox_Arreversal");
            layoutTable.SetColumnSpan(animateCheckBox, 2);
            animateCheckBox.Checked = true;
            animateCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            animateCheckBox.Name = "checkBox_Arreversal";
            animateCheckBox.UseVisualStyleBackColor = true;
            animateCheckBox.CheckedChanged += new System.EventHandler(OnAnimateCameraToggled);
            // 
            // checkBoxAr_axis_z
            // 
            resources.ApplyResources(checkBoxAr_axis_z, "checkBoxAr_axis_z");
            layoutTable.SetColumnSpan(checkBoxAr_axis_z, 2);
            checkBoxAr_axis_z.Name = "checkBoxAr_axis_z";
            checkBoxAr_axis_z.UseVisualStyleBackColor = true;
            checkBoxAr_axis_z.CheckedChanged += new System.EventHandler(OnInsoleTextureChanged);
            // 
            // titleLabel
            // 
            resources.ApplyResources(titleLabel, "labelAr");
            titleLabel.BackColor = System.Drawing.Color.Silver;
            layoutTable.SetColumnSpan(titleLabel, 2);
            titleLabel.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            titleLabel.Name = "labelAr";
            // 
            // perspectiveCheckBox
            // 
            resources.ApplyResources(perspectiveCheckBox, "checkBoxAr_axis_perpendiculars");
            layoutTable.SetColumnSpan(perspectiveCheckBox, 2);
            perspectiveCheckBox.Checked = true;
            perspectiveCheckBox.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            perspectiveCheckBox.Name = "checkBoxAr_axis_perpendiculars";
            perspectiveCheckBox.ThreeState = true;
            perspectiveCheckBox.UseVisualStyleBackColor = true;
            perspectiveCheckBox.CheckStateChanged += new System.EventHandler(OnPerspectiveToggled);
            // 
            // statusLabel
            // 
            resources.ApplyResources(statusLabel, "labelDC");
            statusLabel.BackColor = System.Drawing.Color.Silver;
            layoutTable.SetColumnSpan(statusLabel, 2);
            statusLabel.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            statusLabel.Name = "labelDC";
            // 
            // GridYCheckBox
            // 
            resources.ApplyResources(GridYCheckBox, StringTables.StringLookup.FWl1mr5TH8(8620));
            GridYCheckBox.Name = StringTables.StringLookup.FWl1mr5TH8(8620);
            GridYCheckBox.UseVisualStyleBackColor = true;
            GridYCheckBox.CheckedChanged += new System.EventHandler(OnGridCheckedChanged);
            // 
            // GridZCheckBox
            // 
            resources.ApplyResources(GridZCheckBox, StringTables.StringLookup.FWl1mr5TH8(8644));
            GridZCheckBox.Name = StringTables.StringLookup.FWl1mr5TH8(8644);
            GridZCheckBox.UseVisualStyleBackColor = true;
            GridZCheckBox.CheckedChanged += new System.EventHandler(OnGridCheckedChanged);
            // 
            // label_coordinatesXYZ
            // 
            resources.ApplyResources(label_coordinatesXYZ, "label_coordinatesXYZ");
            label_coordinatesXYZ.Name = "label_coordinatesXYZ";
            // 
            // rightPanel
            // 
            resources.ApplyResources(rightPanel, "panelShapeInfo");
            rightPanel.Name = "panelShapeInfo";
            // 
            // bottomFlowPanel
            // 
            resources.ApplyResources(bottomFlowPanel, "flowLayoutPanel_ArMeshAlert");
            bottomFlowPanel.Controls.Add(button_openfile);
            bottomFlowPanel.Controls.Add(mirrorCheckBox2);
            bottomFlowPanel.Controls.Add(footMeshCheckBox);
            bottomFlowPanel.Controls.Add(button_moldGeneration);
            bottomFlowPanel.Controls.Add(button_lengthen);
            bottomFlowPanel.Controls.Add(button_widen);
            bottomFlowPanel.Controls.Add(button_zoomfit);
            bottomFlowPanel.Controls.Add(button_save);
            bottomFlowPanel.Name = "flowLayoutPanel_ArMeshAlert";
            // 
            // Viewport
            // 
            resources.ApplyResources(Viewport, "viewportLayoutAr");
            Viewport.AntiAliasing = true;
            Viewport.AskForAntiAliasing = true;
            Viewport.Cursor = System.Windows.Forms.Cursors.Default;
            lightSettings1.LinearAttenuation = 0D;
            Viewport.Light4 = lightSettings1;
            Viewport.Name = "viewportLayoutAr";
            Viewport.OrientationMode = devDept.Graphics.orientationType.UpAxisZ;
            Viewport.ProgressBar = progressBar1;
            Viewport.ShortcutKeys = shortcutKeysSettings1;
            Viewport.ShowCurveDirection = true;
            Viewport.Units = devDept.Geometry.linearUnitsType.Millimeters;
            coordinateSystemIcon1.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            viewport1.CoordinateSystemIcon = coordinateSystemIcon1;
            viewport1.Legends = new devDept.Eyeshot.Legend[0];
            originSymbol1.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            viewport1.OriginSymbol = originSymbol1;
            viewCubeIcon1.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            viewCubeIcon1.InitialRotation = new devDept.Geometry.Quaternion(0D, 0D, 0D, 1D);
            viewport1.ViewCubeIcon = viewCubeIcon1;
            Viewport.Viewports.Add(viewport1);
            Viewport.CameraMoveEnd += new devDept.Eyeshot.ViewportLayout.CameraMoveEventHandler(OnCameraMoved);
            Viewport.MouseDown += new System.Windows.Forms.MouseEventHandler(OnViewportMouseDown);
            Viewport.MouseMove += new System.Windows.Forms.MouseEventHandler(ViewportMouseMove);
            Viewport.MouseUp += new System.Windows.Forms.MouseEventHandler(ViewportMouseUp);
            // 
            // middleFlowPanel
            // 
            resources.ApplyResources(middleFlowPanel, "flowLayoutPanel_RightButtons");
            middleFlowPanel.Controls.Add(mirrorCheckBox);
            middleFlowPanel.Controls.Add(button_heeladjust);
            middleFlowPanel.Controls.Add(markButton);
            middleFlowPanel.Controls.Add(button_thicken);
            middleFlowPanel.Controls.Add(button_deform);
            middleFlowPanel.Controls.Add(button_twist);
            middleFlowPanel.Controls.Add(button_skiving);
            middleFlowPanel.Controls.Add(button_smooth);
            middleFlowPanel.Controls.Add(importButton);
            middleFlowPanel.Name = "flowLayoutPanel_RightButtons";
            // 
            // topFlowPanel
            // 
            resources.ApplyResources(topFlowPanel, "flowLayoutPanel_ShapeInfo");
            topFlowPanel.Controls.Add(button_setting);
            topFlowPanel.Controls.Add(checkBox_ShowRtf);
            topFlowPanel.Controls.Add(ImageSettingsButton);
            topFlowPanel.Controls.Add(addPointButton);
            topFlowPanel.Name = "flowLayoutPanel_ShapeInfo";
            // 
            // contextMenu
            // 
            contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            viewMenuItem,
            presetMenuItem,
            scanMenuItem});
            contextMenu.Name = "contextMenuStrip_Light";
            resources.ApplyResources(contextMenu, "contextMenuStrip_Light");
            // 
            // viewMenuItem
            // 
            viewMenuItem.Name = "tsmiRendered";
            resources.ApplyResources(viewMenuItem, "tsmiRendered");
            viewMenuItem.Click += new System.EventHandler(OnOpenRtfClick);
            // 
            // presetMenuItem
            // 
            presetMenuItem.Name = "xYToolStripMenuItem";
            resources.ApplyResources(presetMenuItem, "xYToolStripMenuItem");
            presetMenuItem.Click += new System.EventHandler(OnOpenRtfAndShowClick);
            // 
            // scanMenuItem
            // 
            scanMenuItem.Name = "zXToolStripMenuItem";
            resources.ApplyResources(scanMenuItem, "zXToolStripMenuItem");
            scanMenuItem.Click += new System.EventHandler(OnSaveChangesClick);
            // 
            // canvasPanel
            // 
            canvasPanel.BackColor = System.Drawing.SystemColors.AppWorkspace;
            canvasPanel.Controls.Add(label_coordinatesXYZ);
            canvasPanel.Controls.Add(bottomPanel);
            canvasPanel.Controls.Add(leftPanel);
            canvasPanel.Controls.Add(Viewport);
            resources.ApplyResources(canvasPanel, "panelRibeditSetting");
            canvasPanel.Name = "panelRibeditSetting";
            // 
            // MainForm
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this, "$this");
            Controls.Add(topFlowPanel);
            Controls.Add(middleFlowPanel);
            Controls.Add(bottomFlowPanel);
            Controls.Add(rightPanel);
            Controls.Add(canvasPanel);
            KeyPreview = true;
            Name = "Form1";
            WindowState = System.Windows.Forms.FormWindowState.Maximized;
            KeyDown += new System.Windows.Forms.KeyEventHandler(MainForm_KeyDown);
            leftPanel.ResumeLayout(false);
            buttonPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(pictureBox_info)).EndInit();
            exportContextMenu.ResumeLayout(false);
            bottomPanel.ResumeLayout(false);
            bottomPanel.PerformLayout();
            layoutTable.ResumeLayout(false);
            layoutTable.PerformLayout();
            actionFlowPanel.ResumeLayout(false);
            actionFlowPanel.PerformLayout();
            bottomFlowPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(Viewport)).EndInit();
            middleFlowPanel.ResumeLayout(false);
            topFlowPanel.ResumeLayout(false);
            contextMenu.ResumeLayout(false);
            canvasPanel.ResumeLayout(false);
            canvasPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
