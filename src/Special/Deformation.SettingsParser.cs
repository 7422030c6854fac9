/*
 * Holds the helper types nested in Deformation: routines that walk Tokens with the shared index
 * DrnlcePRYK and build parse errors, small state holders for adding or removing viewport entities,
 * starting an edit, timing laps and applying a deformation, and the Variants enum. SkipTo and
 * SkipBlock advance DrnlcePRYK in place, so the next read of Tokens continues where they stop,
 * while BuildErrorMessage only reads Tokens around a given index. BeginEditState.Initialize moves
 * host, viewport, callback and workpiece into the owning form before loading the preset.
 * DeformContext.ApplyDeformation either rewrites mesh vertices directly or hands the weights to
 * the host's shrinkwrap fitting.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;

using QuaviRio.Utility;
using QuaviRio.Modification;
using Curve = devDept.Eyeshot.Entities.Curve;
using Line = devDept.Eyeshot.Entities.Line;

using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra.Double;

using Couples;
using Duos;

namespace QuaviRio.Special
{
    public partial class Deformation : Form, IModifierAgent, ISpecialForm
    {
        private sealed partial class SettingsParser
        {
            internal void SkipTo(string label)
            {
                Console.WriteLine(global::StringTable.StringTable.FWl1mr5TH8(34386), label);
                string terminator = global::StringTable.StringTable.FWl1mr5TH8(4698);
                // Leaves DrnlcePRYK one past the first matching token, so the terminator itself is
                // consumed; if none follows, the index runs past the end of Tokens and the
                // indexing throws.
                while (Tokens[DrnlcePRYK++] != terminator)
                {
                }
            }

            internal void SkipBlock(string label)
            {
                Console.WriteLine(global::StringTable.StringTable.FWl1mr5TH8(34492), label);
                // Depth -1 means no opening token has been seen yet, so any tokens before the
                // first opener are skipped without counting.
                int depth = -1;
                while (depth != 0)
                {
                    string token = Tokens[DrnlcePRYK++];
                    if (token == global::StringTable.StringTable.FWl1mr5TH8(21974))
                    {
                        // The first opener jumps straight from -1 to 1; later ones nest one level
                        // deeper.
                        depth = depth == -1 ? 1 : depth + 1;
                    }
                    else if (token == global::StringTable.StringTable.FWl1mr5TH8(13048))
                    {
                        // A closing token before any opener is treated as malformed input.
                        if (depth == -1)
                            throw new InvalidOperationException();
                        depth--;
                    }
                }
                // Also skips any run of the same token SkipTo stops at. For example, with opener
                // O, closer C and that token T, the input a O b O c C C T T x moves depth -1, 1,
                // 2, 1, 0, stops after the second C, then skips both T and leaves DrnlcePRYK at x.
                while (Tokens[DrnlcePRYK] == global::StringTable.StringTable.FWl1mr5TH8(4698))
                    DrnlcePRYK++;
            }

            internal string DescribePosition()
            {
                return string.Format(global::StringTable.StringTable.FWl1mr5TH8(34616), LineNumber, DrnlcePRYK);
            }

            internal FormatException CreateError(int index, string[] expected)
            {
                return BuildErrorMessage(index, false, expected);
            }

            internal FormatException CreateDetailedError(int index, string[] expected)
            {
                return BuildErrorMessage(index, true, expected);
            }

            /// <summary>
            /// Builds one message from the position, the offending token, the expected alternatives
            /// and a window of up to five tokens on each side, with a caret line under the token at
            /// index. An index outside Tokens throws when it is first read.
            /// </summary>
            internal FormatException BuildErrorMessage(int index, bool detailed, string[] expected)
            {
                int tokenCount = Tokens.Length;
                int span = 5;
                var message = new StringBuilder(512);
                message.Append(DescribePosition());
                message.AppendFormat(global::StringTable.StringTable.FWl1mr5TH8(34720), Tokens[index]);

                for (int e = 0; e < expected.Length; e++)
                {
                    // The last expected entry gets a different separator from the ones before it;
                    // an empty expected array adds nothing here.
                    message.Append(e < expected.Length - 1
                        ? global::StringTable.StringTable.FWl1mr5TH8(34796)
                        : global::StringTable.StringTable.FWl1mr5TH8(34784));
                    // detailed only switches the format string used for each expected entry.
                    message.AppendFormat(detailed
                        ? global::StringTable.StringTable.FWl1mr5TH8(34814)
                        : global::StringTable.StringTable.FWl1mr5TH8(34804), expected[e]);
                }

                message.Append(global::StringTable.StringTable.FWl1mr5TH8(34828));
                // lineStart marks where the token snippet begins, so the caret padding can be
                // measured from it.
                int lineStart = message.Length;
                message.Append(global::StringTable.StringTable.FWl1mr5TH8(34838));
                int caret = lineStart;

                // The window is clamped to the array. For example, index 2 with 20 tokens gives
                // first 0 and last 7: no leading marker, and a trailing marker because 7 < 19.
                int first = Math.Max(index - span, 0);
                int last = Math.Min(index + span, tokenCount - 1);
                if (first > 0)
                    message.Append(global::StringTable.StringTable.FWl1mr5TH8(34850));
                for (int t = first; t <= last; t++)
                {
                    message.Append(Tokens[t]);
                    if (t == index)
                        caret = message.Length - 1;
                }
                if (last < tokenCount - 1)
                    message.Append(global::StringTable.StringTable.FWl1mr5TH8(34850));

                message.AppendLine();
                // Pads with as many spaces as characters were appended since lineStart, so the
                // caret lines up when the snippet is shown from column zero.
                message.Append(' ', caret - lineStart).Append('^').AppendLine();
                return new FormatException(message.ToString());
            }
        }

        [Serializable]
        private sealed class DelegateCache
        {
            /// <summary>
            /// Each static field has the delegate shape of one of the instance methods below.
            /// </summary>
            public static readonly DelegateCache Instance = new DelegateCache();
            public static Func<string, string> TrimFunc;
            public static Func<string, bool> NonEmptyFilter;
            public static Func<Joint, bool> EdgeFilter;
            public static Func<Joint, Couple<Joint, EdgeNode>> EdgePairSelector;
            public static Func<Duo<Couple<Joint, EdgeNode>, double>, double> WeightSelector;
            public static Func<Duo<Couple<Joint, EdgeNode>, double>, Joint> JointSelector;
            public static Func<Joint, Point3D> PositionSelector;
            public static Func<double?, double> ScaleFunc;

            internal string Trim(string text)
            {
                return text.Trim();
            }

            internal bool IsNotEmpty(string text)
            {
                // Only the exact empty string fails, so whitespace-only text passes unless it was
                // trimmed first.
                return text != "";
            }

            internal string TrimToken(string text) => Trim(text);

            internal bool IsToken(string text) => IsNotEmpty(text);

            internal string Identity(string text)
            {
                return text;
            }

            internal bool HasEdgeData(Joint joint)
            {
                // Filters joints before ToEdgePair, whose cast throws for any joint whose
                // EntityData is not an EdgeNode.
                return joint.EntityData is EdgeNode;
            }

            internal Couple<Joint, EdgeNode> ToEdgePair(Joint joint)
            {
                return new Couple<Joint, EdgeNode>(joint, (EdgeNode)joint.EntityData);
            }

            internal double GetWeight(Duo<Couple<Joint, EdgeNode>, double> entry)
            {
                return entry.Second;
            }

            internal Joint GetJoint(Duo<Couple<Joint, EdgeNode>, double> entry)
            {
                // The joint sits inside the Couple held as the entry's First.
                return entry.First.First;
            }

            internal Point3D GetPosition(Joint joint)
            {
                return joint.Position;
            }

            internal double ScaleToUnit(double? value)
            {
                // A null input gives 0; for example, 25 gives 2.5.
                return (value / 10d) ?? 0d;
            }
        }

        private sealed class AddEntityAction
        {
            public Deformation Owner;
            public Entity TargetEntity;

            internal void AddToViewport()
            {
                // Puts the entity on the owner's own layer, named by layerName.
                Owner.Viewport.Entities.Add(TargetEntity, Owner.layerName);
            }
        }

        private sealed class EntityRemovalContext
        {
            public Deformation Owner;
            public Entity TargetEntity;

            internal bool RemoveFromViewport()
            {
                // Returns the result of Remove, so callers can tell whether the entity was
                // present.
                return Owner.Viewport.Entities.Remove(TargetEntity);
            }
        }

        private sealed class BeginEditState
        {
            public Deformation Owner;
            public IModifierCallback Callback;
            public WorkPiece Workpiece;
            public MainForm HostForm;
            public string PresetString;

            /// <summary>
            /// Copies the edit's host, viewport, callback and workpiece into the owner before any
            /// of the owner's own setup runs, and loads the preset string last, after all of that
            /// state is in place.
            /// </summary>
            internal void Initialize()
            {
                Owner.HostForm = HostForm;
                Owner.Viewport = HostForm.Viewport;
                Owner.callback = Callback;
                Owner.EnsureLayer();
                Owner.layer.Visible = true;
                // Adds the apex only when it is not already present, so repeated edits do not add
                // it twice.
                if (!Owner.Viewport.Entities.Contains(Owner.Apex))
                    Owner.AddToViewport(Owner.Apex);
                Owner.layer.Visible = true;

                Owner.presetPicker.TextBoxText = Callback.Description ?? "";
                Owner.Piece = Workpiece;
                // Keeps the result of Mesh.cc() as OriginalMesh and clears topology, so nothing
                // from an earlier workpiece carries over.
                Owner.OriginalMesh = Owner.Piece.Mesh.cc();
                Owner.topology = null;

                // Only the Shrinkwrap variant takes its starting data, weights and target weight
                // from the host.
                if (Owner.variant == Variants.Shrinkwrap)
                {
                    Owner.rswData = Owner.GetShrinkwrapData().cc();
                    Owner.displacementValues = HostForm.Pfd.RswMetaWeights;
                    Owner.displacementScale = HostForm.Pfd.RswTargetWeight;
                }

                Owner.LoadPresetString(PresetString);
            }

            internal void ShowAndRefresh()
            {
                Owner.Show(HostForm);
                HostForm.UpdateViewport(null, false, null);
            }
        }

        private sealed class ProfileTimer
        {
            public long LastTicks;
            public Stopwatch Timer;
            public int BaseIndex;

            internal void SaveTicks()
            {
                LastTicks = Timer.ElapsedTicks;
            }

            /// <summary>
            /// The timer is stopped while the line is printed, so console time is not counted. For
            /// example, LastTicks 1000 and ElapsedTicks 5000 print 4000 ticks converted to
            /// milliseconds with TickTime_ms.
            /// </summary>
            internal void LogLap(string label)
            {
                Timer.Stop();
                Console.WriteLine(global::StringTable.StringTable.FWl1mr5TH8(34864), label,
                    (Timer.ElapsedTicks - LastTicks) * QuaviRio.Utility.Constants.TickTime_ms);
                SaveTicks();
                Timer.Start();
            }

            internal void LogTotal()
            {
                // The timer is left stopped after the total is printed.
                Timer.Stop();
                Console.WriteLine(global::StringTable.StringTable.FWl1mr5TH8(34920),
                    Timer.ElapsedTicks * QuaviRio.Utility.Constants.TickTime_ms);
            }
        }

        private sealed class OffsetCalculator
        {
            public double Step;
            public ProfileTimer Context;

            internal double ComputeOffset(int index)
            {
                // For example, BaseIndex 3, Step 0.5 and index 7 give 2.0; indices below BaseIndex
                // give negative offsets.
                return (index - Context.BaseIndex) * Step;
            }
        }

        private sealed class CurveLiftContext
        {
            public double Intercept;
            public double Slope;

            internal double Evaluate(double x)
            {
                // For example, intercept 2 and slope 0.5 give 4 at x = 4.
                return Intercept + Slope * x;
            }
        }

        private sealed class DeformContext
        {
            public Stopwatch Timer;
            public long LastTicks;
            public Vector3D Offset;
            public double?[] Weights;
            public Deformation Owner;
            public double[] MetaWeights2;
            public Point3D[] Vertices;
            public Point3D[] OriginalVertices;
            public Point3D[] TargetVertices;
            public Mesh TargetMesh;

            internal void LogLap(string label)
            {
                Timer.Stop();
                Console.WriteLine(global::StringTable.StringTable.FWl1mr5TH8(34980), label,
                    (Timer.ElapsedTicks - LastTicks) * QuaviRio.Utility.Constants.TickTime_ms);
                LastTicks = Timer.ElapsedTicks;
                Timer.Start();
            }

            internal void LogTotal()
            {
                Timer.Stop();
                Console.WriteLine(global::StringTable.StringTable.FWl1mr5TH8(35028),
                    Timer.ElapsedTicks * QuaviRio.Utility.Constants.TickTime_ms);
            }

            internal Point3D RelativeTo(Point3D point)
            {
                return point - Offset;
            }

            internal bool HasWeightAt(int index)
            {
                return Weights[index].HasValue;
            }

            internal void ApplyDeformation()
            {
                // The control value is a percentage; for example, 50 gives 0.5.
                double amount = (double)Owner.offsetUpDown.Value / 100d;

                // The vertices are rewritten directly only when the callback belongs to this
                // workpiece's modifier stack; otherwise the values go to the host's shrinkwrap
                // fitting.
                if (Owner.callback.Owner != null && ReferenceEquals(Owner.callback.Owner, Owner.Piece.ModifierStack))
                {
                    for (int i = 0; i < Vertices.Length; i++)
                    {
                        // Moves each vertex from its original toward its target by amount times
                        // its own weight. For example, original (0,0,0), target (10,0,0), amount
                        // 0.5 and weight 0.4 give (2,0,0). A zero weight keeps the original point.
                        // All four arrays must be at least as long as Vertices.
                        if (MetaWeights2[i] != 0d)
                            Vertices[i] = OriginalVertices[i] + (TargetVertices[i] - OriginalVertices[i]) * amount * MetaWeights2[i];
                        else
                            Vertices[i] = OriginalVertices[i].cc();
                    }
                    // Assigns the whole array at once, after every vertex has been computed.
                    TargetMesh.Vertices = Vertices;
                    return;
                }

                // Fitting path: stores the same amount and weights on the shrinkwrap data and on
                // the host's Pfd, then calls FadeFitting.
                Owner.GetShrinkwrapData().TargetWeight = amount;
                Owner.GetShrinkwrapData().MetaWeights = MetaWeights2;
                Owner.HostForm.Pfd.RswTargetWeight = (double)Owner.offsetUpDown.Value / 100d;
                Owner.HostForm.Pfd.RswMetaWeights = MetaWeights2;
                Owner.HostForm.FadeFitting();
            }

            internal void RefreshViewport()
            {
                Owner.HostForm.UpdateViewport(null, false, null);
            }
        }

        private struct PointWriterState
        {
            public StringWriter Writer;
        }

        private struct DragState
        {
            public string Label;
            public Deformation Owner;
            public Point3D Origin;
            public Point3D StartPoint;
            public Point3D EndPoint;
            public bool IsSelected;
        }

        public enum Variants
        {
            /// <summary>
            /// Shrinkwrap selects the branch in BeginEditState.Initialize that loads data from the
            /// host.
            /// </summary>
            Displacement, Shrinkwrap
        }

        private struct AnchorState
        {
            public Point3D Anchor;
        }
    }
}
