/*
 * The partial Deformation form restores its dialog and deformation state from the text in a drag
 * state's Label, forwards its explicit ISpecialForm members to the Form, and holds small helpers
 * for writing points and building joints and angle entries. LoadSettings drives the nested
 * SettingsParser one line at a time. Each line is split into trimmed, filtered tokens, and the
 * first token picks which block of assignments follows. Inside a block, AdvanceToken reads a name,
 * ExpectSeparator consumes the token after it, and the Read methods convert values with the
 * invariant culture and check their terminators, all moving one shared Position cursor.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Globalization;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Geometry;

using QuaviRio.Modification;
using QuaviRio.Utility;
using QuaviRio.StringTables;

using Duos;
using Couples;

namespace QuaviRio.Special
{
	public partial class Deformation : Form, IModifierAgent, ISpecialForm
	{
		static Deformation()
		{
			// The extension goes in twice, once in the visible description and once after the
			// wildcard, so an extension E gives "DefFool Presets (E)|*E".
			PresetsFilter = string.Format("DefFool Presets ({0})|*{0}", PresetsExtension);
		}

		#region ISpecialForm implementation

		bool ISpecialForm.Visible
		{
			get { return this.Visible; }
			set { this.Visible = value; }
		}

		void ISpecialForm.Show(IWin32Window owner)
		{
			this.Show(owner);
		}

		void ISpecialForm.Hide()
		{
			this.Hide();
		}

		#endregion

		/// <summary>
		/// A null point throws only when it is required and otherwise writes nothing. A non-null
		/// name is written with the separator text before the three coordinates.
		/// </summary>
		private static void WritePoint(string name, Point3D point, bool required, ref PointWriterState state)
		{
			if (point == null)
			{
				if (required)
					throw new ArgumentNullException(StringLookup.Get(24740));
				return;
			}
			if (name != null)
				state.Writer.Write(name + StringLookup.Get(3262));
			state.Writer.Write(StringLookup.Get(21980), point.X, point.Y, point.Z);
		}

		private void LoadSettings(ref DragState state)
		{
			SettingsParser parser = new SettingsParser();
			// The invariant culture makes number parsing independent of the user's locale
			// settings.
			parser.culture = CultureInfo.InvariantCulture;
			parser.reader = new StringReader(state.Label);
			// The separator is used as a regular expression pattern by Regex.Split, not as a
			// literal string.
			string separator = StringLookup.Get(24746);
			parser.Position = 0;
			parser.LineNumber = 0;
			parser.Tokens = null;
			// The apex data is cast once here, and the apex block below writes its position and
			// weight into it directly.
			ApexNode apexNode = (ApexNode)Apex.EntityData;

			while (parser.ReadNextLine())
			{
				if (parser.currentLine == "")
					continue;

				string[] parts = Regex.Split(parser.currentLine, separator);
				// Tokens keeps only the trimmed parts that the IsToken filter accepts, so Position
				// indexes this filtered array and not the raw split.
				parser.Tokens = parts.Select(DelegateCache.Instance.TrimToken).Where(DelegateCache.Instance.IsToken).ToArray();
				// The key must be followed by the looked-up terminator token, or Expect throws for
				// the whole load.
				parser.currentKey = parser.ReadToken<string>(DelegateCache.Instance.Identity, StringLookup.Get(24774));
				string key = parser.currentKey;

				if (key == null)
				{
					parser.ReportPosition();
				}
				else if (key == StringLookup.Get(24780))
				{
					// Each pass reads one name; every branch then consumes the separator and a
					// value followed by its terminator, leaving Position on the next name.
					while (parser.AdvanceToken())
					{
						string token = parser.currentToken;
						if (token == StringLookup.Get(21530))
						{
							parser.ExpectSeparator();
							state.Origin = parser.ReadPoint();
						}
						else if (token == StringLookup.Get(21542))
						{
							parser.ExpectSeparator();
							state.StartPoint = parser.ReadPoint();
						}
						else if (token == StringLookup.Get(21554))
						{
							parser.ExpectSeparator();
							state.EndPoint = parser.ReadPoint();
						}
						else if (token == StringLookup.Get(24916))
						{
							parser.ExpectSeparator();
							state.IsSelected = parser.ReadTyped<bool>(parser.ParseBool);
						}
						else if (token == StringLookup.Get(23250))
						{
							parser.ExpectSeparator();
							firstModeRadio.Checked = parser.ReadTyped<bool>(parser.ParseBool);
						}
						else if (token == StringLookup.Get(24934))
						{
							parser.ExpectSeparator();
							apexRadioButton.Checked = parser.ReadTyped<bool>(parser.ParseBool);
						}
						else
						{
							parser.HandleUnexpected();
						}
					}
				}
				else if (key == StringLookup.Get(24802))
				{
					while (parser.AdvanceToken())
					{
						string token = parser.currentToken;
						if (token == StringLookup.Get(24954))
						{
							parser.ExpectSeparator();
							enabledCheck.Checked = parser.ReadTyped<bool>(parser.ParseBool);
						}
						else if (token == StringLookup.Get(24990))
						{
							parser.ExpectSeparator();
							attemptsUpDown.Value = parser.ReadTyped<int>(parser.ParseInt);
						}
						else
						{
							parser.HandleUnexpected();
						}
					}
				}
				else if (key == StringLookup.Get(24820))
				{
					// Variant-specific blocks are reported and skipped whole when the form's
					// variant differs, so their settings never reach the controls.
					if (variant != Variants.Displacement)
					{
						parser.ReportPosition();
						continue;
					}
					while (parser.AdvanceToken())
					{
						string token = parser.currentToken;
						if (token == StringLookup.Get(21770))
						{
							parser.ExpectSeparator();
							displacement = parser.ReadVector();
						}
						else if (token == StringLookup.Get(25032))
						{
							parser.ExpectSeparator();
							// The first two flags are followed by the value terminator and the
							// last by the closing terminator, as ReadArray reads them.
							var flags = parser.ReadTriple<bool>(parser.ParseBool);
							firstFlagBox.Checked = flags.Item1;
							lockCheckBox.Checked = flags.Item2;
							optionCheckA.Checked = flags.Item3;
						}
						else
						{
							parser.HandleUnexpected();
						}
					}
				}
				else if (key == StringLookup.Get(24848))
				{
					if (variant != Variants.Shrinkwrap)
					{
						parser.ReportPosition();
						continue;
					}
					while (parser.AdvanceToken())
					{
						if (parser.currentToken == StringLookup.Get(25050))
						{
							parser.ExpectSeparator();
							// NumericUpDown.Value throws ArgumentOutOfRangeException if the parsed
							// value lies outside the control's Minimum and Maximum.
							offsetUpDown.Value = parser.ReadTyped<decimal>(parser.ParseDecimal);
						}
						else
						{
							parser.HandleUnexpected();
						}
					}
				}
				else if (key == StringLookup.Get(24872))
				{
					while (parser.AdvanceToken())
					{
						string token = parser.currentToken;
						if (token == StringLookup.Get(21720))
						{
							parser.ExpectSeparator();
							apexNode.Position = parser.ReadPoint();
						}
						else if (token == StringLookup.Get(25070))
						{
							parser.ExpectSeparator();
							apexNode.Weight = parser.ReadTyped<double>(parser.ParseDouble);
						}
						else
						{
							parser.HandleUnexpected();
						}
					}
				}
				else if (key == StringLookup.Get(24894))
				{
					// Each line with this key adds a new edge at the default point before filling
					// it, so repeated lines add repeated edges.
					EdgeNode edge = (EdgeNode)AddEdge(new Point3D()).EntityData;
					while (parser.AdvanceToken())
					{
						string token = parser.currentToken;
						if (token == StringLookup.Get(21720))
						{
							parser.ExpectSeparator();
							edge.Position = parser.ReadPoint();
						}
						else if (token == StringLookup.Get(25070))
						{
							parser.ExpectSeparator();
							edge.Weight = parser.ReadTyped<double>(parser.ParseDouble);
						}
						else if (token == StringLookup.Get(15200))
						{
							// The profile header reads a marker token, a count followed by the
							// value terminator, a kind token with no terminator, then the
							// separator.
							parser.Expect(StringLookup.Get(24774));
							int count = parser.ReadValue<int>(parser.ParseInt);
							string kind = parser.ReadToken<string>(DelegateCache.Instance.Identity, null);
							parser.ExpectSeparator();
							// Stored profile values apply only when the count equals the number of
							// children the new edge already has; the file never changes that
							// number.
							if (count == edge.Children.Length && kind == StringLookup.Get(21964))
							{
								parser.Expect(StringLookup.Get(21974));
								// Each child takes three doubles in order: along, height, weight.
								foreach (ProfileNode child in edge.Children)
								{
									var values = parser.ReadTriple<double>(parser.ParseDouble);
									child.Along = values.Item1;
									child.Height = values.Item2;
									child.Weight = values.Item3;
								}
								parser.ExpectAll(new string[] { StringLookup.Get(13048), StringLookup.Get(4698) });
							}
							else
							{
								// At this point Position-4 is the count token and Position-2 the
								// kind token, which the report prints. The scan then moves to the
								// closing pair and steps past it; if no pair is found, Position is
								// clamped to the token count and the block ends.
								parser.ReportContext();
								while (parser.Position < parser.Tokens.Length - 1 && !(parser.Tokens[parser.Position] == StringLookup.Get(13048) && parser.Tokens[parser.Position + 1] == StringLookup.Get(4698)))
									parser.Position++;
								parser.Position = Math.Min(parser.Position + 2, parser.Tokens.Length);
							}
						}
						else
						{
							parser.HandleUnexpected();
						}
					}
				}
				else
				{
					// Unknown keys are only reported, and the line is skipped.
					parser.ReportPosition();
				}
			}
		}

		private Duo<Couple<Joint, EdgeNode>, double> CreateAngleEntry(Couple<Joint, EdgeNode> entry)
		{
			// The angle is taken from the edge node's position relative to the apex position.
			return new Duo<Couple<Joint, EdgeNode>, double>(entry, GetAngle(entry.Second.Position - Apex.Position));
		}

		private static Joint CreateJoint(ref AnchorState state)
		{
			return new Joint(state.Anchor, 1.5, 1);
		}

		public class RswModifierData : ICloneable
		{
			public double[] MetaWeights;
			public double TargetWeight;

			public object Clone()
			{
				// MemberwiseClone is shallow, so the clone shares the same MetaWeights array as
				// the original.
				return MemberwiseClone();
			}
		}

		private sealed partial class SettingsParser
		{
			/// <summary>
			/// These fields form one cursor state shared by every method; Position is reset for
			/// each line by ReadNextLine.
			/// </summary>
			public string currentLine;
			public StringReader reader;
			public int LineNumber;
			public int Position;
			public string[] Tokens;
			public string currentToken;
			public string nextToken;
			public string currentKey;
			public CultureInfo culture;

			/// <summary>
			/// At end of input the reader is disposed, so the parser cannot be used again after
			/// this returns false.
			/// </summary>
			internal bool ReadNextLine()
			{
				currentLine = reader.ReadLine();
				if (currentLine != null)
				{
					LineNumber++;
					Position = 0;
					return true;
				}
				reader.Dispose();
				return false;
			}

			/// <summary>
			/// At least two tokens must remain, so the name and the token after it both exist. The
			/// name is consumed, and the following token is peeked without moving. With 5 tokens
			/// and Position 4, this returns false and clears both.
			/// </summary>
			internal bool AdvanceToken()
			{
				if (Position < Tokens.Length - 1)
				{
					currentToken = ReadToken<string>(DelegateCache.Instance.Identity, null);
					nextToken = PeekToken();
					return true;
				}
				currentToken = null;
				nextToken = null;
				return false;
			}

			internal void HandleUnexpected()
			{
				// A name and follower pair matching the looked-up text is ignored without moving
				// Position.
				if (currentToken + nextToken == StringLookup.Get(21566))
					return;

				string next = nextToken;
				if (next == StringLookup.Get(24774))
				{
					SkipBlock(currentToken);
					return;
				}
				if (next == StringLookup.Get(3262))
				{
					SkipTo(currentToken);
					return;
				}
				// Any other follower throws an error that lists both the separator and the marker
				// token as expected.
				throw CreateDetailedError(Position, new string[] { StringLookup.Get(3262), StringLookup.Get(24774) });
			}

			internal void ReportPosition()
			{
				// Reporting only writes to the console; parsing continues with the next line.
				Console.WriteLine(string.Format(StringLookup.Get(33874), LineNumber) + StringLookup.Get(33940) + currentKey + StringLookup.Get(33982));
			}

			internal void ReportContext()
			{
				Console.WriteLine(string.Format(StringLookup.Get(34018), LineNumber, Position - 4, Position - 2) + StringLookup.Get(34100) + Tokens[Position - 4] + StringLookup.Get(34216) + Tokens[Position - 2] + StringLookup.Get(34236));
			}

			internal string PeekToken()
			{
				// AdvanceToken's guard leaves a valid index here.
				return Tokens[Position];
			}

			/// <summary>
			/// Position advances only on a match; a mismatch throws, so a return value is always
			/// true.
			/// </summary>
			internal bool Expect(string expected)
			{
				if (expected == null)
					throw new ArgumentNullException();
				if (expected != Tokens[Position])
					throw CreateDetailedError(Position, new string[] { expected });
				Position++;
				return true;
			}

			internal bool ExpectAll(string[] expected)
			{
				bool result = true;
				foreach (string item in expected)
					result &= Expect(item);
				return result;
			}

			internal bool ExpectSeparator()
			{
				return Expect(StringLookup.Get(3262));
			}

			/// <summary>
			/// Count must be at least 1. Every value but the last takes the value terminator and
			/// the last takes the closing one; for 3 values the tokens are v, t, v, t, v, end.
			/// </summary>
			internal T[] ReadArray<T>(Func<string, T> convert, int count)
			{
				T[] values = new T[count];
				for (int i = 0; i < count - 1; i++)
					values[i] = ReadValue<T>(convert);
				values[count - 1] = ReadTyped<T>(convert);
				return values;
			}

			internal ValueTuple<T, T> ReadPair<T>(Func<string, T> convert)
			{
				T[] values = ReadArray<T>(convert, 2);
				return new ValueTuple<T, T>(values[0], values[1]);
			}

			internal ValueTuple<T, T, T> ReadTriple<T>(Func<string, T> convert)
			{
				T[] values = ReadArray<T>(convert, 3);
				return new ValueTuple<T, T, T>(values[0], values[1], values[2]);
			}

			internal ValueTuple<T, T, T, T> ReadQuad<T>(Func<string, T> convert)
			{
				T[] values = ReadArray<T>(convert, 4);
				return new ValueTuple<T, T, T, T>(values[0], values[1], values[2], values[3]);
			}

			internal T ReadValue<T>(Func<string, T> convert)
			{
				return ReadToken<T>(convert, StringLookup.Get(34342));
			}

			internal T ReadTyped<T>(Func<string, T> convert)
			{
				return ReadToken<T>(convert, StringLookup.Get(4698));
			}

			internal T ReadToken<T>(Func<string, T> convert, string terminator)
			{
				string token = Tokens[Position];
				// Conversion runs before Position advances, so parse errors report the index of
				// the bad token.
				T value = convert(token);
				Position++;
				if (terminator != null)
					Expect(terminator);
				return value;
			}

			internal double ParseDouble(string text)
			{
				try
				{
					// Only FormatException is rewrapped; other exceptions from parsing propagate
					// unchanged.
					return double.Parse(text, culture);
				}
				catch (FormatException)
				{
					throw CreateError(Position, new string[] { StringLookup.Get(34348) });
				}
			}

			internal decimal ParseDecimal(string text)
			{
				try
				{
					return decimal.Parse(text, culture);
				}
				catch (FormatException)
				{
					throw CreateError(Position, new string[] { StringLookup.Get(34348) });
				}
			}

			internal int ParseInt(string text)
			{
				try
				{
					// Values outside the int range raise OverflowException, which is not caught
					// here.
					return int.Parse(text, culture);
				}
				catch (FormatException)
				{
					throw CreateError(Position, new string[] { StringLookup.Get(34364) });
				}
			}

			internal bool ParseBool(string text)
			{
				try
				{
					// bool.Parse ignores the culture and accepts "True" or "False" in any letter
					// case, with surrounding white space.
					return bool.Parse(text);
				}
				catch (FormatException)
				{
					throw CreateError(Position, new string[] { StringLookup.Get(34374) });
				}
			}

			internal Point3D ReadPoint()
			{
				// The three coordinates follow ReadArray's terminator pattern.
				return new Point3D(ReadArray<double>(ParseDouble, 3));
			}

			internal Vector3D ReadVector()
			{
				return new Vector3D(ReadArray<double>(ParseDouble, 3));
			}
		}
	}
}
