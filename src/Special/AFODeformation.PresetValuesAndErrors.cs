using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Eyeshot.Labels;
using QuaviRio;
using QuaviRio.Utility;
using QuaviRio.Modification;
using static QuaviRio.Special.AFODeformation.Variants;
using QuaviRio.Special;
using MathNet.Numerics.LinearAlgebra;


namespace QuaviRio.Special
{
    public partial class AFODeformation : Form, IModifierAgent
    {

        #region Presets

        public partial class PresetParser
        {
            private decimal ParseDecimal(string a)
            {
                try
                {
                    // Only FormatException is turned into a preset error; an out-of-range value or
                    // a null string leaves as the framework's own exception.
                    return decimal.Parse(a, ci);
                }
                catch (FormatException)
                {
                    throw ExpectedException(word, "valid number");
                }
            }

            private int ParseInt(string a)
            {
                try
                {
                    return int.Parse(a, ci);
                }
                catch (FormatException)
                {
                    throw ExpectedException(word, "valid integer");
                }
            }

            private bool ParseBool(string a)
            {
                try
                {
                    // bool.Parse takes no format provider, so only "true" or "false" in any letter
                    // case is accepted.
                    return bool.Parse(a);
                }
                catch (FormatException)
                {
                    throw ExpectedException(word, "valid boolean value (true|false)");
                }
            }

            private Point3D ParsePoint3D()
            {
                // Reads three doubles as x, y, z.
                return new Point3D(Collection<double>(D, 3));
            }

            private Vector3D ParseVector3D()
            {
                return new Vector3D(Collection<double>(D, 3));
            }

            private void ParseLine(string expectedName)
            {
                Console.WriteLine("Expected1 {0}", expectedName);

                // Advances past tokens up to and including the first empty one, which ends the
                // line.
                while (words[word++] != "")
                {

                }
            }

            private void ParseLine2(string expectedName)
            {
                Console.WriteLine("Expected {0}", expectedName);

                // -1 means no "(" has been seen yet, so tokens before the first group are skipped
                // without ending the loop; the loop stops only once the depth returns to zero.
                int spacecounter = -1;
                while (spacecounter != 0)
                {
                    string i = words[word++];
                    if (i == "(")
                    {
                        if (spacecounter == -1)
                        {
                            spacecounter = 1;
                        }
                        else
                            spacecounter++;
                    }
                    else if (i == ")")
                    {
                        if (spacecounter == -1)
                        {
                            // A ")" before any "(" cannot close a group, so parsing stops here.
                            throw new InvalidOperationException();
                        }
                        else
                            spacecounter--;
                    }
                }
                // Empty tokens after the closing ")" are consumed so the index is left on the next
                // non-empty token.
                while (words[word] == "")
                {
                    word++;
                }
            }

            private string Location()
            {
                return string.Format("At line {0}, token {1}: ", line_, word);
            }

            private AFODeformation.ParsePresetException ExpectedException(int a, params string[] expected)
            {
                return BuildException(a, false, expected);
            }

            private AFODeformation.ParsePresetException QuotedExpectedException(int a, params string[] expected)
            {
                return BuildException(a, true, expected);
            }

            private AFODeformation.ParsePresetException BuildException(int a, bool c, params string[] expected)
            {
                // The message is built in one pass: location prefix, the rejected token, the
                // accepted alternatives, then a window of tokens around it with a caret line
                // underneath.
                int count = words.Length;
                int e4 = 5;
                var it = new StringBuilder(512);
                it.Append(Location());
                it.AppendFormat("The value '{0}' is not recognized. Possible values are: ", words[a]);
                for (int i = 0; i < expected.Length; ++i)
                {
                    // A separator is written before every alternative, including the first, and "
                    // or " goes before the last one.
                    it.Append(i < expected.Length - 1 ?
                        ", " :
                        " or ");
                    it.AppendFormat(c ?
                        "'{0}'" :
                        "{0}",
                            expected[i]);
                }
                it.Append(" below:");
                // n marks where the excerpt line starts, so l - n is the caret's column within
                // that line; l starts equal to n so the subtraction never goes negative.
                int n = it.Length;
                it.Append("> ");
                int l = n;
                // The window spans up to five tokens either side of index a, clamped to the token
                // array; e.g. a = 2 in 20 tokens shows tokens 0..7, with "..." added only on the
                // side that was cut.
                int x = Math.Max(a - e4, 0);
                int y = Math.Min(a + e4, count - 1);
                if (x > 0)
                {
                    it.Append("...");
                }
                for (var i = x; i <= y; ++i)
                {
                    it.Append(words[i]);
                    if (i == a)
                    {
                        // l points at the last character of the offending token, so the caret sits
                        // under its end, not its start.
                        l = it.Length - 1;
                    }
                }
                if (y < count - 1)
                {
                    it.Append("...");
                }
                it.AppendLine();
                it.Append(' ', l - n).Append('^').AppendLine();
                var ro = new AFODeformation.ParsePresetException(it.ToString());
                return ro;
            }
        }

        #endregion

        #region Exceptions

        public class MissingInfoException : Exception
        {
            public MissingInfoException(string message) : base(message) { }
        }

        public class ParsePresetException : Exception
        {
            public ParsePresetException(string message) : base(message) { }
        }
        #endregion

        #region Variants

        public enum Variants
        {
            Displacement,
            Shrinkwrap
        }

        #endregion

        #region EntityData

        public class BoundingED : object
        {

        }

        #endregion

        /// <summary>
        /// Clone is shallow, so a copy shares the same MetaWeights array with the original.
        /// </summary>
        public class RswModifierData : ICloneable
        {
            public double[] MetaWeights;
            public double TargetWeight;

            public object Clone()
            {
                return this.MemberwiseClone();
            }
        }
    }
}
