/*
 * Reads a line-based text preset into an AFODeformation form, and also holds small helpers that
 * nudge the deformation cage and build straight or wrapped bounding curves. PresetParser splits
 * each line into tokens and takes the first token as a section name, which must be followed by
 * "+". It then loops over key, "=", value groups, where every value list ends with the token
 * "Ordinates". Landmarks and edge nodes stay on the parser for the caller to read, while option
 * values go straight into the owner's controls and fields. The current line, token array and token
 * index are shared by the Read, Next, Any and AssumeNextIs helpers, which advance them in strict
 * order.
 */
using QuaviRio.Modification;
using QuaviRio.Utility;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace QuaviRio.Special
{
    public partial class AFODeformation : Form, IModifierAgent
    {
        /// <summary>
        /// Shifts the cage by x along X and z along Z, with Y held at zero, then calls
        /// UpdateCageAndDeform with its flag set and a forced rebuild; the translation comes first
        /// so the update runs on the moved cage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void _MoveCage(double x = 0, double z = 0)
        {
            DeformCage(new Translation(x, 0, z));
            UpdateCageAndDeform(setFlag: true, enforceRebuild: true);
        }

        /// <summary>
        /// Up and Down move the cage by nudgeStep along +Z and −Z; Right and Left below do the same
        /// along X.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Up()
        {
            _MoveCage(0, nudgeStep);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Down()
        {
            _MoveCage(0, -nudgeStep);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Right()
        {
            _MoveCage(nudgeStep, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Left()
        {
            _MoveCage(-nudgeStep, 0);
        }

        /// <summary>
        /// Builds a joint at the centre taken from p, passes the fixed arguments 1.5 and 1, and
        /// colours it c; p is passed by ref but is only read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Joint joint(Color c, ref JointInfo p)
        {
            Joint j = new Joint(p.Center, 1.5, 1u);
            j.SetColor(c);
            return j;
        }

        /// <summary>
        /// Returns the stored vertexWeights entry for index; nothing is computed or cached here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        double cachedLength(int index) => vertexWeights[index];

        /// <summary>
        /// Evaluates FalloffCurve at the V coordinate of uvPoint and returns the Y of that point,
        /// so U has no effect on the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        double getCollapse(PointUv uvPoint) => ((Point2D)FalloffCurve.PointAt(uvPoint.V)).Y;

        /// <summary>
        /// In WrappedMode the segment is resampled and every sample is projected, so the curve can
        /// bend; otherwise it is a plain two-point path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Curve makeLine(Point3D from, Point3D to)
        {
            Curve line;
            if (WrappedMode)
            {
                var d = new Vector3D(from, to);
                var l = d.Length;
                // Normalises d unless the ends coincide, which avoids a division by zero.
                if (l != 0) d /= l;
                // One piece per 4 units plus one: a length of 10 gives n = 3, with pieces 10/3
                // long. A zero length keeps d at zero and gives n = 1, so every sample equals
                // from.
                var n = (int)(l / 4) + 1;

                line = new LinearPath
                (
                    Utils.range(n + 1).Select(_ => from + (l / n) * _ * d).ToArray().Select(Orientate).ToArray().Select(Wrap).ToArray()
                ).GetNurbsForm();
            }
            else
                line = new LinearPath(new Point3D[] { from, to }).GetNurbsForm();
            // Both branches end here, so every returned curve carries a new BoundingED as its
            // EntityData.
            line.EntityData = new BoundingED();
            return line;
        }

        /// <summary>
        /// Falls back to the unchanged point when ShrinkwrapInY returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Point3D Orientate(Point3D a) => shrinkwrapper.ShrinkwrapInY(a) ?? a;

        [MethodImpl(MethodImplOptions.NoInlining)]
        Point3D Wrap(Point3D a) => tubeWrapping.WrapVertex(a);

        public partial class PresetParser
        {
            readonly AFODeformation owner;
            /// <summary>
            /// The invariant culture makes doubles parse with '.' as the decimal separator,
            /// whatever the machine locale.
            /// </summary>
            readonly CultureInfo ci;
            readonly StringReader sr;
            /// <summary>
            /// The separators are backslash, colon, semicolon, slash and whitespace. Commas are not
            /// separators, so "1,2" stays one token and list commas must stand apart.
            /// </summary>
            readonly string spacer;
            /// <summary>
            /// Cursor state shared by all helpers: the raw line, section, current key, the token
            /// after the key, the tokens, the token index, and a line counter used in messages.
            /// </summary>
            string line;
            string kind;
            string type;
            string configuration;
            string[] words;
            int word;
            int line_;

            /// <summary>
            /// The owner's ApexNode, taken at construction; an Antagonist Length key writes its W
            /// directly.
            /// </summary>
            readonly ApexNode ApexNode;
            public bool IsRight;
            public Point3D Mtp1, Mtp5, Heel;

            /// <summary>
            /// One EdgeNode per Node line, in file order. EdgePoints gets one point per Offset key
            /// on any Node line, so it lines up with EdgeNodes only when each Node line has exactly
            /// one Offset.
            /// </summary>
            public List<EdgeNode> EdgeNodes;
            public List<Point3D> EdgePoints;
            public Point3D ApexPosition;
            public Vector3D ApexNormal;

            /// <summary>
            /// Only prepares state; nothing is read until Parse is called.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PresetParser(AFODeformation owner, string data)
            {
                ci = CultureInfo.InvariantCulture;
                spacer = @"[\\:;\/\s]";
                EdgeNodes = new List<EdgeNode>();
                EdgePoints = new List<Point3D>();
                this.owner = owner;
                sr = new StringReader(data);
                ApexNode = owner.ApexNode;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Parse()
            {
                // For example, "Antagonist + Length = 2.5 Ordinates" reads the section, the key
                // and "=", then sets ApexNode.W to 2.5, and the loop ends because no tokens are
                // left.
                while (HasNextLine())
                {
                    if (line is "") continue;
                    // Adjacent or edge separators yield empty strings; dropping them makes word
                    // indices count real tokens only.
                    words = Regex.Split(line, spacer).Select(a => a).Where(it => it is not "").ToArray();
                    // Each case consumes key groups until fewer than two tokens remain, then
                    // continue moves on to the next line.
                    switch (kind = Read(AToA, "+"))
                    {
                        case "Common":
                            while (HasNextWord())
                                switch (type)
                                {
                                    case "Mtp1":
                                        pz(); Mtp1 = Point();
                                        break;
                                    case "Mtp5":
                                        pz(); Mtp5 = Point();
                                        break;
                                    case "Heel":
                                        pz(); Heel = Point();
                                        break;
                                    case "Right":
                                        pz(); IsRight = Any(ToBool);
                                        break;
                                    case "Solution-cache":
                                        pz();
                                        owner.solutionModeCaching.Checked = Any(ToBool);
                                        break;
                                    case "Wrapped-deformation":
                                        pz();
                                        owner.wrappedDeformation.Checked = Any(ToBool);
                                        break;
                                    default: WrongLine(); break;
                                }
                            continue;
                        case "Solution":
                            while (HasNextWord())
                                switch (type)
                                {
                                    // Unwrapped stores the negation, so if both Wrapped and
                                    // Unwrapped appear on one line, the later key decides
                                    // WrappedMode.
                                    case "Unwrapped":
                                        pz();
                                        owner.WrappedMode = !Any(ToBool);
                                        break;
                                    case "Wrapped":
                                        pz();
                                        owner.WrappedMode = Any(ToBool);
                                        break;
                                    case "Displacement":
                                        pz();
                                        owner.solutionModeDisplacement.Checked = Any(ToBool);
                                        break;
                                    case "Iterations":
                                        pz();
                                        owner.solutionSteps.Value = Any(ToInt);
                                        break;
                                    default: WrongLine(); break;
                                }
                            continue;
                        case "Variant":
                            // Variant keys apply only when the owner is in Displacement mode;
                            // otherwise the line is logged and skipped without reading any key.
                            if (owner.variant is Variants.Displacement)
                                while (HasNextWord())
                                    switch (type)
                                    {
                                        case "Direction":
                                            pz();
                                            owner.mainDirection = Vector();
                                            break;
                                        case "Deformations":
                                            pz();
                                            (bool X, bool Y, bool Z) t = tupple(ToBool);
                                            owner.x_deformations.Checked = t.X;
                                            owner.y_deformations.Checked = t.Y;
                                            owner.z_deformations.Checked = t.Z;
                                            break;
                                        default: WrongLine(); break;
                                    }
                            else Parse_detector();
                            continue;
                        case "Shrinkwrap":
                            // As with Variant, Shrinkwrap keys are read only in Shrinkwrap mode,
                            // and the line is logged otherwise.
                            if (owner.variant is Variants.Shrinkwrap)
                                while (HasNextWord())
                                    switch (type)
                                    {
                                        case "Epsilon":
                                            {
                                                pz();
                                                owner.epsilonInput.Value = Any(ToDecimal);
                                                break;
                                            }
                                        default: WrongLine(); break;
                                    }
                            else Parse_detector();
                            continue;
                        case "Antagonist":
                            while (HasNextWord())
                                switch (type)
                                {
                                    case "Offset":
                                        pz();
                                        ApexPosition = Point();
                                        break;
                                    case "Normal":
                                        pz();
                                        ApexNormal = Vector();
                                        break;
                                    case "Length":
                                        pz();
                                        ApexNode.W = Any(D);
                                        break;
                                    default: WrongLine(); break;
                                }
                            continue;
                        case "Node":
                            // The node is created at the origin and appended before its keys are
                            // read, so a Node line with no keys still adds a node.
                            EdgeNode n = owner.CreateEdgeNode(new Point3D());
                            EdgeNodes.Add(n);
                            // Reads the Joint property once and discards the value, so its getter
                            // runs at this point.
                            _ = n.Joint;
                            while (HasNextWord())
                                switch (type)
                                {
                                    case "Offset":
                                        {
                                            pz();
                                            // Offset goes to the shared EdgePoints list, not to n.
                                            EdgePoints.Add(Point());
                                            break;
                                        }
                                    case "Length":
                                        {
                                            pz();
                                            n.W = Any(D);
                                            break;
                                        }
                                    case "HeightCol":
                                        {
                                            // HeightCol grammar: "HeightCol + count , label =
                                            // Values", then one "u , y , w Ordinates" triple per
                                            // child, closed by "Abscissae Ordinates".
                                            AssumeNextIs("+");
                                            var (i, s) = (Next(ToInt), Read(AToA));
                                            pz();

                                            // The block is accepted only when the count equals the
                                            // number of children and the label is Values. With 3
                                            // children, three triples fill each child's U, Y and W
                                            // in order.
                                            if (i == n.Children.Length && s is "Values")
                                            {
                                                AssumeNextIs("Values");
                                                var w = n.Children;
                                                foreach (var c in w)
                                                {
                                                    (c.U, c.Y, c.W) = tupple(D);
                                                }

                                                AssumeNextIs("Abscissae", "Ordinates");

                                                break;
                                            }
                                            else
                                            {
                                                // On a mismatch the count and label are logged. The
                                                // cursor then jumps past the next Abscissae
                                                // Ordinates pair, or to the end of the line if there
                                                // is none, and the next key is read.
                                                WrongData();
                                                while (word < words.Length - 1 && !(words[word] == "Abscissae" && words[word + 1] == "Ordinates"))
                                                    word++;
                                                word = Math.Min(word + 2, words.Length);
                                            }
                                            break;
                                        }
                                    default: WrongLine(); break;
                                }
                            continue;
                        default:
                            Parse_detector();
                            continue;
                    }
                }
            }

            /// <summary>
            /// Moves to the next raw line, counts lines from 1 and resets the token index. At end
            /// of input it disposes the reader, so a parser instance reads its data only once.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            bool HasNextLine()
            {
                line = sr.ReadLine();

                if (line is not null)
                {
                    line_++;
                    word = 0;
                    return true;
                }
                else
                {
                    sr.Dispose();
                    return false;
                }
            }

            /// <summary>
            /// Needs at least two tokens left. It consumes the key into type but only peeks at the
            /// following token, so handlers consume "=" themselves via pz. With 5 tokens and word
            /// at 4, the loop ends and the last token is ignored.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            bool HasNextWord()
            {
                if (word < words.Length - 1)
                {
                    type = Read(AToA);
                    configuration = Word();
                    return true;
                }
                else
                {
                    type = configuration = null;
                    return false;
                }
            }

            /// <summary>
            /// Handles an unrecognised key by the token after it: "+" reports an unknown key, "="
            /// an unknown value, and anything else throws with both expected tokens listed.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            void WrongLine()
            {
                if (type + configuration is "") return;
                string c = configuration;
                switch (c)
                {
                    case "+":
                        UnknownKey(type);
                        break;
                    case "=":
                        UnknownValue(type);
                        break;
                    default:
                        throw WrongWord(word, new[] { "=", "+" });
                }
            }

            /// <summary>
            /// Called right after pz in HeightCol, so word − 4 is the count token and word − 2 the
            /// label token; the message shows both indices and texts.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            void WrongData()
            {
                Console.WriteLine($"Strings {line_}: {word - 4}, {word - 2}" +
                  $@" do not meet their indices on ""{words[word - 4]}"", ""{words[word - 2]}""");
            }

            /// <summary>
            /// Logs the line number and section name; Parse then continues with the next line.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            void Parse_detector()
            {
                Console.WriteLine($"{line_} " + "Word: " + kind + " — misunderstood in ParseConfigurationFileString()");
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            string Word() => words[word];

            /// <summary>
            /// Consumes the current token only if it equals a exactly; otherwise it throws the
            /// exception built by WrongWord with a as the expected token.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            bool AssumeNextIs(string a)
            {
                if (a is null) throw new ArgumentNullException();
                if (a != words[word]) throw WrongWord(word, new[] { a });
                word++; return true;
            }

            /// <summary>
            /// Checks the tokens in the given order, each consuming one; the first mismatch throws,
            /// so any value it returns is true.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            bool AssumeNextIs(params string[] args)
            {
                bool r = true;
                foreach (var a in args) r &= AssumeNextIs(a);
                return r;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            bool pz() => AssumeNextIs("=");

            /// <summary>
            /// Reads c values: the first c − 1 must each be followed by ",", the last by
            /// "Ordinates". With c = 3 it consumes "1 , 2 , 3 Ordinates"; the tuple helpers pass 2,
            /// 3 or 4, so c is at least 1.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            T[] Collection<T>(Func<string, T> a, int c)
            {
                T[] b = new T[c];
                for (int i = 0; i < c - 1; i++)
                    b[i] = Next(a);
                b[c - 1] = Any(a);
                return b;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            (T,T) Tupple<T>(Func<string, T> a) { var c = Collection(a, 2); return (c[0], c[1]); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            (T, T, T) tupple<T>(Func<string, T> a) { var c = Collection(a, 3); return (c[0], c[1], c[2]); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            (T, T, T, T) T4upple<T>(Func<string, T> a) { var c = Collection(a, 4); return (c[0], c[1], c[2], c[3]); }

            /// <summary>
            /// A value that must be followed by a "," token.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            T Next<T>(Func<string, T> a) => Read(a, ",");

            /// <summary>
            /// A single value, or the last of a list, must be followed by the token "Ordinates".
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            T Any<T>(Func<string, T> a) => Read(a, "Ordinates");

            /// <summary>
            /// Converts the current token before advancing, so a conversion error reports the index
            /// of the bad token; then, when c is given, it requires c as the next token.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            T Read<T>(Func<string, T> a, string c = null)
            {
                string m = words[word];
                T t = a(m);
                word++;
                if (c is not null) AssumeNextIs(c);
                return t;
            }

            /// <summary>
            /// Identity conversion, used to read raw tokens such as section names, keys and labels.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            string AToA(string a) => a;

            /// <summary>
            /// A FormatException is replaced by the exception from WrongFormat, which receives the
            /// token index and the expected kind "float".
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            double D(string s)
            {
                try { return double.Parse(s, ci); } catch (FormatException) { throw WrongFormat(word, new[] { "float" }); }
            }
        }
    }
}
