/*
 * Turns viewport drags, mouse clicks and side-panel edits into changes of node positions, profile
 * U values or the displacement vector, and then calls UpdateCageAndDeform to rebuild the result.
 * OnMouseMove branches on ModificationMode. Each drag step builds its transform from
 * ReferencePositions or ReferenceU, not from the current values, so every mouse move replaces the
 * previous step instead of adding to it. OnMouseUp and CancelModification set the mode back to
 * Nothing first. They then either commit with a full domain and cage recalculation or restore the
 * reference values. The Silenced flag, kept as a stack by SetSilent and PopSilent, stops control
 * handlers from reacting while code writes to those controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using QuaviRio.Modification;
using QuaviRio.Utility;
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using static System.Math;
using Point = System.Drawing.Point;
using StringStore = QuaviRio.StringTables.StringLookup;

namespace QuaviRio.Special
{
    public partial class AFODeformation : Form, IModifierAgent
    {
        #region Methods

        #region User Methods

        #region Event Handling

        #region VP

        /// <summary>
        /// During a drag, each branch updates with calculateDomainAndCage false so that moves stay
        /// light, and the full recalculation comes on mouse-up. The displacement branch is the
        /// exception: it recalculates fully but does not render.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        void OnMouseMove( Point p )
        {
            if ( ModificationMode == ModificationModes.Deform )
            {
                var plane = this.PerpendicularPlane;
                // The nodes are snapshotted into an array so that index i of the optimal array
                // matches edgeNodes[i] when SetWrappedPositions pairs them.
                var edgeNodes = EdgeNodes.ToArray();

                Point3D screenPoint;
                // If the screen ray misses the plane, the method returns and the nodes keep their
                // last positions.
                if ( vp.ScreenToPlane( p, plane, out screenPoint ) == false )
                    return;

                double angle = 0;
                // The angle is measured inside the plane from MouseDownPoint to the current hit
                // point. If it cannot be measured, the move is ignored.
                if ( plane.GetAngleBetween( MouseDownPoint, screenPoint, ref angle ) == false )
                    return;

                // The rotation turns about the plane's normal through its origin, so edge nodes
                // swing around that origin.
                var rotation = new Rotation( angle, plane.AxisZ, plane.Origin );

                if ( WrappedMode == true )
                {
                    var optimal = new Point3D[edgeNodes.Length];
                    for ( var i = 0; i < edgeNodes.Length; ++i )
                    {
                        var n = edgeNodes[i];

                        var reference = this.ReferencePositions[n];
                        // ShrinkwrapInY can return null. In that case WrapVertex receives the
                        // reference position with Y set to 30.
                        var v = Shrinkwrap.ShrinkwrapInY( reference );

                        var optim = TubeWrapping.WrapVertex( v ?? reference.With( y: 30 ) );
                        optimal[i] = optim;
                    }

                    // In wrapped mode the rotation is applied after wrapping, so it acts on the
                    // wrapped positions.
                    var outvertices = optimal.Select( v => rotation * v ).ToArray();

                    SetWrappedPositions( edgeNodes, outvertices, plane );
                }
                else
                {
                    // In unwrapped mode the reference positions are rotated directly.
                    foreach ( var node in edgeNodes )
                        node.Position = rotation * this.ReferencePositions[node];
                }

                UpdateCageAndDeform( calculateDomainAndCage: false, renderAfterUpdate: true );
                return;
            }
            else if ( ModificationMode == ModificationModes.Scale )
            {
                Point3D point;
                Vector3D normal;
                // In wrapped mode both the press point and the current pick on WrappedEntity are
                // unwrapped, and their difference with Y zeroed becomes the offset. The variable
                // named normal holds this offset.
                if ( WrappedMode == true )
                {
                    if ( this.mf.PointOnEntity( this.WrappedEntity, p, out point, out normal ) == false )
                        return;

                    var a = this.TubeWrapping.UnwrapVertex( this.MouseDownPoint );
                    var b = this.TubeWrapping.UnwrapVertex( point );

                    var offset = new Vector3D( a, b ).With( y: 0 );
                    normal = offset;
                }
                else
                {
                    // In unwrapped mode the offset comes from the hit on DragPlane, also with Y
                    // dropped, so scaling only affects X and Z.
                    if ( vp.ScreenToPlane( p, this.DragPlane, out point ) == false )
                        return;

                    var offset = new Vector3D( this.MouseDownPoint, point );
                    normal = offset.With( y: 0 );
                }

                // z1 and x1 start from z3 and x0 and are the only corners moved. z3 to x0 is the
                // reference diagonal.
                var z3 = this.CornerX0Z0;
                var z0 = this.CornerX0Z1;
                var y0 = this.CornerX1Z0;
                var x0 = this.CornerX1Z1;
                var z1 = z3.cc();
                var x1 = x0.cc();

                // Each value is -1 for the 0-side bound, 1 for the 1-side bound and 0 when neither
                // is selected. If both are selected, the 0-side wins.
                var left = this.BoundX0.Selected ? -1 : this.BoundX1.Selected ? 1 : 0;
                var back = this.BoundZ0.Selected ? -1 : this.BoundZ1.Selected ? 1 : 0;

                // Dragging BoundX1 moves the x1 end and dragging BoundX0 moves the z1 end. For
                // example, a reference width d0.X of 100 and normal.X of 20 with left == 1 give
                // d1.X = 120, so the X factor is 1.2.
                if ( left == 1 )
                    x1.X += normal.X;
                else if ( left == -1 )
                    z1.X += normal.X;

                if ( back == 1 )
                    x1.Z += normal.Z;
                else if ( back == -1 )
                    z1.Z += normal.Z;

                var d0 = new Vector3D( z3, x0 );
                var d1 = new Vector3D( z1, x1 );

                // The scale is anchored on the corner opposite the dragged bounds. left < 0 with
                // back < 0 anchors at CornerX1Z1, left < 0 alone at CornerX1Z0, back < 0 alone at
                // CornerX0Z1, and otherwise at CornerX0Z0. Y is never scaled.
                var scale = new Scaling( left < 0 ? back < 0 ? x0 : y0 : back < 0 ? z0 : z3, d1.X / d0.X, 1, d1.Z / d0.Z );

                // Every point node is scaled, not only the selected ones, and always from its
                // reference position.
                foreach ( PointNode node in this.AllPointNodes() )
                    node.Position = scale * this.ReferencePositions[node];

                UpdateCageAndDeform( calculateDomainAndCage: false, renderAfterUpdate: true );
                return;
            }
            else if ( ModificationMode == ModificationModes.MoveNodes )
            {
                // Setting this flag tells OnMouseUp that a real drag happened, so it commits
                // instead of treating the release as a click.
                IsMovingNodes = true;

                if ( this.WrappedMode == true )
                {
                    Point3D W;
                    Vector3D normal;
                    if ( this.mf.PointOnEntity( this.WrappedEntity, p, out W, out normal ) == false )
                        return;

                    // The translation is taken in unwrapped coordinates with Y zeroed, from the
                    // press point to the current pick.
                    var translation = new Vector3D( this.TubeWrapping.UnwrapVertex( this.MouseDownPoint ), this.TubeWrapping.UnwrapVertex( W ) ).With( y: 0 );

                    var pieces = this.SelectedNodes.Cast<PointNode>().ToArray();
                    var optimals = new Point3D[pieces.Length];
                    for ( var i = 0; i < pieces.Length; ++i )
                    {
                        var n = pieces[i];
                        var piece = this.ReferencePositions[n];
                        var v = Shrinkwrap.ShrinkwrapInY( piece );

                        var optim = TubeWrapping.WrapVertex( v ?? piece.With( y: 30 ) );
                        optimals[i] = optim;
                    }

                    Point3D center;
                    // With the apex joint selected, the frame is anchored at the apex reference
                    // position. Otherwise it uses the unwrapped centroid of the wrapped targets.
                    // Aggregate without a seed needs at least one selected point node.
                    if ( this.ApexJoint.Selected == true )
                        center = this.ReferencePositions[this.ApexNode];
                    else
                    {
                        center = this.TubeWrapping.UnwrapVertex( optimals.Aggregate( func: ( sum, v ) => sum + v ) / optimals.Length );
                    }

                    Point3D origin0, origin1;
                    Vector3D direction0, direction1;
                    this.GetSurfaceFrame( center, out origin0, out direction0 );
                    var other = center + translation;
                    // X of the target centre is taken mod 360, as GetSortedEdgeNodes does for the
                    // apex, before its surface frame is read.
                    other.X = Utils.mod( other.X, 360 );
                    this.GetSurfaceFrame( other, out origin1, out direction1 );

                    var plane0 = this.CreateFramePlane( origin0, direction0 );
                    var plane1 = this.CreateFramePlane( origin1, direction1 );

                    // Align3D maps the frame at the start centre onto the frame at the target
                    // centre. This carries the selected nodes along the surface, and their
                    // orientation follows the surface.
                    var align = new Align3D( plane0, plane1 );

                    var unwrapped = optimals.Select( v => align * v ).ToArray();

                    SetWrappedPositions( pieces, unwrapped, plane1 );
                }
                else
                {
                    Point3D point;
                    if ( vp.ScreenToPlane( p, this.DragPlane, out point ) == false )
                        return;

                    var normal = new Vector3D( this.MouseDownPoint, point );

                    var unwrapPlane = devDept.Geometry.Plane.XZ;
                    // The offset is projected onto the XZ plane and turned back into a 3D vector,
                    // which drops the Y component. For example, an offset of (5, 3, -2) becomes
                    // (5, 0, -2).
                    var unwrapNormal = unwrapPlane.PointAt( unwrapPlane.Project( Point3D.Origin + normal ) ).ToVector3D();

                    // OfType skips selected nodes that are not PointNodes, such as profile nodes.
                    foreach ( var piece in this.SelectedNodes.OfType<PointNode>() )
                        piece.Position = this.ReferencePositions[piece] + unwrapNormal;
                }

                UpdateCageAndDeform( calculateDomainAndCage: false, renderAfterUpdate: true );
                return;
            }
            else if ( ModificationMode == ModificationModes.SlideProfileNodes )
            {
                IsMovingNodes = true;

                if ( WrappedMode == true )
                {
                    Point3D point;
                    if ( this.mf.vp.ScreenToPlane( p, this.ApexPlane, out point ) == false )
                        return;

                    // The direction from the apex plane origin to the press point is normalized. A
                    // press exactly on the origin falls back to the plane's X axis, because a zero
                    // vector cannot be normalized.
                    var normal = new Vector3D( this.ApexPlane.Origin, this.MouseDownPoint );

                    if ( !normal.IsZero )
                    {
                        normal.Normalize();
                    }
                    else
                    {
                        normal = this.ApexPlane.AxisX;
                    }

                    var offset = new Vector3D( this.MouseDownPoint, point );
                    // f is the drag offset projected on that direction, negated and divided by
                    // RadiusZ. For example, a direction of (1,0,0), an offset of (-10,0,0) and
                    // RadiusZ 50 give f = 0.2, so a U of 0.5 becomes 0.7. Clamping keeps U within
                    // 0 to 1.
                    var f = -1 * ( normal * offset ) / RadiusZ;

                    foreach ( var node in this.SelectedNodes.OfType<ProfileNode>() )
                    {
                        var referenceU = this.ReferenceU[node];
                        node.U = Utils.Clamp( referenceU + f, 0, 1 );
                    }
                }
                else
                {
                    Point3D point;
                    if ( this.mf.vp.ScreenToPlane( p, this.ApexPlane, out point ) == false )
                        return;

                    var normal = new Vector3D( this.ApexPlane.Origin, this.MouseDownPoint );

                    if ( !normal.IsZero )
                    {
                        normal.Normalize();
                    }
                    else
                    {
                        normal = this.ApexPlane.AxisX;
                    }

                    var offset = new Vector3D( this.MouseDownPoint, point );
                    var f = -1 * ( normal * offset ) / RadiusZ;

                    foreach ( var node in this.SelectedNodes.OfType<ProfileNode>() )
                    {
                        var referenceU = this.ReferenceU[node];
                        node.U = Utils.Clamp( referenceU + f, 0, 1 );
                    }
                }

                UpdateCageAndDeform( calculateDomainAndCage: false, renderAfterUpdate: true );
                return;
            }
            else if ( ModificationMode == ModificationModes.UpdateDisplacementVector )
            {
                Point3D point;
                if ( vp.ScreenToPlane( p, this.ApexPlane, out point ) == false )
                    return;

                // The new vector is the starting displacement plus the offset from
                // DisplacementOrigin to the hit point. Axes whose checkbox is cleared are then
                // forced to zero.
                DisplacementVector = new Vector3D( this.DisplacementOrigin, point ) + this.DisplacementStart;
                if ( this.ChkX.Checked == false )
                    DisplacementVector.X = 0;
                if ( this.ChkY.Checked == false )
                    DisplacementVector.Y = 0;
                if ( this.ChkZ.Checked == false )
                    DisplacementVector.Z = 0;

                // The spinners are written under SetSilent, so their ValueChanged handlers do not
                // feed the value back into UpdateDisplacementVector.
                UpdateDisplacementControls();
                UpdateCageAndDeform( calculateDomainAndCage: true, renderAfterUpdate: false );
            }
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        void OnMouseUp( Point p )
        {
            // The mode is reset before anything else, so OnMouseMove does nothing after release.
            var oldModeratorState = ModificationMode;
            ModificationMode = ModificationModes.Nothing;

            var moveNodes = ModifierKeys.Has( Keys.Shift );

            if ( oldModeratorState == ModificationModes.Scale )
            {
                this.DeselectBounds();
                UpdateCageAndDeform( calculateDomainAndCage: true, renderAfterUpdate: true );
            }
            else if ( oldModeratorState.IsElementOf( ModificationModes.MoveNodes, ModificationModes.SlideProfileNodes ) )
            {
                // For node drags and clicks, zoom is switched back on.
                this.vp.Zoom.Enabled = true;

                // If a drag happened, the result is committed. A plain click instead selects the
                // node under the cursor or clears the selection. Nothing happens when Shift is
                // held or PressedMouseL is set.
                if ( this.IsMovingNodes == true )
                {
                    UpdateCageAndDeform( calculateDomainAndCage: true, renderAfterUpdate: true );
                }
                else
                {
                    if ( !moveNodes && !this.PressedMouseL )
                    {
                        Node node;
                        if ( this.TryGetNodeUnderCursor( p, out node ) == true )
                            this.SelectNode( node, false, true );
                        else
                            this.ClearSelection();
                    }
                }
            }
            else if ( oldModeratorState == ModificationModes.Deform )
                UpdateCageAndDeform( calculateDomainAndCage: true, renderAfterUpdate: true );
        }


        /// <summary>
        /// Undoes the active drag by writing the stored references back. Deform and Scale restore
        /// every point node, MoveNodes restores only the selected point nodes, and
        /// SlideProfileNodes restores U. The other modes only get the final full update.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        void CancelModification()
        {
            var oldModeratorState = ModificationMode;
            ModificationMode = ModificationModes.Nothing;

            if ( oldModeratorState == ModificationModes.Deform )
            {
                foreach ( PointNode node in this.AllPointNodes() )
                    node.Position = this.ReferencePositions[node];
            }

            else if ( oldModeratorState == ModificationModes.Scale )
            {
                this.DeselectBounds();
                foreach ( PointNode node in this.AllPointNodes() )
                    node.Position = this.ReferencePositions[node];
            }

            else if ( oldModeratorState == ModificationModes.MoveNodes )
            {
                foreach ( var node in this.SelectedNodes.OfType<PointNode>() )
                    node.Position = this.ReferencePositions[node];
            }

            else if ( oldModeratorState == ModificationModes.SlideProfileNodes )
            {
                foreach ( var node in this.SelectedNodes.OfType<ProfileNode>() )
                    node.U = this.ReferenceU[node];
            }

            UpdateCageAndDeform( calculateDomainAndCage: true, renderAfterUpdate: true );
        }


        /// <summary>
        /// Matches KeyData exactly, so Enter with a modifier such as Shift is not suppressed.
        /// Keys.Enter and Keys.Return have the same value.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        void TextBox_KeyDown( object sender, KeyEventArgs e )
        {
            if ( e.KeyData == Keys.Enter || e.KeyData == Keys.Return )
            {
                e.SuppressKeyPress = true;
                e.Handled = true;
            }
        }

        #endregion


        #region Panels

        #region UpdateDisplacementVectorPanel

        string DisplacementText
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get
            {
                // The text uses invariant culture, so the decimal separator does not depend on the
                // user's locale. The arguments are the three spinner values followed by the three
                // vector components.
                return string.Format( CultureInfo.InvariantCulture, StringStore.Get( 28540 ), this.NudX.Value, this.NudY.Value, this.NudZ.Value, this.DisplacementVector.X, this.DisplacementVector.Y, this.DisplacementVector.Z );
            }
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        void NudXYZ_ValueChanged( object sender, EventArgs e )
        {
            if ( Silenced == true )
                return;

            UpdateDisplacementVector();
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        void CheckBoxXYZ_CheckedChanged( object sender, EventArgs e )
        {
            // Spinner enabling runs before the Silenced check, so the spinners track the
            // checkboxes even during silenced updates.
            this.NudX.Enabled = this.ChkX.Checked;
            this.NudY.Enabled = this.ChkY.Checked;
            this.NudZ.Enabled = this.ChkZ.Checked;

            if ( Silenced == true )
                return;

            UpdateDisplacementVector();
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        void BtnMirror2_Click( object sender, EventArgs e )
        {
            // Only X is negated, which matches the mirror across the YZ plane applied to the
            // nodes.
            this.DisplacementVector.X *= -1;

            UpdateDisplacementControls();

            // The selection is cleared before the node positions change.
            ClearSelection();
            Mirror( new Mirror( devDept.Geometry.Plane.YZ ) );
            UpdateCageAndDeform( calculateDomainAndCage: true, renderAfterUpdate: true );
        }

        #endregion


        #region MoveNodesPanel

        [MethodImpl( MethodImplOptions.NoInlining )]
        void TxtXLocation_ValueChanged( object sender, EventArgs e )
        {
            if ( Silenced == true )
                return;

            // Here only Deform and a viewport refresh run, not UpdateCageAndDeform.
            Deform();
            mf.UpdateViewport( null, false, null );
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        void UdAngleLocation_ValueChanged( object sender, EventArgs e )
        {
            // AngleCache is cleared even when silenced, so a cached angle never outlives a change
            // of the angle value.
            this.AngleCache = null;

            if ( Silenced == true )
                return;

            Deform();
            mf.UpdateViewport( null, false, null );
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        void UdAngleLocation_Leave( object sender, EventArgs e )
        {
            if ( Silenced == true )
                return;

            Deform();
            mf.UpdateViewport( null, false, null );
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        void UdHeightLocation_ValueChanged( object sender, EventArgs e )
        {
            if ( Silenced == true )
                return;

            UpdateCageAndDeform( calculateDomainAndCage: true, renderAfterUpdate: true );
        }

        #endregion

        #endregion


        #region Offset Adjustment Buttons

        [MethodImpl( MethodImplOptions.NoInlining )]
        void BtnConfirm_Click( object sender, EventArgs e )
        {
            // While a text input has focus, the click moves focus to txtVarOffset and returns
            // without confirming.
            if ( this.FocusIsTextInput() )
            {
                txtVarOffset.Focus();
                return;
            }

            GetCurrentState().ConfirmEdit();
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        void BtnCancel_Click( object sender, EventArgs e )
        {
            // Likewise, with a text input focused, the click only moves focus to TrimBox and does
            // not cancel.
            if ( this.FocusIsTextInput() )
            {
                TrimBox.Focus();
                return;
            }

            GetCurrentState().CancelEdit();
        }

        #endregion


        #region Other

        /// <summary>
        /// Saves the previous flag before setting the new one. Every call must be paired with
        /// PopSilent. For example, starting from false, SetSilent(true) twice followed by two pops
        /// gives true and then false again.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public void SetSilent( bool value )
        {
            SilentBackup.Push( this.Silenced );
            Silenced = value;
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        public void PopSilent()
        {
            Silenced = SilentBackup.Pop();
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        public void UpdateDisplacementControls()
        {
            SetSilent( true );

            // Casting a double outside the decimal range throws OverflowException. Setting a
            // NumericUpDown value outside its Minimum and Maximum throws
            // ArgumentOutOfRangeException.
            this.NudX.Value = ( (decimal)this.DisplacementVector.X ).Normalize();
            this.NudY.Value = ( (decimal)this.DisplacementVector.Y ).Normalize();
            this.NudZ.Value = ( (decimal)this.DisplacementVector.Z ).Normalize();

            this.NudX.Refresh();
            this.NudY.Refresh();
            this.NudZ.Refresh();

            PopSilent();
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        public void UpdateDisplacementVector()
        {
            // Unchecked axes become zero whatever their spinner shows. The update is skipped while
            // silenced.
            this.DisplacementVector.X = (double)( this.ChkX.Checked ? this.NudX.Value : 0.0M );
            this.DisplacementVector.Y = (double)( this.ChkY.Checked ? this.NudY.Value : 0.0M );
            this.DisplacementVector.Z = (double)( this.ChkZ.Checked ? this.NudZ.Value : 0.0M );

            if ( Silenced == false )
                UpdateCageAndDeform( calculateDomainAndCage: true, renderAfterUpdate: false );
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        public void SetInsoleAlpha( int value )
        {
            // Keeps the mesh's RGB and replaces only the alpha. Color.FromArgb throws for values
            // outside 0 to 255. The mesh is also made unselectable.
            Piece.Mesh.Color = Color.FromArgb( value, Piece.Mesh.Color );
            Piece.Mesh.Selectable = false;
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        public static double GetAngle( Point3D p )
        {
            // Atan2(X, Z) measures the angle from +Z toward +X, and negatives are shifted into the
            // range 0 to 2π. For example, (1,0,0) gives π/2, (0,0,-1) gives π, and (-1,0,0) gives
            // 3π/2.
            var angle = Atan2( p.X, p.Z );
            if ( angle < 0 )
                angle += 2 * PI;

            return angle;
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        public static PointRGB[] ColorVertices( Point3D[] V, Color[] C )
        {
            // C must have at least as many entries as V. Colour i goes to vertex i.
            var pointsRGB = new PointRGB[V.Length];
            foreach ( var (v, i) in V.WithIndex() )
                pointsRGB[i] = new PointRGB( v.X, v.Y, v.Z, C[i] );

            return pointsRGB;
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        EdgeNode CreateEdgeNode( Point3D a )
        {
            // A null point is replaced by a new Point3D before the local CreateJoint captures it,
            // so all three joints are built at the same location.
            a = ( a ?? new Point3D() );

            var apex = CreateJoint( EdgeColor );
            var node = new EdgeNode( a );

            // The node is added to EdgeNodes before its joints are linked.
            EdgeNodes.Add( node );

            SetEntityData( node, apex );

            // Children 0 and 1 get the MidColorE and MidColorA joints.
            SetEntityData( node.Children[0], CreateJoint( MidColorE ) );
            SetEntityData( node.Children[1], CreateJoint( MidColorA ) );

            this.ChangeJointSize( node.Joint, 1, true );
            foreach ( var child in node.Children )
                this.ChangeJointSize( child.Joint, 1, true );

            return node;

            Joint CreateJoint( Color color )
            {
                return new Joint( a.X, a.Y, a.Z, color );
            }
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        void Mirror( Transformation t )
        {
            // The mirror is applied to the current positions, not to ReferencePositions.
            foreach ( PointNode node in this.AllPointNodes() )
                node.Position = t * node.Position;
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        List<EdgeNode> GetSortedEdgeNodes()
        {
            if ( this.WrappedMode == true )
            {
                // This writes the apex X back, reduced mod 360, before it is read.
                this.ApexNode.Position.X = Utils.mod( this.ApexNode.Position.X, 360 );
                var apex = this.ApexNode.Position;
                var start = apex.X - 180;

                // Nodes are ordered by X measured from 180 before the apex, so the apex falls in
                // the middle of the order. For example, with the apex at 90 the start is -90, so a
                // node at 300 maps to 30 and sorts ahead of a node at 80, which maps to 170.
                return EdgeNodes.OrderBy( n => Utils.mod( n.Position.X - start, 360 ) ).ToList();
            }
            else
            {
                var apex = this.ApexNode.Position;

                // In unwrapped mode the nodes are sorted by GetAngle of their offset from the
                // apex, which is their bearing around it in the XZ plane.
                return EdgeNodes.OrderBy( n => GetAngle( n.Position - apex ) ).ToList();
            }
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        void SetEntityData( Node node, Joint joint )
        {
            // The link goes both ways. TryGetNodeUnderCursor follows joint.EntityData back to the
            // node.
            joint.EntityData = node;
            node.Joint = joint;
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        void ClearEntityData( Node node )
        {
            // ActiveNode is cleared so that it cannot point at a node whose joint has been
            // detached.
            if ( node == this.ActiveNode )
                this.ActiveNode = null;

            node.Joint.EntityData = null;
            node.Joint = null;
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        bool TryGetNodeUnderCursor( Point point, out Node otherNode )
        {
            // Returns the first item, in the viewport's own order, that is a Joint carrying a
            // Node. Other items are skipped.
            foreach ( var item in vp.GetAllItemsUnderMouseCursor( point, true ) )
            {
                var joint = item.Item as Joint;
                if ( joint == null )
                    continue;

                var node = joint.EntityData as Node;
                if ( node == null )
                    continue;

                otherNode = node;
                return true;
            }

            otherNode = null;
            return false;
        }

        #endregion
        #endregion
        #endregion
        #endregion
    }
}
