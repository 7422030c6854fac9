using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MathNet.Numerics.LinearAlgebra;
using devDept.Geometry;

namespace QuaviRio.Utility
{
    /// <summary>Extension methods of the program; the ones on geometry types are in Extensions.Geometry.cs.</summary>
    public static partial class Extensions
    {
        /// <summary>Copy of a value: its Clone() where the type has one, else a member-wise copy
        /// (called as x.cc() through <see cref="Utils.cc{T}"/>).</summary>
        public static T cc<T>(T o)
        {
            if (o == null || o.GetType().IsValueType || o is string) return o;
            if (o is ICloneable c) return (T)c.Clone();
            var clone = o.GetType().GetMethod("Clone", Type.EmptyTypes);
            if (clone != null) return (T)clone.Invoke(o, null);
            return (T)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
        }

        /// <summary>New array holding a copy (<see cref="cc{T}"/>) of each item.</summary>
        public static T[] ccItems<T>(this T[] a) => a?.Select(cc).ToArray();

        public static List<T> ccItems<T>(this List<T> a) => a?.Select(cc).ToList();

        public static T[] ccItems<T>(this IEnumerable<T> a) => a?.Select(cc).ToArray();

        /// <summary>New array holding the same items.</summary>
        public static T[] ccArray<T>(this T[] a) => (T[])a?.Clone();

        /// <summary>New list holding the same items.</summary>
        public static List<T> ccList<T>(this IEnumerable<T> a) => new List<T>(a);

        public static int[] Indices<T>(this IList<T> a) => Enumerable.Range(0, a.Count).ToArray();

        public static IEnumerable<(T, int)> WithIndex<T>(this IEnumerable<T> items) => items.Select((x, i) => (x, i));

        public static IEnumerable<(T1, T2)> Zipper<T1, T2>(this IEnumerable<T1> a, IEnumerable<T2> b) => a.Zip(b, (x, y) => (x, y));

        public static TOut[] Map<T, TOut>(this T[] a, Func<T, TOut> f) => a.Select(f).ToArray();

        /// <summary>Index of the item whose key is best, "better(a, b)" meaning key a beats key b; the first wins ties.</summary>
        public static int IndexOfBest<T, TKey>(this IEnumerable<T> items, Func<T, TKey> key, Func<TKey, TKey, bool> better)
        {
            int best = -1, i = 0;
            TKey bestKey = default;
            foreach (var x in items)
            {
                var k = key(x);
                if (best < 0 || better(k, bestKey)) { best = i; bestKey = k; }
                i++;
            }
            return best;
        }

        /// <summary>Index of the largest item (-1 when empty); preferLast picks the last of equal ones.</summary>
        public static int IndexOfMax<T>(this IEnumerable<T> items, bool preferLast = false) where T : IComparable<T>
            => items.IndexOfBest(x => x, (a, b) => preferLast ? a.CompareTo(b) >= 0 : a.CompareTo(b) > 0);

        public static int IndexOfMin<T>(this IEnumerable<T> items, bool preferLast = false) where T : IComparable<T>
            => items.IndexOfBest(x => x, (a, b) => preferLast ? a.CompareTo(b) <= 0 : a.CompareTo(b) < 0);

        public static int FindZeroBasedIndex<T>(this IEnumerable<T> items, Func<T, bool> match)
        {
            int i = 0;
            foreach (var x in items)
            {
                if (match(x)) return i;
                i++;
            }
            return -1;
        }

        public static int FindLastIndex<T>(this IList<T> items, Func<T, bool> match)
        {
            for (int i = items.Count - 1; i >= 0; i--)
                if (match(items[i])) return i;
            return -1;
        }

        /// <summary>Moves the item at index from to index to, shifting the items between.</summary>
        public static void InsertionMove<T>(this IList<T> items, int from, int to)
        {
            T x = items[from];
            items.RemoveAt(from);
            items.Insert(to, x);
        }

        /// <summary>Fills every entry with value and returns the array.</summary>
        public static T[] Init<T>(this T[] a, T value)
        {
            for (int i = 0; i < a.Length; i++) a[i] = value;
            return a;
        }

        /// <summary>Fills every entry with a new T (for example a zero vector) and returns the array.</summary>
        public static T[] Init<T>(this T[] a) where T : new()
        {
            for (int i = 0; i < a.Length; i++) a[i] = new T();
            return a;
        }

        public static T[] Init<T>(this T[] a, Func<int, T> f)
        {
            for (int i = 0; i < a.Length; i++) a[i] = f(i);
            return a;
        }

        public static void AddMany<T>(this ISet<T> set, params T[] items)
        {
            foreach (var x in items) set.Add(x);
        }

        public static TValue GetValueOrDefault<TKey, TValue>(IDictionary<TKey, TValue> d, TKey key, TValue fallback = default)
            => d.TryGetValue(key, out var v) ? v : fallback;

        public static IEnumerable<TOut> KeyValueSelect<TKey, TValue, TOut>(this IEnumerable<KeyValuePair<TKey, TValue>> d, Func<TKey, TValue, TOut> f)
            => d.Select(kv => f(kv.Key, kv.Value)).ToList();

        public static T Max<T>(IComparer<T> comparer, IEnumerable<T> items) => items.Aggregate((a, b) => comparer.Compare(b, a) > 0 ? b : a);

        public static bool IsElementOf<T>(this T x, params T[] set) => set.Contains(x);

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> s) => s == null || !s.Any();

        /// <summary>True when every bit of flag is set in value.</summary>
        public static bool Has<T>(this T value, T flag) where T : struct, Enum
        {
            ulong f = Convert.ToUInt64(flag);
            return (Convert.ToUInt64(value) & f) == f;
        }

        /// <summary>True when any bit of flags is set in value.</summary>
        public static bool HasAny<T>(this T value, T flags) where T : struct, Enum => (Convert.ToUInt64(value) & Convert.ToUInt64(flags)) != 0;

        /// <summary>The text before the last occurrence of marker (all of s if it does not occur).</summary>
        public static string Before(this string s, string marker)
        {
            int i = s.LastIndexOf(marker, StringComparison.Ordinal);
            return i < 0 ? s : s.Substring(0, i);
        }

        /// <summary>The same value without trailing zeros in its scale (1.500m gives 1.5m).</summary>
        public static decimal Normalize(this decimal d) => d / 1.000000000000000000000000000000000m;

        public static string FormatInvariant(this string format, params object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

        /// <summary>Writes each character outside ASCII as a \uXXXX escape.</summary>
        public static string WithNonAsciisToUnicodeEscapes(this string s)
        {
            var sb = new StringBuilder(s.Length);
            foreach (char c in s)
                if (c > 127) sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            return sb.ToString();
        }

        /// <summary>Turns \uXXXX escapes back into the characters they stand for.</summary>
        public static string WithUnicodeEscapesFromNonAscii(this string s)
            => Regex.Replace(s, @"\\u([0-9a-fA-F]{4})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());

        /// <summary>True when the focused control inside the form takes typed text (so keys are not shortcuts).</summary>
        public static bool FocusIsTextInput(this Control c)
        {
            Control f = c;
            while (f is ContainerControl cc && cc.ActiveControl != null) f = cc.ActiveControl;
            return f != c && (f is TextBoxBase || f is UpDownBase || f.Parent is UpDownBase || (f is ComboBox cb && cb.DropDownStyle != ComboBoxStyle.DropDownList));
        }

        public static void SuspendDrawing(this Control c) => c.SuspendLayout();

        public static void ResumeDrawing(this Control c)
        {
            c.ResumeLayout(true);
            c.Invalidate(true);
        }

        /// <summary>Runs each instance method of o (public or not) that carries [OnInit].</summary>
        public static void InvokeAllInstanceMethodsWithOnInitAttribute(this object o)
        {
            foreach (var m in o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (m.IsDefined(typeof(OnInitAttribute), true)) m.Invoke(o, null);
        }

        /// <summary>A delegate of type TDelegate that calls the constructor of t whose parameters match its own.</summary>
        public static TDelegate GetConstructor<TDelegate>(this Type t) where TDelegate : Delegate
        {
            var invoke = typeof(TDelegate).GetMethod("Invoke");
            var ps = invoke.GetParameters().Select(p => System.Linq.Expressions.Expression.Parameter(p.ParameterType)).ToArray();
            var ctor = t.GetConstructor(ps.Select(p => p.Type).ToArray());
            var body = System.Linq.Expressions.Expression.Convert(System.Linq.Expressions.Expression.New(ctor, ps), invoke.ReturnType);
            return System.Linq.Expressions.Expression.Lambda<TDelegate>(body, ps).Compile();
        }

        public static int floor(this double value) => Utils.floor(value);

        public static (Point3D, Point3D) GetBoundingBox(this IEnumerable<Point3D> points) => Utils.GetBoundingBox(points);

        public static void AddToRow(this Matrix<double> m, int row, Vector<double> v) => m.SetRow(row, m.Row(row) + v);
    }
}
