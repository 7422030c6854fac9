/*
 * Handles viewport mouse and keyboard input for the deformation editor, and sets up and tears down
 * its per-session data. A mouse press picks an edit mode: Alt moves the apex, a bound press drags
 * bounds, a press on selected nodes moves or slides them, and the right button displaces the apex.
 * The press also snapshots reference positions. While a mode is active, mouse moves feed
 * UpdateDrag, and EndDisplacingLoop closes the loop on release, or on the next left press in Pick
 * mode. Every viewport handler does nothing unless the main form's TopVerb is AFODeform.
 */
namespace QuaviRio.Special
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Forms;

	using devDept.Eyeshot;
	using devDept.Eyeshot.Entities;
	using devDept.Eyeshot.Translators;
	using devDept.Geometry;
	using devDept.Graphics;
	using QuaviRio.Utility;
	using QuaviRio.Utility.Data;
	using QuaviRio.Modification;
	using QuaviRio.Topology;
	using QuaviRio.Utility.Topology;

	public partial class AFODeformation : Form, IModifierAgent
	{
		void deleteLocalData() // this is called when the modifier is not active
		{
			vp.Layers.Remove(layer);   // remove our special layer
			// After this, wrapped-mode clicks cannot use PickMesh until it is assigned again.
			Surf = null;
			EdgeCurves = null;
			ProfileCurves = null;
			BoundingCurves = null;
			shrinkwrapper = null;
			smoothedVertices = null;
			PickMesh = null;
		}

		void initLocalData() // this is called just before the modifier opens
		{
			ResetControlVectors();
			ResetBounds();
			DisplacementVector.Zero();

			smoothingCheckBox.Checked = false;
			ChkX.Checked = true;
			ChkY.Checked = true;
			ChkZ.Checked = true;

			// Defaults to the midpoint of Mtp1 and Mtp5 when the foot has them, else (0, 0, 20). Y
			// is then forced to 30 and Z lowered by 20, so the fallback ends at (0, 30, 0).
			Point3D apexPosition;
			if (mf.foot?.Points.Mtp1 != null)
				apexPosition = (mf.foot.Points.Mtp1 + mf.foot.Points.Mtp5) / 2; // default position
			else
				apexPosition = new Point3D(0, 0, 20);
			apexPosition.Y = 30;
			apexPosition.Z -= 20;
			ApexNode.Position = apexPosition;

			translateRadio.Checked = true;

			WrappedMode = false;
		}

		void AFODeformation_FormClosing_1(object sender, FormClosingEventArgs e)
		{
			// User and unspecified closes are cancelled so the form stays alive; closes for any
			// other reason go ahead.
			if (e.CloseReason == CloseReason.UserClosing || e.CloseReason == CloseReason.None)
				e.Cancel = true;

			if (e.CloseReason == CloseReason.UserClosing)
				CurrentModification().CancelEdit(); // user wants to cancel without applying changes!
		}

		/// <summary>
		/// Snapshots the selection at press time: copied positions for PointNodes and the U
		/// parameter for ProfileNodes. Other node types are skipped.
		/// </summary>
		void BuildBackupData()
		{
			ReferencePositions.Clear();
			ReferenceU.Clear();

			foreach (var node in selectedNodes)
				if (node is PointNode pn)
					ReferencePositions[pn] = pn.Position.cc();
				else if (node is ProfileNode pfn)
					ReferenceU[pfn] = pfn.U;
		}

		/// <summary>
		/// Snapshots only the cage border points, which the bound drag moves.
		/// </summary>
		void BuildAddBackupData()
		{
			ReferencePositions.Clear();
			ReferenceU.Clear();

			foreach (var pn in CageBorder())
				ReferencePositions[pn] = pn.Position.cc();
		}

		public void DeselectBounds()
		{
			// boundary decoration 
			BoundX0.Selected = false;
			BoundX1.Selected = false;
			BoundZ0.Selected = false;
			BoundZ1.Selected = false;
		}

		/// <summary>
		/// The segment runs from screenPoint - rayDirection to screenPoint + rayDirection, so its
		/// length is twice the ray vector's length. The first triangle in the returned order whose
		/// normal opposes the ray (negative dot product) wins. On a miss, both outs are null.
		/// </summary>
		bool HitTest(Mesh mesh, Point3D screenPoint, Vector3D rayDirection, out Point3D position, out Vector3D normal)
		{
			Vector3D rayPerturbation = rayDirection;
			Segment3D segment = new Segment3D(screenPoint - rayPerturbation, screenPoint + rayPerturbation);
			List<HitTriangle> hitTris = mesh.FindClosestTriangle(new Identity(), segment).ToList();
			foreach( var hitTri in hitTris )
			{
				normal = mesh.GetTriangleNormal( hitTri.TriangleIndex );
				if( normal * rayPerturbation < 0 ) // we're hitting an entry face
				{
					position = hitTri.IntersectionPoint;
					return true;
				}
			}

			position = null;
			normal = null;
			return false;
		}

		private void tmFlash_Tick(object sender, EventArgs e)
		{
			TimerDefault.Stop();
			isFlashing = false;
		}

		/// <summary>
		/// Saves the current state so ResetPieceSelectable can restore it. Two calls without a
		/// reset save the value set by the first call, not the original.
		/// </summary>
		public void SetPieceSelectable( bool selectable)
		{
			pieceWasSelectable = Piece.Bref.Selectable;
			Piece.Bref.Selectable = selectable;
		}

		public void ResetPieceSelectable()
		{
			Piece.Bref.Selectable = pieceWasSelectable;
		}

		public void vp_MouseDown(object sender, MouseEventArgs e)
		{
			// Cleared on every press, even when another verb is active.
			leftMousePressed = false;
			if (mf.TopVerb != Verb.AFODeform)
				return;

			// In Pick mode a left press ends the running loop instead of starting a new edit.
			if (e.Button == MouseButtons.Left && ModificationMode == EditMode.Pick)
			{
				EndDisplacingLoop(e.Location);
				return;
			}

			// Exact match: Alt alone, with no other modifier. The apex goes to the unwrapped
			// pick-mesh hit or to the drag-plane point, then the cage is rebuilt and deformed.
			if (e.Button == MouseButtons.Left && Control.ModifierKeys == Keys.Alt)
			{
				InitializeControlPoints();
				if (WrappedMode)
				{
					if (!mf.PointOnEntity(PickMesh, e.Location, out Point3D position, out Vector3D normal))
						return;
					MoveApex(tubeWrapping.UnwrapVertex(position));
				}
				else
				{
					if (!vp.ScreenToPlane(e.Location, DragPlane, out Point3D location))
						return;
					MoveApex(location);
				}

				UpdateCageAndDeform(true, true);

				return;
			}
			else if (e.Button == MouseButtons.Left)
			{
				var selected = vp.GetAllItemsUnderMouseCursor(e.Location, true).Select(item => item.Item);

				List<Entity> entities = null;
				// Bound handle nodes take priority over other items; Shift adds to the selection
				// instead of replacing it.
				if (CheckBoundsHandlingFirst(e.Location, out Node node))
				{
					bool toAdd = Control.ModifierKeys == Keys.Shift;
					activeNode = node;
					SelectInsertCtrlNode(node, toAdd, false);
				}

				else if ((entities = selected.OfType<Entity>().Where(ent => boundsTable.Contains(ent)).ToList()).Count.IsWithin(1, 2))
				{
					// Reached when one or two boundsTable entities are under the cursor. If the
					// press point cannot be found, the method returns without entering MoveBound.
					Point3D point;
					if (WrappedMode)
					{
						if (!mf.PointOnEntity(PickMesh, e.Location, out point, out Vector3D normal))
							return;
					}
					else
					{
						if (!vp.ScreenToPlane(e.Location, DragPlane, out point))
							return;
					}

					mouseDownPoint = point;
					ModificationMode = EditMode.MoveBound;
					foreach (var entity in entities)
						entity.Selected = true;

					// The border snapshot and the four corner copies fix the starting state of the
					// bound drag.
					BuildAddBackupData();
					startCornerX0Z0 = boundCornerX0Z0.cc();
					startCornerX0Z1 = boundCornerX0Z1.cc();
					startCornerX1Z0 = boundCornerX1Z0.cc();
					startCornerX1Z1 = boundCornerX1Z1.cc();
					vp.Entities.Regen();
					vp.Refresh();
				}
				else
				{
					// Makes the node branch below run; after a handle selection entities is still
					// null, so that branch runs as well.
					entities = null;
				}

				if (entities == null)
				{
					isMovingNodes = false;
					BuildBackupData();
					var node0 = selectedNodes.FirstOrDefault();
					// The first selected node's type picks the mode. With an empty selection no
					// mode is set, but the viewport is still refreshed.
					if (node0 is PointNode)
					{
						Point3D position;
						Vector3D normal;
						if (WrappedMode)
						{
							if (!mf.PointOnEntity(PickMesh, e.Location, out position, out normal))
								return;
						}
						else
						{
							// In flat mode the reference normal is fixed to +Y.
							normal = Vector3D.AxisY;
							if (!vp.ScreenToPlane(e.Location, DragPlane, out position))
								return;
						}

						mouseDownPoint = position;
						mouseDownNormal = normal;
						ModificationMode = EditMode.MovePoint;
					}
					else if (node0 is ProfileNode)
					{
						var apex = ApexNode.Joint.Position;

						// Average throws on an empty sequence, so EdgeNodes must be non-empty
						// here.
						meanEdgeDistance = EdgeNodes.Average(edge => (apex - edge.position).Module());

						if (WrappedMode)
							apexPlane = FindMeanPlaneFromPoint(apex);
						else
						{
							// The plane faces the camera and is placed using the selected nodes'
							// mean Z.
							double height = selectedNodes.Average(n => n.Z);
							apexPlane = new Plane(apex.With(null, height, null), vp.Camera.ViewNormal);
						}

						// Slide mode starts only if the press lands on the plane.
						if (mf.vp.ScreenToPlane(e.Location, apexPlane, out Point3D location))
						{
							mouseDownPoint = location;
							ModificationMode = EditMode.Slide;
						}
					}

					mf.UpdateViewport(null, false, null);
				}
			}
			else if (e.Button == MouseButtons.Right && ModificationMode != EditMode.None)
			{
				// Returning here means one right press never both aborts an edit and starts a
				// displacement.
				AbortEdit();
				return;
			}

			if (e.Button == MouseButtons.Right && ModificationMode == EditMode.None)
			{
				ModificationMode = EditMode.DisplaceApex;
				apexPlane = new Plane(ApexJoint.Position, vp.Camera.ViewNormal);
				// Origin of the apex displacement, taken on a camera-facing plane through the apex
				// joint.
				vp.ScreenToPlane(e.Location, apexPlane, out displacementOrigin);


				// With Ctrl held, the displacement builds on the current vector. Otherwise it
				// restarts from zero and the deformation is redone.
				if(Control.ModifierKeys.Has(Keys.Control))
				{
					displacementStart = DisplacementVector.cc();
				}
				else
				{
					DisplacementVector.Zero();
					displacementStart.Zero();

					UpdateDisplacementControls();

					UpdateCageAndDeform(true, true);
				}
			}
		}

		public void vp_MouseUp(object sender, MouseEventArgs e)
		{
			if (mf.TopVerb != Verb.AFODeform)
				return;

			// Pick mode is not ended on release; it ends on the next left press.
			if (e.Button == MouseButtons.Left && ModificationMode.IsElementOf(EditMode.MovePoint, EditMode.Slide, EditMode.MoveBound))
			{
				EndDisplacingLoop(e.Location);
			}
			else if (e.Button == MouseButtons.Right && ModificationMode == EditMode.DisplaceApex)
			{
				EndDisplacingLoop(e.Location);
			}
		}

		public void vp_MouseMove(object sender, MouseEventArgs e)
		{
			if (mf.TopVerb != Verb.AFODeform)
				return;

			// Hovering hands focus back to the main form's viewport so key presses reach
			// vp_KeyDown, unless a text field has focus.
			if(Form.ActiveForm == this && !this.FocusIsTextInput())
			{
				mf.Activate();
				vp.Focus();
			}

			if (ModificationMode != EditMode.None)
				UpdateDrag(e.Location);
		}

		public void vp_MouseWheel(object sender, MouseEventArgs e)
		{
			if (mf.TopVerb != Verb.AFODeform)
				return;
		}

		public void vp_KeyDown(object sender, KeyEventArgs args)
		{
			if (mf.TopVerb != Verb.AFODeform)
				return;

			// Built once and reused. KeyData must match exactly, modifiers included, and Handled
			// is set only on a match.
			var dict = keyDictionary ?? (keyDictionary = new Dictionary<Keys, Action>
			{
				[Keys.Escape] = throngWithMercy,
				[Keys.Delete] = removeSelectedFromCage,
				[Keys.A | Keys.Control] = addBorderToCage,
				[Keys.R] = triggerRigidity,
				[Keys.Space | Keys.Shift | Keys.MButton | Keys.RButton] = registerControlPoint,
				[Keys.Back | Keys.Space | Keys.Shift] = deleteLastCtrlPt,
				[Keys.Space | Keys.Shift | Keys.MButton | Keys.LButton] = pickNextPointto,
				[Keys.Space | Keys.Shift | Keys.MButton | Keys.LButton | Keys.RButton] = discardActivePicking
			});

			if (dict.TryGetValue(args.KeyData, out var action))
			{
				args.Handled = true;
				action();
			}
		}

		/// <summary>
		/// pts and coords are parallel arrays. index, hitPoint, inside and locus are passed by ref
		/// and carry over from one point's projection to the next.
		/// </summary>
		void slideCoordinates(PointNode[] pts, Point3D[] coords, Plane plane)
		{
			// Points are projected onto the cage against the plane's Z axis, and hits are
			// unwrapped back into model space.
			var direction = -1*plane.AxisZ;
			int index = default;
			Point3D hitPoint = default;
			bool inside = default;
			Locus locus = default;
			for (int i = 0; i < pts.Length; i++)
			{
				var pn      = pts[i];
				var coord   = coords[i];
				var slidCoord = cage.Project3D(coord, direction, ref index, ref hitPoint, ref inside, ref locus);
				if (slidCoord != null)
					pn.Position = tubeWrapping.UnwrapVertex(slidCoord);
				else
				{  // if the resulting slided coordinate is null (editing outside the range of the textured surf), then just move in the local tangent plane
					var proj    = plane.PointAt(plane.Project(coord));
					var mapped  = tubeWrapping.UnwrapVertex(proj);
					pn.Position = mapped;
				}
			}
		}
	}
}
