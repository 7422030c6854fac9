/*
 * Deforms a workpiece mesh and its reference points by rotating parts of it about axes built from
 * foot landmarks, in one of several posting variants. Settings live only in the dialog controls:
 * nine private [JsonProperty] properties read and write those controls, so loading and saving go
 * through them. Apply (one-shot, form hidden) and BeginEdit (interactive) first set the host,
 * piece and source mesh, then load the JSON. After that, every control change passes through
 * AnyFieldChanged, which keeps the medial/lateral choice consistent with the angle signs and then
 * calls TwistHeel. TwistHeel rebuilds the geometry from OriginalMesh, picks a variant routine and
 * stores the moved points for ConfirmEdit, which commits them and hands the JSON to the callback.
 */
using QuaviRio.Modification;
using QuaviRio.Topology;
using QuaviRio.Utility;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace QuaviRio.Special
{
	/// <summary>
	/// MemberSerialization.OptIn makes SaveParams emit only the [JsonProperty] properties, never
	/// public fields such as axle, topo or UpdatedRefPoints.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	[ModifierAgent("AFOTwist")]
	public class AFOTwist : Form, ISpecialForm, IDisposable, IModifierAgent
	{
		/// <summary>
		/// AFOwidening and AFOHeighting have no entry in wedgeTypeRadioButtons, so Variant can
		/// never return them, and setting either checks rbWedge instead.
		/// </summary>
		public enum WedgeType
		{
			Wedge,
			ForefootPosting,
			RearfootPosting,
			FullfootPosting,
			FullLegPosting,
			AFOwidening,
			AFOHeighting
		}

		/// <summary>
		/// Chooses which axle TwistHeel draws for the fullfoot and fullleg variants. FrontBack
		/// draws the medial-to-lateral malleolus line and Sideways draws the front-to-back ankle
		/// line; the angle control edited last sets it.
		/// </summary>
		public enum RotationType
		{
			FrontBack,
			Sideways
		}

		private struct BlendConfig
		{
			/// <summary>
			/// When true the blend weight w becomes 1 − w, so the opposite end of the foot takes
			/// the full rotation.
			/// </summary>
			public bool starAnterior;

			/// <summary>
			/// Only its Z is read, as the zero-weight end of the Z ramp.
			/// </summary>
			public Point3D end;

			/// <summary>
			/// Reciprocal of the Z span from the raised heel to MTP5; multiplying a Z distance from
			/// end by it gives a weight that is then clamped to 0..1.
			/// </summary>
			public double scale;

			public AFOTwist owner;
		}

		private struct BoxConfig
		{
			/// <summary>
			/// Unit normal of the heel–MTP1–MTP5 plane, turned so its Y is non-negative.
			/// </summary>
			public Vector3D boxNormal;

			public Point3D boxCenter;

			/// <summary>
			/// Divides the distance along boxNormal, so a point boxRadius/2 from boxCenter reaches
			/// the clamp limit.
			/// </summary>
			public double boxRadius;

			/// <summary>
			/// Screw rotation by the posting angle about the raised-heel-to-end axis through end,
			/// blended in by the Z weight.
			/// </summary>
			public DQuat midfootRotation;
		}

		/// <summary>
		/// Per-vertex weights for the rearfoot smoothing, kept between calls and reallocated only
		/// when the vertex count changes.
		/// </summary>
		private double[] smoothingWeights;

		private MainForm _mf;

		private MyViewportLayout _vp;

		/// <summary>
		/// TwistHeel reads its vertices on every call, so each update starts from this mesh and not
		/// from the previous result.
		/// </summary>
		private Mesh _originalMesh;

		private WorkPiece _piece;

		public Line axle;

		public Line axleMalleois;

		/// <summary>
		/// Set when nudSideAngle changes and only ever set to true in this class; FootPostingVolume
		/// applies the ankle-axis rotation only once it is set.
		/// </summary>
		public bool IsSideAngleChanged;

		/// <summary>
		/// Same as IsSideAngleChanged, for the midfoot control and the malleolar rotation.
		/// </summary>
		public bool IsFwdAngleChanged;

		/// <summary>
		/// Topology of OriginalMesh for smoothing; created lazily by RearfootPostingBlock and reset
		/// to null by Apply and BeginEdit so a new mesh gets its own.
		/// </summary>
		public TopologyData topo;

		public RotationType Rotation;

		/// <summary>
		/// Reference points as moved by the last TwistHeel; ConfirmEdit copies them into
		/// Piece.Points.Items, while Apply leaves them here.
		/// </summary>
		public Point3D[] UpdatedRefPoints;

		private Dictionary<WedgeType, RadioButton> wedgeTypeRadioButtons;

		private Dictionary<WedgeType, string> wedgeTypeDescriptions;

		private IModifierCallback _modifier;

		/// <summary>
		/// Re-entrancy guard: while true, AnyFieldChanged returns at once, so control values set by
		/// code neither recurse nor start TwistHeel.
		/// </summary>
		private bool _suspendUpdates;

		private IContainer components;

		private NumericUpDown nudSideAngle;

		private Button buttonCancel;

		private Button buttonOK;

		private RadioButton rbRearfootPosting;

		private RadioButton rbForefootPosting;

		private RadioButton rbFullfootPosting;

		private TrackBar trChangeDirection;

		private Label label12;

		private Panel panel8;

		private RadioButton rbWedge;

		private Label label13;

		private RadioButton rbLateral;

		private RadioButton rbMedial;

		private Label label19;

		private Panel panel6;

		private Panel panel5;

		private BetterGroupBox bgboxPostingType;

		private BetterGroupBox bgboxFootAngle;

		private ToolTip toolTip1;

		private ContextMenuStrip contextMenuStrip1;

		private ToolStripMenuItem exportToPresetToolStripMenuItem;

		private Button btnAddOrto;

		private FlowLayoutPanel flowLayout;

		private RadioButton rbFullLegPosting;

		private TableLayoutPanel tableLayoutPanel1;

		private Panel panel3;

		private Panel panel4;

		private Label label4;

		private NumericUpDown nudMoveUpValue;

		private Panel panel7;

		private Label label3;

		private NumericUpDown nudMoveUpbackPointValue;

		private Panel panel1;

		private Label label1;

		private NumericUpDown nudMidfootEverterInverter;

		private BetterGroupBox bgboxInitialTwisting;

		private Panel panel2;

		private Label label2;

		private NumericUpDown nudTransversalShift;

		private NumericUpDown nudTransversalAngle;

		private Label label5;

		public MainForm mf
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _mf;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_mf = value;
				// Setting the host also adopts its viewport and makes it the owner, so the value
				// must not be null.
				vp = _mf.vp;
				base.Owner = _mf;
			}
		}

		public ModifierFlags Flags => ModifierFlags.None;

		MainForm ISpecialForm.HostForm { get => mf; set => mf = value; }

		MyViewportLayout ISpecialForm.Viewport { get => vp; set => vp = value; }

		public MyViewportLayout vp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _vp;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_vp = value;
			}
		}

		public Mesh OriginalMesh
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _originalMesh;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_originalMesh = value;
			}
		}

		public WorkPiece Piece
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _piece;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_piece = value;
			}
		}

		/// <summary>
		/// Y raise of both axis ends in TwistHeel; default 10. The control range is ±300, and a
		/// NumericUpDown setter throws ArgumentOutOfRangeException outside it.
		/// </summary>
		[JsonProperty]
		private double Elevation
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (double)this.nudMoveUpValue.Value;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.nudMoveUpValue.Value = (decimal)value;
			}
		}

		/// <summary>
		/// Extra Y raise of the axis start, used only in the AFO branches of the posting blocks;
		/// default 30, range ±300.
		/// </summary>
		[JsonProperty]
		private double ElevationbackPoint
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (double)this.nudMoveUpbackPointValue.Value;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.nudMoveUpbackPointValue.Value = (decimal)value;
			}
		}

		/// <summary>
		/// Serialized and used in radians while the control shows degrees: 5 in the control reads
		/// as 5·π/180 ≈ 0.0873. The ±90 range limits the setter to about ±1.5708.
		/// </summary>
		[JsonProperty]
		private double Angle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (double)this.nudSideAngle.Value * Math.PI / 180.0;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.nudSideAngle.Value = (decimal)(value / Math.PI * 180.0);
			}
		}

		/// <summary>
		/// Same degree-to-radian conversion as Angle; its control is enabled only for the fullfoot
		/// and fullleg variants.
		/// </summary>
		[JsonProperty]
		private double FWDAngle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (double)this.nudMidfootEverterInverter.Value * Math.PI / 180.0;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.nudMidfootEverterInverter.Value = (decimal)(value / Math.PI * 180.0);
			}
		}

		[JsonProperty]
		private double DistalEndLaterality
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Trackbar position over its maximum of 60, so the default position 30 gives 0.5.
				// The setter rounds back (0.25 → 15), and values outside 0..1 fall outside the
				// trackbar range.
				return (double)this.trChangeDirection.Value / this.trChangeDirection.Maximum;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.trChangeDirection.Value = (int)Math.Round(value * this.trChangeDirection.Maximum);
			}
		}

		[JsonProperty]
		private WedgeType Variant
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Returns the key of the first checked button; with none checked it falls back to
				// Wedge.
				foreach (KeyValuePair<WedgeType, RadioButton> item in wedgeTypeRadioButtons)
				{
					if (item.Value.Checked)
					{
						return item.Key;
					}
				}
				return WedgeType.Wedge;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Checking a radio button unchecks its siblings in the same panel, which raises
				// CheckedChanged on both.
				this.wedgeTypeRadioButtons.GetValueOrDefault<WedgeType, RadioButton>(value, this.rbWedge).Checked = true;
			}
		}

		[JsonProperty]
		private bool IsLateral
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.rbLateral.Checked;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				(value ? this.rbLateral : this.rbMedial).Checked = true;
			}
		}

		/// <summary>
		/// Uniform Y offset applied to the vertices before the variant step while the form is
		/// visible; range ±10 in steps of 0.33.
		/// </summary>
		[JsonProperty]
		private double Shift
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (double)this.nudTransversalShift.Value;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.nudTransversalShift.Value = (decimal)value;
			}
		}

		[JsonProperty]
		private double Tilt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Converted with π/360: the control value 10 becomes 10·π/360 ≈ 0.1745, and the
				// ±20 range gives about ±0.349. The setter multiplies by 360 so the value
				// round-trips.
				return (double)this.nudTransversalAngle.Value * Math.PI / 360.0;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.nudTransversalAngle.Value = (decimal)(value / Math.PI * 360.0);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AFOTwist()
		{
			InitializeComponent();
			nudMoveUpValue.MouseWheel += Utils.ScrollFix;
			trChangeDirection.MouseWheel += Utils.ScrollFix;
			nudSideAngle.MouseWheel += Utils.ScrollFix;
			nudMidfootEverterInverter.MouseWheel += Utils.ScrollFix;
			nudMoveUpbackPointValue.MouseWheel += Utils.ScrollFix;
			// Both dictionaries are built after InitializeComponent because they hold the radio
			// buttons it creates.
			wedgeTypeRadioButtons = new Dictionary<WedgeType, RadioButton>
			{
				{
					WedgeType.ForefootPosting,
					rbForefootPosting
				},
				{
					WedgeType.RearfootPosting,
					rbRearfootPosting
				},
				{
					WedgeType.FullfootPosting,
					rbFullfootPosting
				},
				{
					WedgeType.FullLegPosting,
					rbFullLegPosting
				},
				{
					WedgeType.Wedge,
					rbWedge
				}
			};
			wedgeTypeDescriptions = new Dictionary<WedgeType, string>
			{
				{
					WedgeType.ForefootPosting,
					"Forefoot posting"
				},
				{
					WedgeType.RearfootPosting,
					"Rearfoot posting"
				},
				{
					WedgeType.FullfootPosting,
					"Fullfoot posting"
				},
				{
					WedgeType.FullLegPosting,
					"Fullleg posting"
				},
				{
					WedgeType.Wedge,
					"Wedge"
				}
			};
		}

		/// <summary>
		/// Runs under loadParams' guard, so these assignments do not start TwistHeel; the JSON then
		/// overrides whichever keys it holds.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadDefaultValues()
		{
			Angle = 0.0;
			FWDAngle = 0.0;
			Elevation = 10.0;
			DistalEndLaterality = 0.5;
			Variant = WedgeType.Wedge;
			ElevationbackPoint = 30.0;
			IsLateral = false;
			Shift = 0.0;
			Tilt = 0.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsPointInBox(Point3D p, Point3D min, Point3D max)
		{
			// Inclusive axis-aligned test on all three coordinates; a point on a face counts as
			// inside.
			if (p.Z >= min.Z && p.Z <= max.Z && p.X >= min.X && p.X <= max.X && p.Y >= min.Y)
			{
				return p.Y <= max.Y;
			}
			return false;
		}

		/// <summary>
		/// One-shot path: the form is not shown, so TwistHeel skips the axle, Shift and Tilt, and
		/// the moved reference points stay in UpdatedRefPoints.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public System.Threading.Tasks.Task Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
		{
			this.mf = mf;
			Piece = piece;
			_modifier = modifier;
			// OriginalMesh and Piece.Mesh are the same object here; TwistHeel runs once, after
			// loadParams has filled the controls.
			OriginalMesh = Piece.Mesh;
			topo = null;
			loadParams(serializedParams);
			TwistHeel();
			UpdateDescription();
			// All work is done before returning; the task is already complete.
			return System.Threading.Tasks.Task.FromResult(0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void BeginEdit(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
		{
			this.mf = mf;
			Piece = piece;
			OriginalMesh = Piece.Mesh.cc();
			_modifier = modifier;
			topo = null;
			// loadParams comes after SpecialStart and before Show, so the controls hold the saved
			// settings before the first TwistHeel, which needs Visible to draw the axle and apply
			// Shift and Tilt.
			SpecialStart();
			loadParams(serializedParams);
			if (mf.workset.IsAFO)
			{
				rbFullfootPosting.Visible = true;
				rbFullLegPosting.Visible = true;
				// For an AFO workset the malleolar axle is drawn first. Otherwise Rotation keeps
				// its earlier value, which loadParams' control changes may have set.
				Rotation = RotationType.FrontBack;
			}
			else
			{
				rbFullfootPosting.Visible = false;
				rbFullLegPosting.Visible = false;
			}
			Show();
			TwistHeel();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConfirmEdit()
		{
			// Order: dots cleared, reference points committed, axle removed, description
			// refreshed, then the callback gets JSON built from the current control values.
			mf.vp.Layers.Empty(mf.DotsLayer.Index);
			Piece.Points.Items = UpdatedRefPoints;
			SpecialStop(apply: true);
			UpdateDescription();
			_modifier.ConfirmedEdit(SaveParams());
			Hide();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CancelEdit()
		{
			// UpdatedRefPoints are dropped here, since only ConfirmEdit writes them to the piece.
			SpecialStop(apply: false);
			_modifier.CanceledEdit();
			mf.UpdateMeshTransparency();
			Hide();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateDescription()
		{
			// No side word when |Angle| < 0.01 rad (about 0.57°). Example: a lateral wedge at −5°
			// with no midfoot angle gives "Wedge 5° 0° Supination".
			string side = ((Math.Abs(Angle) < 0.01) ? "" : (IsLateral ? "Supination" : "Pronation"));
			double angleDegrees = Math.Abs(Angle) * 180.0 / Math.PI;
			double fwdAngleDegrees = Math.Abs(FWDAngle) * 180.0 / Math.PI;
			_modifier.Description = $"{GetVariantDescription()} {angleDegrees:0.#}° {fwdAngleDegrees:0.#}° {side}";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void loadParams(string serializedParams)
		{
			// The guard covers both the defaults and the JSON. The ValueChanged handlers still set
			// Rotation and the *Changed flags, because they do so before calling AnyFieldChanged.
			_suspendUpdates = true;
			LoadDefaultValues();
			if (!string.IsNullOrEmpty(serializedParams))
			{
				// PopulateObject assigns only the keys present, through the private setters that
				// write the controls; an out-of-range value makes a control setter throw.
				JsonConvert.PopulateObject(serializedParams, this);
			}
			// Applies the sign rule AnyFieldChanged keeps, lateral meaning Angle ≤ 0: a stored
			// lateral +5° loads as −5°.
			if (IsLateral && Angle > 0.0)
			{
				Angle *= -1.0;
			}
			UpdateHeightDifferenceText();
			_suspendUpdates = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string SaveParams()
		{
			// Angles are written in radians, with Tilt carrying its π/360 scaling.
			return JsonConvert.SerializeObject(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			mf.vp.Layers.Empty(mf.DotsLayer.Index);
			// A close by the user is cancelled and turned into CancelEdit, which only hides the
			// form, so the same instance stays usable.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				CancelEdit();
			}
			else
			{
				base.OnFormClosing(e);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SpecialInit()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SpecialStart()
		{
			mf.UpdateViewport(null, false, false, disableSelectedFaces: true);
			mf.makeGridVisible(1);
			vp.Entities.Regen();
			vp.Refresh();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SpecialStop(bool apply)
		{
			// Clearing the field makes the next RenderAxle create a new line.
			if (axle != null)
			{
				vp.Entities.Remove(axle);
				axle = null;
			}
			mf.makeGridVisible(3);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void buttonOK_Click(object sender, EventArgs e)
		{
			mf.UpdateViewport(null, disableSelectedFaces: false);
			// When FocusIsTextInput reports true, the click only moves focus to the button, and
			// leaving a NumericUpDown makes it parse its typed text; a further click confirms.
			if (this.FocusIsTextInput())
			{
				buttonOK.Focus();
			}
			else
			{
				ConfirmEdit();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			mf.vp.Layers.Empty(mf.DotsLayer.Index);
			if (this.FocusIsTextInput())
			{
				buttonCancel.Focus();
			}
			else
			{
				CancelEdit();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void vp_MouseDown(object sender, MouseEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void vp_MouseUp(object sender, MouseEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void vp_MouseMove(object sender, MouseEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void vp_MouseWheel(object sender, MouseEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void vp_KeyDown(object sender, KeyEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _Control_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter in the numeric fields wired here is marked handled and its key press
			// suppressed.
			if (e.KeyData == Keys.Return || e.KeyData == Keys.Return)
			{
				e.SuppressKeyPress = true;
				e.Handled = true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public double GetEquivalentHeightDifference()
		{
			// Uses Piece.Points, while TwistHeel takes its axes from mf.foot.Points. NaN when
			// either MTP landmark is null.
			if (Piece.Points.Mtp1 == null || Piece.Points.Mtp5 == null)
			{
				return double.NaN;
			}
			double mtpWidth = Math.Abs(Piece.Points.Mtp1.X - Piece.Points.Mtp5.X);
			// Rise across the forefoot: sin(Angle) × |MTP1.X − MTP5.X|. Example: 5° over an
			// 80-wide span gives sin(0.0873)·80 ≈ 6.97, shown by the label as "Δ ≈ 7 mm".
			return Math.Sin(Angle) * mtpWidth;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public double GetEquivalentSidewaysHeightDifference()
		{
			if (Piece.Points.Mtp1 == null || Piece.Points.Mtp5 == null)
			{
				return double.NaN;
			}
			double mtpWidth = Math.Abs(Piece.Points.Mtp1.X - Piece.Points.Mtp5.X);
			// Same formula with FWDAngle.
			return Math.Sin(FWDAngle) * mtpWidth;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateHeightDifferenceText()
		{
			label19.Text = $"Δ ≈ {Math.Abs(GetEquivalentHeightDifference()):0} mm";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AnyFieldChanged(object sender, EventArgs e)
		{
			if (_suspendUpdates)
			{
				return;
			}
			// Held for the whole body so the corrective assignments below re-enter here and return
			// at once.
			_suspendUpdates = true;
			// Only the full variants use the midfoot angle, so its control is enabled only for
			// them.
			if (Variant == WedgeType.FullfootPosting || Variant == WedgeType.FullLegPosting)
			{
				nudMidfootEverterInverter.Enabled = true;
			}
			else
			{
				nudMidfootEverterInverter.Enabled = false;
			}
			if (sender == nudSideAngle)
			{
				UpdateHeightDifferenceText();
			}
			// Sign rule: medial needs a non-negative angle and lateral a non-positive one. The
			// sender decides which side gives way. Editing the angle flips the radio pair, while
			// clicking a radio negates the angle: medial 5° then Lateral gives −5°. Negating fires
			// nudSideAngle's handler, which sets Rotation to Sideways.
			if ((Angle > 0.0 && IsLateral) || (Angle < 0.0 && !IsLateral))
			{
				if (sender == nudSideAngle)
				{
					IsLateral = !IsLateral;
				}
				if (sender == rbLateral || sender == rbMedial)
				{
					Angle *= -1.0;
				}
			}
			// If the side angle flipped the radio pair above, this check can find FWDAngle on the
			// wrong side; it is corrected here only for a midfoot or radio sender.
			if ((FWDAngle > 0.0 && IsLateral) || (FWDAngle < 0.0 && !IsLateral))
			{
				if (sender == nudMidfootEverterInverter)
				{
					IsLateral = !IsLateral;
				}
				if (sender == rbLateral || sender == rbMedial)
				{
					FWDAngle *= -1.0;
				}
			}
			_suspendUpdates = false;
			// Runs after the guard is cleared; TwistHeel reads the controls but does not write
			// them.
			TwistHeel();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void exportToPresetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string shortName = ModifierAgents.GetShortName(GetType());
			string agentPresetsFolder = ModifierAgents.GetAgentPresetsFolder(GetType());
			// The presets folder is created before the dialog opens; cancelling the dialog writes
			// nothing.
			Directory.CreateDirectory(agentPresetsFolder);
			using (SaveFileDialog saveFileDialog = new SaveFileDialog
			{
				Filter = "Preset files (*.json)|*.json",
				InitialDirectory = agentPresetsFolder,
				Title = "Save preset"
			})
			{
				if (saveFileDialog.ShowDialog() == DialogResult.OK)
				{
					File.WriteAllText(saveFileDialog.FileName, SaveParams());
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void nudSideAngle_ValueChanged(object sender, EventArgs e)
		{
			// Runs even while _suspendUpdates is set, since only AnyFieldChanged checks the guard.
			Rotation = RotationType.Sideways;
			IsSideAngleChanged = true;
			AnyFieldChanged(sender, e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void nudMidfootEverterInverter_ValueChanged(object sender, EventArgs e)
		{
			Rotation = RotationType.FrontBack;
			IsFwdAngleChanged = true;
			AnyFieldChanged(sender, e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void button1_Click(object sender, EventArgs e)
		{
			contextMenuStrip1.Show(btnAddOrto, new Point(btnAddOrto.Width, 0));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void TwistHeel()
		{
			double elevation = Elevation;
			double angle = Angle;
			double fwdAngle = FWDAngle;
			double distalEndLaterality = DistalEndLaterality;
			// For a left foot both angles are negated, so the same control value turns it the
			// opposite way.
			angle *= (mf.workset.IsRight ? 1 : (-1));
			fwdAngle *= (mf.workset.IsRight ? 1 : (-1));
			// Axis landmarks come from mf.foot, while the points moved with the mesh come from
			// Piece.Points.
			Point3D heel = mf.foot.Points.Heel.cc();
			Point3D mtp5 = mf.foot.Points.Mtp5.cc();
			Point3D mtp1 = mf.foot.Points.Mtp1.cc();
			Point3D medMalleolus = mf.foot.Points.MedMalleolus.cc();
			Point3D latMalleolus = mf.foot.Points.LatMalleolus.cc();
			Point3D frontAnkle = mf.foot.Points.FrontAnkle.cc();
			Point3D backAnkle = mf.foot.Points.BackAnkle.cc();
			// Distal end on the MTP1–MTP5 line, extrapolated past both heads: laterality 0 gives
			// mtp1 + 0.8·(mtp1 − mtp5), 0.5 gives 0.65·mtp1 + 0.35·mtp5, and 1 gives mtp5 +
			// 0.5·(mtp5 − mtp1).
			Point3D distalEnd = 1.8 * mtp1 - 0.8 * mtp5 + 2.3 * distalEndLaterality * (mtp5 - mtp1);
			Point3D raisedHeel = heel.cc();
			Point3D[] vertices = OriginalMesh.Vertices.ccArray();
			Point3D[] refPoints = Piece.Points.ccItems().ToArray();
			// Both ends rise by the same Y, so the axis keeps its direction and only moves up.
			raisedHeel.Y += elevation;
			distalEnd.Y += elevation;
			Vector3D axis = new Vector3D(raisedHeel, distalEnd);
			axis.Normalize();
			// Full-strength twist about the raised axis. Wedge applies it to everything; the
			// non-AFO posting blocks blend it by weight.
			DQuat twistRotation = DQuat.Screw((Vec3)axis, (Vec3)raisedHeel, angle, 0.0);
			// Clears the previous call's reference dots before the variant routines add new ones.
			mf.vp.Layers.Empty(mf.DotsLayer.Index);
			// Axle drawing, Shift and Tilt run only while the form is visible, so Apply's hidden
			// form skips them.
			if (Visible)
			{
				switch (Variant)
				{
				case WedgeType.FullfootPosting:
				case WedgeType.FullLegPosting:
					if (Rotation == RotationType.FrontBack)
					{
						RenderAxle(medMalleolus, latMalleolus);
					}
					else
					{
						RenderAxle(frontAnkle, backAnkle);
					}
					break;
				default:
					RenderAxle(raisedHeel, distalEnd);
					break;
				}
				// Shift and Tilt move the vertices only; reference points are not shifted or
				// tilted.
				double shift = Shift;
				if (shift != 0.0)
				{
					Vector3D delta = new Vector3D(0.0, shift, 0.0);
					foreach (var (vertex, i) in vertices.WithIndex())
					{
						vertices[i] = vertex + delta;
					}
				}
				double tilt = Tilt;
				if (tilt != 0.0)
				{
					// Tilt axis is perpendicular both to the heel-to-mid-MTP direction and to +Y.
					DQuat tiltRotation = DQuat.Rotation(Vec3.Cross(new Vec3(raisedHeel, mtp1 + 0.5 * (mtp5 - mtp1)), new Vec3(0.0, 1.0, 0.0)).Normalize(), tilt);
					foreach (var (vertex, i) in vertices.WithIndex())
					{
						vertices[i] = tiltRotation.ApplyTo(vertex);
					}
				}
			}
			switch (Variant)
			{
			case WedgeType.Wedge:
				foreach (var (vertex, i) in vertices.WithIndex())
				{
					vertices[i] = twistRotation.ApplyTo(vertex);
				}
				// Null slots stay null, keeping indices aligned with Piece.Points.
				foreach (int index in refPoints.Indices())
				{
					Point3D refPoint = refPoints[index];
					if (!(refPoint == null))
					{
						refPoint = twistRotation.ApplyTo(refPoint);
						vp.Entities.Add(new Joint(refPoint, 2.0, 1u), mf.DotsLayer.Index);
						refPoints[index] = refPoint;
					}
				}
				break;
			case WedgeType.FullfootPosting:
			case WedgeType.FullLegPosting:
				// Midfoot angle goes in as the first angle and side angle as the second; the
				// posting routines take refPoints by reference and may replace the array.
				vertices = FootPostingVolume(vertices, fwdAngle, angle, ref refPoints);
				break;
			case WedgeType.ForefootPosting:
				// starAnterior is true here, so the forefoot end carries the full twist.
				vertices = FootPostingBlock(vertices, angle, distalEnd, raisedHeel, twistRotation, ref refPoints, Variant == WedgeType.ForefootPosting, showRefPoints: true);
				break;
			case WedgeType.RearfootPosting:
				vertices = RearfootPostingBlock(vertices, angle, distalEnd, raisedHeel, twistRotation, ref refPoints);
				break;
			}
			// Snapshot of the moved points for ConfirmEdit.
			UpdatedRefPoints = refPoints.ccArray();
			// Normals are recomputed after the vertices are replaced and before the viewport
			// refresh.
			Piece.Mesh.Vertices = vertices;
			Piece.Mesh.UpdateNormals();
			if (Visible)
			{
				mf.UpdateViewport(null, disableSelectedFaces: false);
			}
		}

		/// <summary>
		/// Blends q across a band of width distance centred on anchor along axis: weight =
		/// dot(axis, p − anchor)/distance + 0.5, clamped to 0..1 and flipped by starAnterior.
		/// Example with distance 40: 20 along the axis gives 1 (full q), the anchor gives 0.5, and
		/// 20 against gives 0. Modifies and returns the same array, leaving null entries as they
		/// are.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Point3D[] MoveVertexMovement(Point3D[] vertices, Vector3D axis, Point3D anchor, double distance, DQuat q, bool starAnterior)
		{
			int index = 0;
			for (int count = vertices.Indices().Count(); index < count; index++)
			{
				Point3D point = vertices[index];
				if (!(point == null))
				{
					double weight = Vector3D.Dot(axis, point - anchor) / distance + 0.5;
					weight = Utils.Clamp(weight, 0.0, 1.0);
					if (starAnterior)
					{
						weight = 1.0 - weight;
					}
					if (weight == 0.0)
					{
						vertices[index] = point.cc();
					}
					else if (weight == 1.0)
					{
						vertices[index] = q.ApplyTo(point);
					}
					else
					{
						vertices[index] = DQuat.LinearBlend(weight, q).ApplyTo(point);
					}
				}
			}
			return vertices;
		}

		/// <summary>
		/// Full-variant rotation. invAngle turns about the medial-to-lateral malleolus axis and
		/// varAngle about the back-to-front ankle axis. Each is blended along the cross of those
		/// axes, turned to non-negative Y, in a band centred on the malleolar midpoint. The band is
		/// half the malleolus distance wide for the first rotation and half the ankle distance for
		/// the second. The second acts on the output of the first.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Point3D[] FootPostingVolume(Point3D[] vertices, double invAngle, double varAngle, ref Point3D[] updatedRefPoints)
		{
			Point3D ankleCenter = mf.foot.Points.BackAnkle + (mf.foot.Points.FrontAnkle - mf.foot.Points.BackAnkle) * 0.5;
			Vector3D ankleAxis = new Vector3D(mf.foot.Points.BackAnkle, mf.foot.Points.FrontAnkle);
			ankleAxis.Normalize();
			DQuat ankleRotation = DQuat.Screw((Vec3)ankleAxis, (Vec3)mf.foot.Points.BackAnkle, varAngle, 0.0);
			Vector3D malleolarAxis = new Vector3D(mf.foot.Points.MedMalleolus, mf.foot.Points.LatMalleolus);
			malleolarAxis.Normalize();
			DQuat malleolarRotation = DQuat.Screw((Vec3)malleolarAxis, (Vec3)mf.foot.Points.MedMalleolus, invAngle, 0.0);
			Vector3D blendDirection = Vector3D.Cross(malleolarAxis, ankleAxis).Normalized();
			if (blendDirection.Y < 0.0)
			{
				blendDirection.Negate();
			}
			Point3D malleolarMidpoint = mf.foot.Points.MedMalleolus + 0.5 * (mf.foot.Points.LatMalleolus - mf.foot.Points.MedMalleolus);
			double blendWidth = double.PositiveInfinity;
			if (IsFwdAngleChanged)
			{
				blendWidth = malleolarMidpoint.DistanceTo(mf.foot.Points.MedMalleolus);
				// For FullfootPosting the weight is flipped, so points on the negative side of
				// blendDirection take the full rotation; FullLegPosting gives it to the positive
				// side.
				vertices = MoveVertexMovement(vertices, blendDirection, malleolarMidpoint, blendWidth, malleolarRotation, Variant == WedgeType.FullfootPosting);
				updatedRefPoints = MoveVertexMovement(updatedRefPoints, blendDirection, malleolarMidpoint, blendWidth, malleolarRotation, Variant == WedgeType.FullfootPosting);
			}
			if (IsSideAngleChanged)
			{
				blendWidth = ankleCenter.DistanceTo(mf.foot.Points.FrontAnkle);
				vertices = MoveVertexMovement(vertices, blendDirection, malleolarMidpoint, blendWidth, ankleRotation, Variant == WedgeType.FullfootPosting);
				updatedRefPoints = MoveVertexMovement(updatedRefPoints, blendDirection, malleolarMidpoint, blendWidth, ankleRotation, Variant == WedgeType.FullfootPosting);
			}
			foreach (Point3D refPoint in updatedRefPoints)
			{
				if (!(refPoint == null))
				{
					vp.Entities.Add(new Joint(refPoint, 2.0, 1u), mf.DotsLayer.Index);
				}
			}
			return vertices;
		}

		/// <summary>
		/// Z-ramp posting: weight (end.Z − p.Z)·scale, clamped and flipped when starAnterior.
		/// Example with heel Z 0, MTP5 Z 200 and end Z 220: Z 120 gives 0.5, Z 20 or less gives 1,
		/// and Z 220 or more gives 0. In an AFO workset, ApplyBoxBlend gates the ramp and uses its
		/// own midfoot rotation instead of q.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Point3D[] FootPostingBlock(Point3D[] vertices, double invAngle, Point3D end, Point3D raisedHeel, DQuat q, ref Point3D[] updatedRefPoints, bool starAnterior, bool showRefPoints)
		{
			BlendConfig conf = default(BlendConfig);
			conf.starAnterior = starAnterior;
			conf.end = end;
			conf.owner = this;
			// Weight per unit of Z between raisedHeel and Mtp5. If Mtp5 and raisedHeel share a Z
			// value, this divides by zero.
			conf.scale = 1.0 / (mf.foot.Points.Mtp5.Z - raisedHeel.Z);
			BoxConfig box = default(BoxConfig);
			if (mf.workset.IsAFO)
			{
				// Only the local copy of raisedHeel is raised; Point3D is a class in Eyeshot, so the
				// raise reaches the caller's point object.
				raisedHeel.Y += ElevationbackPoint;
				Point3D projectedBackAnkle = mf.foot.Points.BackAnkle.cc();
				projectedBackAnkle.Z = mf.foot.Points.Heel.Z;
				box.boxCenter = mf.foot.Points.Heel + 0.5 * (projectedBackAnkle - mf.foot.Points.Heel);
				// The radius is the full heel-to-projected-back-ankle distance, twice the distance
				// from boxCenter to either end.
				box.boxRadius = mf.foot.Points.Heel.DistanceTo(projectedBackAnkle);
				Vector3D facingVector = new Vector3D(mf.foot.Points.Heel, mf.foot.Points.Mtp1);
				Vector3D sideVector = new Vector3D(mf.foot.Points.Heel, mf.foot.Points.Mtp5);
				box.boxNormal = Vector3D.Cross(facingVector, sideVector).Normalized();
				if (box.boxNormal.Y < 0.0)
				{
					box.boxNormal.Negate();
				}
				Vector3D axis = new Vector3D(raisedHeel, conf.end);
				axis.Normalize();
				box.midfootRotation = DQuat.Screw((Vec3)axis, (Vec3)conf.end, invAngle, 0.0);
				// Vertices get no dots; reference points add dots only when showRefPoints is set,
				// and RearfootPostingBlock clears it to draw them itself.
				vertices = ApplyBoxBlend(vertices, false, ref conf, ref box).refPoints;
				updatedRefPoints = ApplyBoxBlend(updatedRefPoints, showRefPoints, ref conf, ref box).refPoints;
			}
			else
			{
				foreach (var (vertex, i) in vertices.WithIndex())
				{
					double weight = (conf.end.Z - vertex.Z) * conf.scale;
					weight = Utils.Clamp(weight, 0.0, 1.0);
					if (conf.starAnterior)
					{
						weight = 1.0 - weight;
					}
					vertices[i] = DQuat.LinearBlend(weight, q).ApplyTo(vertex);
				}
				foreach (var (refPoint, i) in updatedRefPoints.WithIndex())
				{
					if (!(refPoint == null))
					{
						double weight = (conf.end.Z - refPoint.Z) * conf.scale;
						weight = Utils.Clamp(weight, 0.0, 1.0);
						if (conf.starAnterior)
						{
							weight = 1.0 - weight;
						}
						updatedRefPoints[i] = DQuat.LinearBlend(weight, q).ApplyTo(refPoint);
						vp.Entities.Add(new Joint(updatedRefPoints[i], 2.0, 1u), mf.DotsLayer.Index);
					}
				}
			}
			return vertices;
		}

		/// <summary>
		/// AFO workset: runs FootPostingBlock with a reversed-angle rotation about the heel-to-end
		/// direction pivoting at BackAnkle. It then blends that rotation again along the plantar
		/// normal around a box near the heel, and finally smooths the heel region. Otherwise it is
		/// the plain Z ramp with q.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Point3D[] RearfootPostingBlock(Point3D[] vertices, double invAngle, Point3D end, Point3D raisedHeel, DQuat q, ref Point3D[] updatedRefPoints)
		{
			// Depends only on Z, so the Y raise below does not change it.
			double scale = 1.0 / (mf.foot.Points.Mtp5.Z - raisedHeel.Z);
			if (mf.workset.IsAFO)
			{
				// raisedHeel already carries Elevation from TwistHeel, so with defaults it is now
				// 40 above the heel; FootPostingBlock adds ElevationbackPoint once more for its
				// own axis.
				raisedHeel.Y += ElevationbackPoint;
				Point3D boxCenter = mf.foot.Points.Heel.cc();
				boxCenter.Y = mf.foot.Points.BackAnkle.Y;
				// raisedHeel shares the heel's X and Z, so this equals |BackAnkle.Y − Heel.Y −
				// Elevation − ElevationbackPoint|.
				double boxRadius = raisedHeel.DistanceTo(boxCenter);
				Vector3D facingVector = new Vector3D(mf.foot.Points.Heel, mf.foot.Points.Mtp1);
				Vector3D sideVector = new Vector3D(mf.foot.Points.Heel, mf.foot.Points.Mtp5);
				Vector3D boxNormal = Vector3D.Cross(facingVector, sideVector).Normalized();
				if (boxNormal.Y < 0.0)
				{
					boxNormal.Negate();
				}
				Vector3D heelAxis = new Vector3D(mf.foot.Points.Heel, end);
				heelAxis.Normalize();
				DQuat rearRotation = DQuat.Screw((Vec3)heelAxis, (Vec3)mf.foot.Points.BackAnkle, 0.0 - invAngle, 0.0);
				// Axis-aligned cube of half-side boxRadius around boxCenter, used as the smoothing
				// mask.
				Point3D min = boxCenter - new Vector3D(boxRadius, boxRadius, boxRadius);
				Point3D max = boxCenter + new Vector3D(boxRadius, boxRadius, boxRadius);
				if (smoothingWeights == null || smoothingWeights.Length != vertices.Length)
				{
					smoothingWeights = new double[vertices.Length];
				}
				// Ceiling(10) gives ten smoothing passes.
				int smoothingPasses = 1;
				double smoothingFactor = 10.0;
				if (smoothingFactor > 1.0)
				{
					smoothingPasses = (int)Math.Ceiling(smoothingFactor);
					smoothingFactor /= smoothingPasses;
				}
				foreach (var (vertex, i) in vertices.WithIndex())
				{
					if (IsPointInBox(vertex, min, max))
					{
						// Distance ratio offset by 0.5 and passed to Maths.QWF; vertices outside
						// the cube get weight 0.
						double relativeDistance = boxCenter.DistanceTo(vertex) / boxRadius + 0.5;
						smoothingWeights[i] = (1.0 - Maths.QWF(relativeDistance)) * 10.0;
					}
					else
					{
						smoothingWeights[i] = 0.0;
					}
				}
				// Both rotations run before smoothing, so the smoothing sees the rotated
				// positions.
				vertices = FootPostingBlock(vertices, invAngle, end, raisedHeel, rearRotation, ref updatedRefPoints, starAnterior: true, showRefPoints: false);
				vertices = MoveVertexMovement(vertices, boxNormal, boxCenter, boxRadius, rearRotation, starAnterior: true);
				updatedRefPoints = MoveVertexMovement(updatedRefPoints, boxNormal, boxCenter, boxRadius, rearRotation, starAnterior: true);
				foreach (Point3D refPoint in updatedRefPoints)
				{
					if (!(refPoint == null))
					{
						vp.Entities.Add(new Joint(refPoint, 2.0, 1u), mf.DotsLayer.Index);
					}
				}
				// Built from OriginalMesh once per edit session and reused on later updates.
				topo = topo ?? new TopologyData(OriginalMesh, vp, false);
				vertices = topo.SmoothSpecificVerticesWeighted(vertices, smoothingPasses, smoothingWeights, SmoothingVariant.Geometric, null, null);
			}
			else
			{
				foreach (var (vertex, i) in vertices.WithIndex())
				{
					double weight = (end.Z - vertex.Z) * scale;
					weight = Utils.Clamp(weight, 0.0, 1.0);
					if (Variant == WedgeType.ForefootPosting)
					{
						weight = 1.0 - weight;
					}
					vertices[i] = DQuat.LinearBlend(weight, q).ApplyTo(vertex);
				}
				foreach (var (refPoint, i) in updatedRefPoints.WithIndex())
				{
					if (!(refPoint == null))
					{
						double weight = (end.Z - refPoint.Z) * scale;
						weight = Utils.Clamp(weight, 0.0, 1.0);
						if (Variant == WedgeType.ForefootPosting)
						{
							weight = 1.0 - weight;
						}
						updatedRefPoints[i] = DQuat.LinearBlend(weight, q).ApplyTo(refPoint);
						vp.Entities.Add(new Joint(updatedRefPoints[i], 2.0, 1u), mf.DotsLayer.Index);
					}
				}
			}
			return vertices;
		}

		/// <summary>
		/// Same band weighting as MoveVertexMovement, compared with &lt;= and &gt;= and optionally
		/// shaped by Maths.QWF. It writes into the given array and returns nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FootPostingContinuousBlending(Point3D[] vertices, Vector3D norm, Point3D anchor, double maxDist, DQuat q, bool starAnterior, bool applyCurve)
		{
			foreach (var (vertex, i) in vertices.WithIndex())
			{
				double weight = Utils.Clamp(Vector3D.Dot(norm, vertex - anchor) / maxDist + 0.5, 0.0, 1.0);
				if (starAnterior)
				{
					weight = 1.0 - weight;
				}
				if (applyCurve)
				{
					weight = Maths.QWF(weight);
				}
				if (weight <= 0.0)
				{
					vertices[i] = vertex.cc();
				}
				else if (weight >= 1.0)
				{
					vertices[i] = q.ApplyTo(vertex);
				}
				else
				{
					vertices[i] = DQuat.LinearBlend(weight, q).ApplyTo(vertex);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The ranges set here bound the property setters: side and midfoot angles
		/// ±90, both elevations ±300, shift ±10 in steps of 0.33, and transversal angle ±20 in
		/// steps of 0.5. The trackbar runs 0..60 and starts at 30.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AFOTwist));
			nudSideAngle = new NumericUpDown();
			buttonCancel = new Button();
			buttonOK = new Button();
			trChangeDirection = new TrackBar();
			label12 = new Label();
			panel8 = new Panel();
			label13 = new Label();
			label19 = new Label();
			toolTip1 = new ToolTip(components);
			contextMenuStrip1 = new ContextMenuStrip(components);
			exportToPresetToolStripMenuItem = new ToolStripMenuItem();
			btnAddOrto = new Button();
			flowLayout = new FlowLayoutPanel();
			bgboxPostingType = new BetterGroupBox();
			panel6 = new Panel();
			rbFullLegPosting = new RadioButton();
			rbRearfootPosting = new RadioButton();
			rbFullfootPosting = new RadioButton();
			rbWedge = new RadioButton();
			rbForefootPosting = new RadioButton();
			bgboxFootAngle = new BetterGroupBox();
			panel5 = new Panel();
			rbMedial = new RadioButton();
			rbLateral = new RadioButton();
			tableLayoutPanel1 = new TableLayoutPanel();
			panel1 = new Panel();
			label1 = new Label();
			nudMidfootEverterInverter = new NumericUpDown();
			panel7 = new Panel();
			label3 = new Label();
			nudMoveUpbackPointValue = new NumericUpDown();
			panel3 = new Panel();
			panel4 = new Panel();
			label4 = new Label();
			nudMoveUpValue = new NumericUpDown();
			bgboxInitialTwisting = new BetterGroupBox();
			panel2 = new Panel();
			label2 = new Label();
			nudTransversalShift = new NumericUpDown();
			nudTransversalAngle = new NumericUpDown();
			label5 = new Label();
			((ISupportInitialize)nudSideAngle).BeginInit();
			((ISupportInitialize)trChangeDirection).BeginInit();
			panel8.SuspendLayout();
			contextMenuStrip1.SuspendLayout();
			flowLayout.SuspendLayout();
			bgboxPostingType.SuspendLayout();
			panel6.SuspendLayout();
			bgboxFootAngle.SuspendLayout();
			panel5.SuspendLayout();
			tableLayoutPanel1.SuspendLayout();
			panel1.SuspendLayout();
			((ISupportInitialize)nudMidfootEverterInverter).BeginInit();
			panel7.SuspendLayout();
			((ISupportInitialize)nudMoveUpbackPointValue).BeginInit();
			panel3.SuspendLayout();
			panel4.SuspendLayout();
			((ISupportInitialize)nudMoveUpValue).BeginInit();
			bgboxInitialTwisting.SuspendLayout();
			panel2.SuspendLayout();
			((ISupportInitialize)nudTransversalShift).BeginInit();
			((ISupportInitialize)nudTransversalAngle).BeginInit();
			SuspendLayout();
			resources.ApplyResources(nudSideAngle, "nudSideAngle");
			nudSideAngle.Maximum = new decimal(new int[]
			{
				90,
				0,
				0,
				0
			});
			nudSideAngle.Minimum = new decimal(new int[]
			{
				90,
				0,
				0,
				-2147483648
			});
			nudSideAngle.Name = "nudSideAngle";
			nudSideAngle.ValueChanged += new EventHandler(nudSideAngle_ValueChanged);
			nudSideAngle.KeyDown += new KeyEventHandler(_Control_KeyDown);
			resources.ApplyResources(buttonCancel, "buttonCancel");
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Name = "buttonCancel";
			buttonCancel.UseVisualStyleBackColor = true;
			buttonCancel.Click += new EventHandler(buttonCancel_Click);
			resources.ApplyResources(buttonOK, "buttonOK");
			buttonOK.Name = "buttonOK";
			buttonOK.UseVisualStyleBackColor = true;
			buttonOK.Click += new EventHandler(buttonOK_Click);
			resources.ApplyResources(trChangeDirection, "trChangeDirection");
			trChangeDirection.LargeChange = 10;
			trChangeDirection.Maximum = 60;
			trChangeDirection.Name = "trChangeDirection";
			trChangeDirection.SmallChange = 5;
			trChangeDirection.TickFrequency = 10;
			trChangeDirection.TickStyle = TickStyle.None;
			trChangeDirection.Value = 30;
			trChangeDirection.ValueChanged += new EventHandler(AnyFieldChanged);
			resources.ApplyResources(label12, "label12");
			label12.Name = "label12";
			resources.ApplyResources(panel8, "panel8");
			panel8.Controls.Add(label12);
			panel8.Controls.Add(trChangeDirection);
			panel8.Name = "panel8";
			resources.ApplyResources(label13, "label13");
			label13.Name = "label13";
			resources.ApplyResources(label19, "label19");
			label19.Name = "label19";
			toolTip1.SetToolTip(label19, resources.GetString("label19.ToolTip"));
			contextMenuStrip1.Items.AddRange(new ToolStripItem[1]
			{
				exportToPresetToolStripMenuItem
			});
			contextMenuStrip1.Name = "contextMenuStrip1";
			resources.ApplyResources(contextMenuStrip1, "contextMenuStrip1");
			exportToPresetToolStripMenuItem.Name = "exportToPresetToolStripMenuItem";
			resources.ApplyResources(exportToPresetToolStripMenuItem, "exportToPresetToolStripMenuItem");
			exportToPresetToolStripMenuItem.Click += new EventHandler(exportToPresetToolStripMenuItem_Click);
			resources.ApplyResources(btnAddOrto, "btnAddOrto");
			btnAddOrto.Name = "btnAddOrto";
			btnAddOrto.UseVisualStyleBackColor = true;
			btnAddOrto.Click += new EventHandler(button1_Click);
			resources.ApplyResources(flowLayout, "flowLayout");
			flowLayout.Controls.Add(bgboxPostingType);
			flowLayout.Controls.Add(bgboxFootAngle);
			flowLayout.Name = "flowLayout";
			resources.ApplyResources(bgboxPostingType, "bgboxPostingType");
			bgboxPostingType.Controls.Add(panel6);
			bgboxPostingType.Name = "bgboxPostingType";
			bgboxPostingType.TabStop = false;
			resources.ApplyResources(panel6, "panel6");
			panel6.Controls.Add(rbFullLegPosting);
			panel6.Controls.Add(rbRearfootPosting);
			panel6.Controls.Add(rbFullfootPosting);
			panel6.Controls.Add(rbWedge);
			panel6.Controls.Add(rbForefootPosting);
			panel6.Name = "panel6";
			resources.ApplyResources(rbFullLegPosting, "rbFullLegPosting");
			rbFullLegPosting.Name = "rbFullLegPosting";
			rbFullLegPosting.UseVisualStyleBackColor = true;
			rbFullLegPosting.CheckedChanged += new EventHandler(AnyFieldChanged);
			resources.ApplyResources(rbRearfootPosting, "rbRearfootPosting");
			rbRearfootPosting.Name = "rbRearfootPosting";
			rbRearfootPosting.UseVisualStyleBackColor = true;
			rbRearfootPosting.CheckedChanged += new EventHandler(AnyFieldChanged);
			resources.ApplyResources(rbFullfootPosting, "rbFullfootPosting");
			rbFullfootPosting.Name = "rbFullfootPosting";
			rbFullfootPosting.UseVisualStyleBackColor = true;
			rbFullfootPosting.CheckedChanged += new EventHandler(AnyFieldChanged);
			resources.ApplyResources(rbWedge, "rbWedge");
			rbWedge.Checked = true;
			rbWedge.Name = "rbWedge";
			rbWedge.TabStop = true;
			rbWedge.UseVisualStyleBackColor = true;
			rbWedge.CheckedChanged += new EventHandler(AnyFieldChanged);
			resources.ApplyResources(rbForefootPosting, "rbForefootPosting");
			rbForefootPosting.Name = "rbForefootPosting";
			rbForefootPosting.UseVisualStyleBackColor = true;
			rbForefootPosting.CheckedChanged += new EventHandler(AnyFieldChanged);
			resources.ApplyResources(bgboxFootAngle, "bgboxFootAngle");
			bgboxFootAngle.Controls.Add(panel5);
			bgboxFootAngle.Name = "bgboxFootAngle";
			bgboxFootAngle.TabStop = false;
			resources.ApplyResources(panel5, "panel5");
			panel5.Controls.Add(rbMedial);
			panel5.Controls.Add(rbLateral);
			panel5.Name = "panel5";
			resources.ApplyResources(rbMedial, "rbMedial");
			rbMedial.Checked = true;
			rbMedial.Name = "rbMedial";
			rbMedial.TabStop = true;
			rbMedial.UseVisualStyleBackColor = true;
			rbMedial.CheckedChanged += new EventHandler(AnyFieldChanged);
			resources.ApplyResources(rbLateral, "rbLateral");
			rbLateral.Name = "rbLateral";
			rbLateral.UseVisualStyleBackColor = true;
			rbLateral.CheckedChanged += new EventHandler(AnyFieldChanged);
			resources.ApplyResources(tableLayoutPanel1, "twistingTablePanel");
			tableLayoutPanel1.Controls.Add(panel1, 0, 2);
			tableLayoutPanel1.Controls.Add(panel7, 0, 5);
			tableLayoutPanel1.Controls.Add(panel3, 0, 1);
			tableLayoutPanel1.Controls.Add(flowLayout, 0, 0);
			tableLayoutPanel1.Controls.Add(panel4, 0, 3);
			tableLayoutPanel1.Controls.Add(panel8, 0, 4);
			tableLayoutPanel1.Name = "twistingTablePanel";
			resources.ApplyResources(panel1, "panel1");
			panel1.Controls.Add(label1);
			panel1.Controls.Add(nudMidfootEverterInverter);
			panel1.Name = "panel1";
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			resources.ApplyResources(nudMidfootEverterInverter, "nudMidfootEverterInverter");
			nudMidfootEverterInverter.Maximum = new decimal(new int[]
			{
				90,
				0,
				0,
				0
			});
			nudMidfootEverterInverter.Minimum = new decimal(new int[]
			{
				90,
				0,
				0,
				-2147483648
			});
			nudMidfootEverterInverter.Name = "nudMidfootEverterInverter";
			nudMidfootEverterInverter.ValueChanged += new EventHandler(nudMidfootEverterInverter_ValueChanged);
			resources.ApplyResources(panel7, "panel7");
			panel7.Controls.Add(label3);
			panel7.Controls.Add(nudMoveUpbackPointValue);
			panel7.Name = "panel7";
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			resources.ApplyResources(nudMoveUpbackPointValue, "nudMoveUpbackPointValue");
			nudMoveUpbackPointValue.Maximum = new decimal(new int[]
			{
				300,
				0,
				0,
				0
			});
			nudMoveUpbackPointValue.Minimum = new decimal(new int[]
			{
				300,
				0,
				0,
				-2147483648
			});
			nudMoveUpbackPointValue.Name = "nudMoveUpbackPointValue";
			nudMoveUpbackPointValue.Value = new decimal(new int[]
			{
				10,
				0,
				0,
				0
			});
			nudMoveUpbackPointValue.ValueChanged += new EventHandler(AnyFieldChanged);
			nudMoveUpbackPointValue.KeyDown += new KeyEventHandler(_Control_KeyDown);
			resources.ApplyResources(panel3, "panel3");
			panel3.Controls.Add(label13);
			panel3.Controls.Add(nudSideAngle);
			panel3.Controls.Add(label19);
			panel3.Name = "panel3";
			resources.ApplyResources(panel4, "panel4");
			panel4.Controls.Add(label4);
			panel4.Controls.Add(nudMoveUpValue);
			panel4.Name = "panel4";
			resources.ApplyResources(label4, "label4");
			label4.Name = "label4";
			resources.ApplyResources(nudMoveUpValue, "nudMoveUpValue");
			nudMoveUpValue.Maximum = new decimal(new int[]
			{
				300,
				0,
				0,
				0
			});
			nudMoveUpValue.Minimum = new decimal(new int[]
			{
				300,
				0,
				0,
				-2147483648
			});
			nudMoveUpValue.Name = "nudMoveUpValue";
			nudMoveUpValue.Value = new decimal(new int[]
			{
				10,
				0,
				0,
				0
			});
			nudMoveUpValue.ValueChanged += new EventHandler(AnyFieldChanged);
			nudMoveUpValue.KeyDown += new KeyEventHandler(_Control_KeyDown);
			bgboxInitialTwisting.Controls.Add(panel2);
			bgboxInitialTwisting.Controls.Add(nudTransversalAngle);
			bgboxInitialTwisting.Controls.Add(label5);
			resources.ApplyResources(bgboxInitialTwisting, "bgboxInitialTwisting");
			bgboxInitialTwisting.Name = "bgboxInitialTwisting";
			bgboxInitialTwisting.TabStop = false;
			resources.ApplyResources(panel2, "panel2");
			panel2.Controls.Add(label2);
			panel2.Controls.Add(nudTransversalShift);
			panel2.Name = "panel2";
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			resources.ApplyResources(nudTransversalShift, "nudTransversalShift");
			nudTransversalShift.Increment = new decimal(new int[]
			{
				33,
				0,
				0,
				131072
			});
			nudTransversalShift.Maximum = new decimal(new int[]
			{
				10,
				0,
				0,
				0
			});
			nudTransversalShift.Minimum = new decimal(new int[]
			{
				10,
				0,
				0,
				-2147483648
			});
			nudTransversalShift.Name = "nudTransversalShift";
			nudTransversalShift.ValueChanged += new EventHandler(AnyFieldChanged);
			nudTransversalAngle.DecimalPlaces = 1;
			resources.ApplyResources(nudTransversalAngle, "nudTransversalAngle");
			nudTransversalAngle.Increment = new decimal(new int[]
			{
				5,
				0,
				0,
				65536
			});
			nudTransversalAngle.Maximum = new decimal(new int[]
			{
				20,
				0,
				0,
				0
			});
			nudTransversalAngle.Minimum = new decimal(new int[]
			{
				20,
				0,
				0,
				-2147483648
			});
			nudTransversalAngle.Name = "nudTransversalAngle";
			nudTransversalAngle.ValueChanged += new EventHandler(AnyFieldChanged);
			resources.ApplyResources(label5, "label5");
			label5.Name = "label5";
			base.AcceptButton = buttonOK;
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = buttonCancel;
			Controls.Add(bgboxInitialTwisting);
			Controls.Add(tableLayoutPanel1);
			Controls.Add(btnAddOrto);
			Controls.Add(buttonCancel);
			Controls.Add(buttonOK);
			base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "AFOTwist";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.SizeGripStyle = SizeGripStyle.Hide;
			((ISupportInitialize)nudSideAngle).EndInit();
			((ISupportInitialize)trChangeDirection).EndInit();
			panel8.ResumeLayout(false);
			panel8.PerformLayout();
			contextMenuStrip1.ResumeLayout(false);
			flowLayout.ResumeLayout(false);
			flowLayout.PerformLayout();
			bgboxPostingType.ResumeLayout(false);
			bgboxPostingType.PerformLayout();
			panel6.ResumeLayout(false);
			panel6.PerformLayout();
			bgboxFootAngle.ResumeLayout(false);
			bgboxFootAngle.PerformLayout();
			panel5.ResumeLayout(false);
			panel5.PerformLayout();
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			panel1.ResumeLayout(false);
			panel1.PerformLayout();
			((ISupportInitialize)nudMidfootEverterInverter).EndInit();
			panel7.ResumeLayout(false);
			panel7.PerformLayout();
			((ISupportInitialize)nudMoveUpbackPointValue).EndInit();
			panel3.ResumeLayout(false);
			panel3.PerformLayout();
			panel4.ResumeLayout(false);
			panel4.PerformLayout();
			((ISupportInitialize)nudMoveUpValue).EndInit();
			bgboxInitialTwisting.ResumeLayout(false);
			bgboxInitialTwisting.PerformLayout();
			panel2.ResumeLayout(false);
			panel2.PerformLayout();
			((ISupportInitialize)nudTransversalShift).EndInit();
			((ISupportInitialize)nudTransversalAngle).EndInit();
			ResumeLayout(false);
		}

		bool ISpecialForm.Visible
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Visible;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Visible = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void ISpecialForm.Show(IWin32Window owner)
		{
			Show(owner);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void ISpecialForm.Hide()
		{
			Hide();
		}

		/// <summary>
		/// Covers the two AFO variants as well, although Variant never returns them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetVariantDescription()
		{
			switch (Variant)
			{
			case WedgeType.ForefootPosting:
				return "Forefoot posting";
			case WedgeType.RearfootPosting:
				return "Rearfoot posting";
			case WedgeType.FullfootPosting:
				return "Fullfoot posting";
			case WedgeType.FullLegPosting:
				return "Fullleg posting";
			case WedgeType.AFOHeighting:
				return "Ankle-Foot-Orthosis Heighting";
			case WedgeType.AFOwidening:
				return "Ankle-Foot-Orthosis widening";
			default:
				return "Wedge";
			}
		}

		/// <summary>
		/// Reuses the single axle line by moving its endpoints and regenerating. Only the first
		/// call, or the first after SpecialStop, adds a new entity: blue, weight 3, on layer 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RenderAxle(Point3D a, Point3D b)
		{
			if (axle != null)
			{
				axle.StartPoint = a;
				axle.EndPoint = b;
				vp.Entities.Regen();
				return;
			}
			axle = new Line(a, b)
			{
				LineWeightMethod = colorMethodType.byLayer,
				LineWeight = 3f
			};
			vp.Entities.Add(axle, 0, Color.Blue);
		}

		/// <summary>
		/// The box weight (along boxNormal, centred on boxCenter, width boxRadius, flipped by
		/// starAnterior) only decides whether a point moves. At 0 the point stays; any other value
		/// applies the Z-ramp blend of midfootRotation as in FootPostingBlock. Modifies the array
		/// in place and returns it with true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private (bool result, Point3D[] refPoints) ApplyBoxBlend(Point3D[] referencePoints, bool register, ref BlendConfig conf, ref BoxConfig box)
		{
			int index = 0;
			for (int count = referencePoints.Indices().Count(); index < count; index++)
			{
				Point3D point = referencePoints[index];
				if (!(point == null))
				{
					// With the flip, points more than boxRadius/2 on the positive side of the
					// normal get 0 and stay where they are.
					double boxWeight = Vector3D.Dot(box.boxNormal, point - box.boxCenter) / box.boxRadius + 0.5;
					boxWeight = Utils.Clamp(boxWeight, 0.0, 1.0);
					if (conf.starAnterior)
					{
						boxWeight = 1.0 - boxWeight;
					}
					if (boxWeight == 0.0)
					{
						referencePoints[index] = point.cc();
					}
					else if (boxWeight == 1.0)
					{
						double weight = (conf.end.Z - point.Z) * conf.scale;
						weight = Utils.Clamp(weight, 0.0, 1.0);
						if (conf.starAnterior)
						{
							weight = 1.0 - weight;
						}
						referencePoints[index] = DQuat.LinearBlend(weight, box.midfootRotation).ApplyTo(point);
					}
					else
					{
						double weight = (conf.end.Z - point.Z) * conf.scale;
						weight = Utils.Clamp(weight, 0.0, 1.0);
						if (conf.starAnterior)
						{
							weight = 1.0 - weight;
						}
						referencePoints[index] = DQuat.LinearBlend(weight, box.midfootRotation).ApplyTo(point);
					}
				}
			}
			if (register)
			{
				foreach (Point3D referencePoint in referencePoints)
				{
					if (!(referencePoint == null))
					{
						vp.Entities.Add(new Joint(referencePoint, 2.0, 1u), mf.DotsLayer.Index);
					}
				}
			}
			return (result: true, refPoints: referencePoints);
		}
	}
}
