/*
 * Sets which controls of the main window are usable for each workflow step, runs the single
 * "special" tool window that edits a piece, and prepares the form, viewport, lights and settings
 * at start-up. EnableDisableControls is the hub: most messages first disable everything through
 * DisableAll and then enable a per-step set, while Lock and Unlock only toggle the grouped panels.
 * A special form is opened by StartSpecial, which keeps a hidden copy of the piece's mesh in the
 * viewport and locks the panels. StopSpecial reverts to that copy unless the edit is applied,
 * disposes the form and unlocks. The constructor leaves the form disabled; OnLoad finishes setup
 * and enables it last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using QuaviRio.Forms;
using QuaviRio.Properties;
using QuaviRio.Special;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using Dropbox.Api;
using Dropbox.Api.Files;
using Ionic.Zip;
using LogicNP.CryptoLicensing;
using Newtonsoft.Json.Linq;
using static QuaviRio.Utility.Data.PublisherSpecific;
using static QuaviRio.Utility.Data.SharedKeyStrings;
using static QuaviRio.Utility.Extensions;
using static QuaviRio.Utility.Utils;
using Control = System.Windows.Forms.Control;
using Form = System.Windows.Forms.Form;
using MessageBox = System.Windows.Forms.MessageBox;
using Mesh = devDept.Eyeshot.Entities.Mesh;
using Point = System.Drawing.Point;
using Utils = QuaviRio.Utility.Utils;

namespace QuaviRio
{
    public partial class MainForm : Form
    {
		/// <summary>
		/// Panels that Lock and Unlock switch as a group; ModifiersWin is only created in OnLoad,
		/// so a null entry is filtered out rather than dereferenced.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<Control> GetLockableControls()
		{
			return new Control[]
			{
				bottomFlowPanel, middleFlowPanel, buttonPanel, ModifiersWin?.MainPanel
			}.Where(c => c != null);
		}

		/// <summary>
		/// Baseline for every step message: all controls from AllControls are disabled and
		/// mirrorCheckBox2 is unchecked, so each case below only lists what it turns back on.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DisableAll()
		{
			foreach (var ctrl in AllControls())
				ctrl.Enabled = false;
			mirrorCheckBox2.Checked = false;
		}

		/// <summary>
		/// Only the insole export menu item is affected; other export items are driven by
		/// EnableDisableControls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EnableExportEditedFree(bool state)
		{
			insoleExportMenuItem.Enabled = state;
		}

		/// <summary>
		/// Lock and Unlock return early without touching anything but the grouped panels; every
		/// other message resets all controls, enables a step-specific set, then relabels the view
		/// buttons where the step calls for it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EnableDisableControls(HideMsg message)
		{
			if (message == HideMsg.Lock)
			{
				foreach (var ctrl in GetLockableControls())
					ctrl.Enabled = false;
				return;
			}

			if (message == HideMsg.Unlock)
			{
				foreach (var ctrl in GetLockableControls())
					ctrl.Enabled = true;
				return;
			}

			// The tweak-fit button is usable only when a basic reference exists in Pfd; later
			// cases may still hide it or force it on, as PerfectFit does for the mixed version.
			DisableAll();
			button_tweakfit.Enabled = Pfd?.Reference_Basic != null;
			switch (message)
			{
				#region OpenedFootOrInsole

				case HideMsg.openedFoot:
					ImageSettingsButton.Enabled = false;
					ViewFitCheckBox.Checked = false;
					ViewFitCheckBox.Enabled = false;
					InsoleTextureCheckBox.Checked = false;
					FootTextureCheckBox.Checked = true;
					exportMenuItem.Enabled = true;
					uploadMenuItem.Enabled = true;
					button_openfile.Enabled = true;
					mirrorCheckBox2.Enabled = true;
					newProjectToolStripMenu.Enabled = true;
					footMeshCheckBox.Enabled = true;
					mirrorCheckBox.Enabled = true;
					// A foot shows the perfect-fit button and an insole shows the tweak-fit
					// button, never both.
					button_perfectfit.Visible = true;
					button_tweakfit.Visible = false;
					addPointButton.Enabled = false;
					break;
				case HideMsg.openedInsole:
					ImageSettingsButton.Enabled = true;
					ViewFitCheckBox.Checked = false;
					ViewFitCheckBox.Enabled = false;
					exportMenuItem.Enabled = true;
					uploadMenuItem.Enabled = true;
					button_openfile.Enabled = true;
					mirrorCheckBox2.Enabled = true;
					newProjectToolStripMenu.Enabled = true;
					button_perfectfit.Visible = false;
					button_tweakfit.Visible = true;
					addPointButton.Enabled = false;
					break;

				#endregion

				#region Transformation

				case HideMsg.TrimAlign:
					ImageSettingsButton.Enabled = true;
					button_openfile.Enabled = true;
					button_moldGeneration.Enabled = true;
					newProjectToolStripMenu.Enabled = true;
					footMeshCheckBox.Enabled = true;
					mirrorCheckBox.Enabled = true;
					button_twist.Enabled = true;
					break;
				case HideMsg.OrientImage:
					ImageSettingsButton.Enabled = true;
					button_openfile.Enabled = true;
					button_moldGeneration.Enabled = true;
					newProjectToolStripMenu.Enabled = true;
					footMeshCheckBox.Enabled = true;
					mirrorCheckBox.Enabled = true;
					break;

				#endregion

				#region TechnicalView

				case HideMsg.OrientInsole:
					ViewFitCheckBox.Enabled = true;
					button_openfile.Enabled = true;
					newProjectToolStripMenu.Enabled = true;
					button_zoomfit.Enabled = true;
					button_widen.Enabled = true;
					button_lengthen.Enabled = true;
					button_tiltleft.Enabled = true;
					button_tiltright.Enabled = true;
					mirrorCheckBox.Enabled = true;
					addPointButton.Enabled = true;
					// The technical view additionally enables every control returned by
					// ToolControls.
					foreach (var ctrl in ToolControls())
						ctrl.Enabled = true;
					break;

				#endregion

				#region WriterToInsole

				case HideMsg.WriterLoadForm:
					button_moldGeneration.Enabled = true;
					mirrorCheckBox.Enabled = true;
					break;
				case HideMsg.WriterLoadInsole:
					mirrorCheckBox2.Enabled = true;
					button_moldGeneration.Enabled = true;
					mirrorCheckBox.Enabled = true;
					break;

				#endregion

				#region ReaderFromInsole

				case HideMsg.ReaderLoadInsole:
					button_openfile.Enabled = true;
					button_perfectfit.Enabled = true;
					newProjectToolStripMenu.Enabled = true;
					button_widen.Enabled = true;
					button_lengthen.Enabled = true;
					button_moveforward.Enabled = true;
					button_moveleft.Enabled = true;
					button_moveright.Enabled = true;
					backViewButton.Enabled = true;
					rotateLeftButton.Enabled = true;
					rotateRightButton.Enabled = true;
					mirrorCheckBox.Enabled = true;
					break;

				#endregion

				#region PerfectFitExport

				case HideMsg.PerfectFit:
					ViewFitCheckBox.Enabled = true;
					FootTextureCheckBox.Checked = false;
					InsoleTextureCheckBox.Checked = true;
					button_openfile.Enabled = true;
					newProjectToolStripMenu.Enabled = true;
					button_zoomfit.Enabled = true;
					button_widen.Enabled = true;
					button_lengthen.Enabled = true;
					button_tiltleft.Enabled = true;
					button_tiltright.Enabled = true;
					mirrorCheckBox.Enabled = true;
					addPointButton.Enabled = true;
					foreach (var ctrl in ToolControls())
						ctrl.Enabled = true;
					// For the mixed perfect-fit version the perfect-fit button is hidden and tweak
					// fit is shown and enabled regardless of the Pfd check above.
					if (workset.PerfectFitVersion == E_PerfectFitVersion.mixed)
					{
						button_perfectfit.Visible = button_perfectfit.Enabled = false;
						button_tweakfit.Visible = button_tweakfit.Enabled = true;
					}

					break;

				#endregion

				#region ExportMeasures

				case HideMsg.MarkedInsolePoints:
					button_moldGeneration.Enabled = true;
					newProjectToolStripMenu.Enabled = true;
					mirrorCheckBox.Enabled = true;
					break;

				#endregion

				#region ExportOthers

				case HideMsg.ExportOthers:
					button_moldGeneration.Enabled = true;
					newProjectToolStripMenu.Enabled = true;
					mirrorCheckBox.Enabled = true;
					break;

				#endregion

				#region Solidify

				case HideMsg.Solidfy:
					button_openfile.Enabled = true;
					newProjectToolStripMenu.Enabled = true;
					mirrorCheckBox.Enabled = true;
					break;

				#endregion

				#region ImageDeformation

				// Deformation keeps everything from DisableAll disabled; only the tweak-fit state
				// set above can differ.
				case HideMsg.Deformation:
					break;

				#endregion

				// Lock and Unlock are listed for completeness but never reach this switch because
				// of the early returns.
				case HideMsg.ApplicationStart:
				case HideMsg.Lock:
				case HideMsg.Unlock:
				default:
					addPointButton.Enabled = false;
					button_openfile.Enabled = true;
					break;
			}

			// Only these messages relabel the six view buttons; every other step keeps whatever
			// labels were set last.
			switch (message)
			{
				case HideMsg.ApplicationStart:
				case HideMsg.openedFoot:
				case HideMsg.openedInsole:
					button_bottomview.Text = SharedResources.View_XPos;
					button_rearview.Text = SharedResources.View_XNeg;
					button_leftview.Text = SharedResources.View_YPos;
					button_rightview.Text = SharedResources.View_YNeg;
					button_topview.Text = SharedResources.View_ZPos;
					button_frontview.Text = SharedResources.View_ZNeg;
					return;
				case HideMsg.TrimAlign:
				case HideMsg.OrientInsole:
					// Medial and lateral swap with the side: for a right piece the bottom-view
					// button reads medial and the rear-view button lateral, for a left piece the
					// reverse.
					button_bottomview.Text = workset.IsRight ? SharedResources.ViewTechnical_Medial : SharedResources.ViewTechnical_Lateral;
					button_rearview.Text = workset.IsRight ? SharedResources.ViewTechnical_Lateral : SharedResources.ViewTechnical_Medial;
					button_leftview.Text = SharedResources.ViewCommon_Top;
					button_rightview.Text = SharedResources.ViewCommon_Bottom;
					button_topview.Text = SharedResources.ViewCommon_Front;
					button_frontview.Text = SharedResources.ViewCommon_Back;
					return;
			}
		}

		/// <summary>
		/// Places a special form beside the viewport, below its top edge, using the form's own
		/// frame sizes to offset for the title bar.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PositionSpecial<T>(T form)
			where T : Form, ISpecialForm
		{
			form.UseSystemFont();
			// Border width is half the difference between outer and client width; e.g. Width 416
			// with client 400 gives 8, and Height 339 with client 300 gives a title bar of 339 -
			// 300 - 2*8 = 23.
			var margin = (form.Width - form.ClientRectangle.Width) / 2;
			var titlebarHeight = form.Height - form.ClientRectangle.Height - 2 * margin;

			var viewportRect = Viewport.RectangleToScreen(Viewport.DisplayRectangle);

			int x;
			if (form is TweakFitForm)
			{
				var footPathRect = leftPanel.RectangleToScreen(leftPanel.DisplayRectangle);
				// Summing left and right compares the horizontal centres without halving; if the
				// left panel's centre lies left of the viewport's, the tweak-fit form sits just
				// right of the panel with a 6 px gap, otherwise just left of it.
				if (footPathRect.Left + footPathRect.Right < viewportRect.Left + viewportRect.Right)
					x = footPathRect.Right + 6; // on right
				else
					x = footPathRect.Right - form.Width - 6; // on left
			}
			else
				x = viewportRect.Right - form.Width - 6;

			// The extra 30 px drops the form below the viewport's top edge in addition to the
			// title bar and border offset.
			var y = viewportRect.Top + titlebarHeight + margin + 30;

			form.Location = new Point(x, y);
		}

		/// <summary>
		/// Opens a special form of type T when none is open and closes it when the open one is a T;
		/// a different open type throws, so only one special form exists at a time.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ToggleSpecial<T>(object sender, EventArgs e) where T : Form, ISpecialForm, new()
		{
			if (specialForm != null && !(specialForm is T))
				throw new InvalidOperationException(StringTables.StringLookup.Get(2858));

			if (specialForm == null)
				StartSpecial<T>(sender);
			else if (specialForm as T != null)
				StopSpecial();
			else
				throw new InvalidOperationException(StringTables.StringLookup.Get(2932));
		}

		/// <summary>
		/// The insole is edited when its mesh is visible, otherwise the foot. The new form is
		/// positioned, initialised and hooked to SpecialFormClosing before it is stored in
		/// specialForm. The panels are then locked, the form shown and started, and the sender
		/// control is re-enabled so the same button can toggle the form closed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartSpecial<T>(object sender)
			where T : Form, ISpecialForm, new()
		{
			var piece = (insole.Mesh.Visible) ? insole : foot;

			var form = new T
			{
				HostForm = this,
				Viewport = Viewport
			};

			PositionSpecial(form);

			form.SpecialInit();
			form.FormClosing += SpecialFormClosing;
			specialForm = form;

			if (piece.Visible)
			{
				// A visible piece must have a visible mesh; the hidden copy below depends on it.
				if (!piece.Mesh.Visible)
					throw new InvalidOperationException();

				// The mesh from cc is hidden and inserted at entity index 0, and kept as
				// OriginalMesh so RevertToOriginalMesh and StopSpecial can restore and remove it.
				var originalMesh = piece.Mesh.cc();
				originalMesh.Visible = false;
				Viewport.Entities.Add(originalMesh, 0);

				UpdateViewport();

				form.Piece = piece;
				form.OriginalMesh = originalMesh;
			}

			EnableDisableControls(HideMsg.Lock);
			form.Show(this);
			form.SpecialStart();
			if (sender is Control ctrl)
				ctrl.Enabled = true;
		}

		/// <summary>
		/// A user close is cancelled and routed through StopSpecial so the revert, disposal and
		/// unlocking happen in one place; closes for other reasons proceed normally.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SpecialFormClosing(object s, FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				StopSpecial();
			}
		}

		/// <summary>
		/// Without apply, the piece goes back to its stored mesh and the hidden copy is removed
		/// from the viewport; with apply, the edited mesh stays. The form is told to stop before it
		/// is hidden and disposed, and specialForm is cleared so ToggleSpecial can open a new one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StopSpecial(bool apply = false)
		{
			var piece = specialForm.Piece;
			if (!apply && piece != null && piece.Visible)
			{
				RevertToOriginalMesh();
				Viewport.Entities.Remove(specialForm.OriginalMesh);
			}

			specialForm.SpecialStop(apply);
			specialForm.Hide();
			specialForm.Dispose();
			specialForm = null;

			EnableDisableControls(HideMsg.Unlock);
			UpdateViewport();
		}

		/// <summary>
		/// The piece receives a visible mesh built from OriginalMesh through cc, while the stored
		/// OriginalMesh itself stays hidden; Regen rebuilds the viewport entities for the swapped
		/// mesh.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RevertToOriginalMesh()
		{
			var mesh = specialForm.OriginalMesh.cc();
			mesh.Visible = true;
			specialForm.Piece.Mesh = mesh;
			Viewport.Entities.Regen();
		}

		/// <summary>
		/// Exposes previewCheckBox under this name; EnableDisableControls checks it when a foot is
		/// opened and clears it for perfect fit.
		/// </summary>
		public CheckBox FootTextureCheckBox
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => previewCheckBox;
		}

		/// <summary>
		/// Exposes MeasurementItemCheckBox under this name; set opposite to FootTextureCheckBox by
		/// the opened-foot and perfect-fit steps.
		/// </summary>
		public CheckBox InsoleTextureCheckBox
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => MeasurementItemCheckBox;
		}

		public CryptoLicense License
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => licForm.license;
		}

		public WorkPiece ActivePiece
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => activePiece;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetActivePiece(WorkPiece piece)
		{
			activePiece = piece;
		}

		/// <summary>
		/// Casting to object makes this a reference comparison, so it is true only when the active
		/// piece is the very insole instance.
		/// </summary>
		public bool ActivePieceIsInsole
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => ActivePiece != null && (object) ActivePiece == insole;
		}

		public bool ActivePieceIsFoot
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => ActivePiece != null && (object) ActivePiece == foot;
		}

		/// <summary>
		/// The verb of the most recent undo entry, or Verb.None when the stack is empty;
		/// UpdateCursor picks the cursor from it.
		/// </summary>
		public Verb TopVerb
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => undoStack.Count > 0 ? undoStack.Peek().Item1 : Verb.None;
		}

		/// <summary>
		/// Returns the current index and then advances it, so starting at 0 the calls return "0",
		/// "1", "2" and so on.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string NextId()
		{
			var id = activeLayerIndex.ToString();
			activeLayerIndex++;
			return id;
		}

		/// <summary>
		/// The form stays disabled from here until OnLoad has finished its setup.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MainForm()
		{
			projectedfilename = string.Empty;
			MaterialTextureDatas = new Dictionary<string, MaterialTextureData>();

			InsoleOptions = new InsoleReadWriteOption();
			resourceManager = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			undoStack = new Stack<(Verb, Action)>();

			dragStartPoint2 = new Point(0, 0);
			pickedFaceIndices = new List<int>();

			// rotateStep equals π/720 (a quarter degree in radians) and deltaAnglePhi equals π/180
			// (one degree in radians).
			lastZoom = 0.5;
			rotateStep = 0.004363323129985824;
			deltaAnglePhi = 0.017453292519943295;

			Enabled = false;

			InitializeComponent();

			Viewport.Dock = DockStyle.Fill;
			Text = ApplicationTitle_Design;
			Icon = Icon_Design;

			// The start-up message enables the open-file button and sets the axis labels on the
			// view buttons.
			EnableDisableControls(HideMsg.ApplicationStart);

			uploadMenuItem.Text = UploadMenuItem_Text;

			Viewport.Unlock(EyeshotProductActivationKey);

			Viewport.MouseWheel += ViewportMouseWheel;

			// Instance is published before OnLoad runs, so code reaching MainForm through it can
			// see a form that is not yet enabled.
			Instance = this;
			rtfLoader = new RTFLoaderForm { Owner = this };
			Viewport.LinkColorSettings(Settings.Default);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnLoad(EventArgs e)
		{
			// When the flag is set, Upgrade copies values saved by a previous version; clearing
			// and saving the flag makes this run only once.
			if (Settings.Default.UpgradeSettings)
			{
				Settings.Default.Upgrade();
				Settings.Default.UpgradeSettings = false;
				Settings.Default.Save();
			}

			Viewport.UpdateBackgroundColors();
			Viewport.info_text.Clear();
			Viewport.CoordinateSystemIcon.Visible = false;
			this.UseSystemFont();

			HookMouseEvents(statusLabel, bottomPanel);
			HookMouseEvents(infoLabel, leftPanel);

			Viewport.logo_publisher = PublisherSpecific.CornerLogo;
			if (File.Exists("options/Sponsorship.png"))
			{
				var img = Image.FromFile("options/Sponsorship.png");
				// The optional logo is scaled to fit within 170 x 48 before it is handed to the
				// viewport.
				var s = Utils.ScaleSizeToFit(img.Size, new Size(170, 48), true);
				Viewport.logo_company = new Bitmap(img, s);
			}

			var documents = Path.Combine(AppData, StringTables.StringLookup.Get(2298));
			if (!Directory.Exists(documents))
				Directory.CreateDirectory(documents);

			Viewport.ActionMode = actionType.None;
			Viewport.Entities.Parallel = true;

			InitializeLights();
			ConfigureViewport();
			Viewport.SelectionChanged += Viewport_SelectionChanged;
			Viewport.ButtonStyle.Size = 128;
			m_DropboxUtil = new DropboxUtil(this);

			// Every settings property change is routed to the shared handler that saves the
			// settings.
			Settings.Default.PropertyChanged += DelegateCache.Instance2.SaveSettingsOnChange;

			WindowState = FormWindowState.Maximized;
			lastClickX = 4;

			// ModifiersWin and the layers exist only from here on, which is why
			// GetLockableControls filters out a null modifier panel.
			ModifiersWin = new ModifierStackForm(this);
			TempLayer = new VpLayer(this, "Temp", false, false, Color.Black);
			DotsLayer = new VpLayer(this, "Dots", true, false, Color.Black);
			AFODeformationLayer = new VpLayer(this, "ImageDeformation", true, false, Color.Black);
			HiddenLayer = new VpLayer(this, "Hidden", false, false, Color.Black);

			base.OnLoad(e);

			Viewport.Refresh();

			licForm = new LicenseForm();
			licForm.CreateLicense();

			// Methods marked with the init attribute run after the license is created, and
			// enabling the form is the last step.
			this.InvokeAllInstanceMethodsWithOnInitAttribute();
			Enabled = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			Settings.Default.Save();
			base.OnClosing(e);
		}

		/// <summary>
		/// Mouse presses, releases and moves on the label are forwarded through a MouseDragHandler
		/// whose Sender is the panel, so dragging the label acts on that panel.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HookMouseEvents(Control c, Control toShow)
		{
			var handler = new MouseDragHandler { Owner2 = this, Sender = toShow };
			c.MouseDown += handler.ForwardMouseDown;
			c.MouseUp += handler.ForwardMouseUp;
			c.MouseMove += handler.ForwardMouseMove;
		}

		/// <summary>
		/// Mirroring and lateral-to-medial use the spline-snap cursor and perfect posting uses the
		/// plane-snap cursor; any other top verb, or an empty undo stack, restores the default
		/// cursor.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateCursor()
		{
			switch (TopVerb)
			{
				case Verb.MirroringAssistant:
				case Verb.LateralToMedial:
					Viewport.Cursor = Viewport.CursorTypes[cursorType.SplineSnap];
					break;

				case Verb.PerfectPostingAssistant:
					Viewport.Cursor = Viewport.CursorTypes[cursorType.PlaneSnap];
					break;

				default:
					Viewport.Cursor = Viewport.GetDefaultCursor();
					break;
			}
		}

		/// <summary>
		/// The eight viewport lights are cached once, but each call scales their specular colours
		/// again, so a channel of 200 becomes 50 after one call and 12 after a second.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeLights(Color? defaultFloor = null)
		{
			if (lightSettings == null)
				lightSettings = new []
				{
					Viewport.Light1, Viewport.Light2, Viewport.Light3, Viewport.Light4, Viewport.Light5, Viewport.Light6, Viewport.Light7, Viewport.Light8
				};

			MultiplySpecular(0.25);
		}

		/// <summary>
		/// A light's specular colour is replaced only when the new colour's R+G+B sum is lower;
		/// e.g. a current sum of 600 against a new (100,100,100) sum of 300 is replaced, while a
		/// brighter colour never is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Set_LightSpecular(Color s_new, bool conditional = false)
		{
			foreach (var ls in lightSettings)
			{
				if (ls == null)
					continue;

				var s_cur = ls.Specular;

				if ((s_cur.R + s_cur.G + s_cur.B) > (s_new.R + s_new.G + s_new.B))
					ls.Specular = s_new;
			}
		}

		/// <summary>
		/// Each channel is scaled and truncated while alpha is kept; e.g. k = 0.25 turns 255 into
		/// 63. A k above 1 can push a channel past 255, which Color.FromArgb rejects with an
		/// exception.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void MultiplySpecular(double k)
		{
			foreach (var ls in lightSettings)
			{
				if (ls == null)
					continue;

				// Calculate individually all colors
				var r_new = (int) (k * ls.Specular.R);
				var g_new = (int) (k * ls.Specular.G);
				var b_new = (int) (k * ls.Specular.B);

				ls.Specular = Color.FromArgb(ls.Specular.A, r_new, g_new, b_new);
			}
		}

		/// <summary>
		/// Fixed rendering setup: rendered display with reflections, shadows, silhouettes and
		/// environment mapping off, a single viewport layout and animated camera moves.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ConfigureViewport()
		{
			Viewport.DisplayMode = displayType.Rendered;
			Viewport.Rendered.PlanarReflections = false;
			Viewport.Rendered.ShadowMode = shadowType.None;
			Viewport.Rendered.SilhouettesDrawingMode = silhouettesDrawingType.None;
			Viewport.Rendered.EnvironmentMapping = false;
			Viewport.Backface.Color = Color.DimGray;
			Viewport.ShowCurveDirection = false;
			Viewport.WriteDepthForTransparents = true;
			Viewport.WaitCursorMode = waitCursorType.NoWait;
			Viewport.LayoutMode = viewportLayoutType.Single;
			Viewport.AnimateCamera = true;
		}

		/// <summary>
		/// Clearing first leaves exactly one material, the gray one stored under the looked-up
		/// name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeMaterials()
		{
			Viewport.Materials.Clear();
			var m = Simple_Material(Color.Gray, 0.2, 0.05, 0.8, 32);
			Viewport.Materials.Add(StringTables.StringLookup.Get(3152), m);
		}
	}
}
