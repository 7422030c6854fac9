using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;

// The csproj's InternalsVisibleTo item is only written when GenerateAssemblyInfo is true (it is false here).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("QuaviRio.Tests")]

namespace QuaviRio.Utility
{
    /// <summary>Result of <see cref="Utils.GetOrdering{T}"/>: how each element compares with the next.</summary>
    public enum Ordering { LessThan, Equal, GreaterThan, Mixed }

    /// <summary>General helpers; the geometry ones are in Utils.Geometry.cs.</summary>
    public static partial class Utils
    {
        /// <summary>The program's folder under the user's application data.</summary>
        public static string AppData => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), nameof(QuaviRio));

        public static string CommonAppDataPath => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        public static void Assert(bool condition, int code = 0, string message = null)
        {
            if (!condition) throw new InvalidOperationException(message ?? "Assertion failed" + (code != 0 ? " (" + code + ")" : ""));
        }

        public static T Clamp<T>(this T value, T min, T max) where T : IComparable<T>
            => value.CompareTo(min) < 0 ? min : value.CompareTo(max) > 0 ? max : value;

        public static int Clamp(this int value, (int, int) range) => Clamp(value, range.Item1, range.Item2);

        public static bool Within(this double value, double min, double max) => value >= min && value <= max;

        public static bool IsWithin(this int value, int min, int max) => value >= min && value <= max;

        public static int floor(double value) => (int)Math.Floor(value);

        public static int ceil(double value) => (int)Math.Ceiling(value);

        /// <summary>Modulo whose result has the sign of the divisor: mod(-1, 5) is 4.</summary>
        public static int mod(int a, int n) => ((a % n) + n) % n;

        public static double mod(double a, double n) => ((a % n) + n) % n;

        public static double EuclMod(double a, double n) => mod(a, n);

        public static IEnumerable<int> range(int count) => Enumerable.Range(0, count);

        public static IEnumerable<int> range(int start, int end) => Enumerable.Range(start, end - start);

        /// <summary>A copy of o (see <see cref="Extensions.cc{T}"/>), for x.cc() calls.</summary>
        public static T cc<T>(this T o) => Extensions.cc(o);

        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> d, TKey key, TValue fallback = default)
            => Extensions.GetValueOrDefault(d, key, fallback);

        public static void Swap<T>(ref T a, ref T b)
        {
            T t = a;
            a = b;
            b = t;
        }

        /// <summary>Stores the new value and returns the one it replaced.</summary>
        public static T Replace<T>(ref T field, T value)
        {
            T old = field;
            field = value;
            return old;
        }

        public static bool OpGT<T>(T a, T b) where T : IComparable<T> => a.CompareTo(b) > 0;

        public static bool AllEqual<T>(IEnumerable<T> items) => items.Distinct().Count() <= 1;

        public static IEnumerable<T> Concat<T>(params IEnumerable<T>[] parts) => parts.SelectMany(p => p);

        public static string JoinNonEmpty(string separator, params string[] parts) => string.Join(separator, parts.Where(p => !string.IsNullOrEmpty(p)));

        public static double ParseInvariant(string s) => double.Parse(s, CultureInfo.InvariantCulture);

        public static double RadianFromDegrees(double degrees) => degrees * Math.PI / 180.0;

        /// <summary>Returns a[i] = f(i) for i in 0..n-1; i is a <see cref="ModInt"/> so that i - 1 and i + 1 wrap around.</summary>
        public static T[] ArrayCyclicSelect<T>(int n, Func<ModInt, T> f)
        {
            var a = new T[n];
            for (int i = 0; i < n; i++) a[i] = f(new ModInt(i, n));
            return a;
        }

        public static T[] ArraySelect<T>(int n, Func<int, T> f)
        {
            var a = new T[n];
            for (int i = 0; i < n; i++) a[i] = f(i);
            return a;
        }

        public static void CyclicIndexLoop(int n, Action<ModInt> f)
        {
            for (int i = 0; i < n; i++) f(new ModInt(i, n));
        }

        public static Ordering GetOrdering<T>(IList<T> items) where T : IComparable<T>
        {
            Ordering? result = null;
            for (int i = 0; i + 1 < items.Count; i++)
            {
                int c = items[i].CompareTo(items[i + 1]);
                var o = c < 0 ? Ordering.LessThan : c > 0 ? Ordering.GreaterThan : Ordering.Equal;
                if (result != null && result != o) return Ordering.Mixed;
                result = o;
            }
            return result ?? Ordering.Equal;
        }

        /// <summary>Samples f at n evenly spaced parameters from a to b; step is the parameter distance between samples.</summary>
        public static T[] Sample<T>(Func<double, T> f, double a, double b, int n, out double step)
        {
            double h = step = (b - a) / (n - 1);
            return ArraySelect(n, i => f(a + i * h));
        }

        /// <summary>Inverts <see cref="Sample{T}"/> of an increasing function: the parameter at which the
        /// linearly interpolated samples reach value (clamped to [a, b]).</summary>
        public static double InterpolatedBinarySearch(double[] samples, double value, double a, double b, double step)
        {
            int i = Array.BinarySearch(samples, value);
            if (i >= 0) return Math.Min(b, a + i * step);
            i = ~i;
            if (i == 0) return a;
            if (i >= samples.Length) return b;
            double f = (value - samples[i - 1]) / (samples[i] - samples[i - 1]);
            return a + (i - 1 + f) * step;
        }

        public static byte[] Zip(this byte[] data)
        {
            using (var ms = new MemoryStream())
            {
                using (var z = new GZipStream(ms, CompressionMode.Compress)) z.Write(data, 0, data.Length);
                return ms.ToArray();
            }
        }

        public static byte[] Unzip(byte[] data)
        {
            using (var z = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var ms = new MemoryStream())
            {
                z.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public static T ReadFromXmlFile<T>(string path)
        {
            using (var r = new StreamReader(path))
                return (T)new XmlSerializer(typeof(T)).Deserialize(r);
        }

        public static void WriteToXmlFile<T>(string path, T value)
        {
            using (var w = new StreamWriter(path, false))
                new XmlSerializer(typeof(T)).Serialize(w, value);
        }

        /// <summary>Scales size to the largest size with the same aspect ratio that fits in box; without
        /// allowEnlarge a size that already fits is kept.</summary>
        public static Size ScaleSizeToFit(Size size, Size box, bool allowEnlarge)
        {
            double f = Math.Min((double)box.Width / size.Width, (double)box.Height / size.Height);
            if (!allowEnlarge) f = Math.Min(f, 1);
            return new Size((int)(size.Width * f), (int)(size.Height * f));
        }

        /// <summary>Gives r at least minSize, at most the size of bounds, and moves it inside bounds.</summary>
        public static Rectangle ClampRectangle(Rectangle r, Size minSize, Rectangle bounds)
        {
            int w = Clamp(r.Width, Math.Min(minSize.Width, bounds.Width), bounds.Width);
            int h = Clamp(r.Height, Math.Min(minSize.Height, bounds.Height), bounds.Height);
            return new Rectangle(Clamp(r.X, bounds.Left, bounds.Right - w), Clamp(r.Y, bounds.Top, bounds.Bottom - h), w, h);
        }

        /// <summary>Applies gamma to each colour channel (0.5 brightens, 2 darkens); alpha is kept.</summary>
        public static Color ColorGamma(Color c, double gamma)
        {
            int g(int v) => (int)Math.Round(255 * Math.Pow(v / 255.0, gamma));
            return Color.FromArgb(c.A, g(c.R), g(c.G), g(c.B));
        }

        /// <summary>Gives the control and its children the system's dialog font.</summary>
        public static void UseSystemFont(this Control control) => control.Font = SystemFonts.MessageBoxFont;

        /// <summary>MouseWheel handler for numeric fields and track bars: the wheel does not change their value.</summary>
        public static void ScrollFix(object sender, MouseEventArgs e)
        {
            if (e is HandledMouseEventArgs h) h.Handled = true;
        }

        public static void InvokeAsRequired(this Control control, Action action)
        {
            if (control.InvokeRequired) control.Invoke(action);
            else action();
        }

        public static Color Argb(int a, int r, int g, int b) => Color.FromArgb(a, r, g, b);

        /// <summary>Colour of hue h (degrees), saturation s, value v and alpha a (all 0..1).</summary>
        public static Color ColorFromHsv(double h, double s, double v, double a)
        {
            h = mod(h, 360) / 60;
            int i = (int)Math.Floor(h);
            double f = h - i, p = v * (1 - s), q = v * (1 - s * f), t = v * (1 - s * (1 - f));
            var (r, g, b) = i == 0 ? (v, t, p) : i == 1 ? (q, v, p) : i == 2 ? (p, v, t) : i == 3 ? (p, q, v) : i == 4 ? (t, p, v) : (v, p, q);
            int c(double x) => (int)Math.Round(255 * Clamp(x, 0, 1));
            return Color.FromArgb(c(a), c(r), c(g), c(b));
        }

        static IEnumerable<FieldInfo> CleanupFields(object o)
            => o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.IsDefined(typeof(CleanupAttribute), true));

        /// <summary>Drops the references held in the fields marked [Cleanup], so that a closed tool
        /// keeps nothing alive.</summary>
        public static void Cleanup(object o)
        {
            foreach (var f in CleanupFields(o)) f.SetValue(o, null);
        }

        /// <summary>True while a field marked [Cleanup] is unset (before set-up or after
        /// <see cref="Cleanup"/>): event handlers must then do nothing.</summary>
        public static bool IsHotBlocked(object o) => CleanupFields(o).Any(f => f.GetValue(o) == null);
    }

    /// <summary>Times a block of code: disposing it writes the label and the elapsed time (to the console or to
    /// the debug output) when active.</summary>
    public class Benchmark : IDisposable
    {
        readonly Stopwatch watch = Stopwatch.StartNew();
        readonly string label;
        readonly bool active, toConsole;

        public Benchmark(string label, bool active, bool toConsole)
        {
            this.label = label;
            this.active = active;
            this.toConsole = toConsole;
        }

        public void Dispose()
        {
            if (!active) return;
            string line = label + watch.ElapsedMilliseconds + " ms";
            if (toConsole) Console.WriteLine(line);
            else Debug.WriteLine(line);
        }
    }
    /// <summary>An integer whose conversion to int is taken modulo Modulus, so that i - 1 and i + 1
    /// index a cyclic array; comparisons and ++ use the plain value.</summary>
    public struct ModInt
    {
        public readonly int Value, Modulus;

        public ModInt(int value, int modulus)
        {
            Value = value;
            Modulus = modulus;
        }

        public static explicit operator int(ModInt m) => Utils.mod(m.Value, m.Modulus);
        public static ModInt operator +(ModInt m, int k) => new ModInt(m.Value + k, m.Modulus);
        public static ModInt operator -(ModInt m, int k) => new ModInt(m.Value - k, m.Modulus);
        public static ModInt operator ++(ModInt m) => m + 1;
        public static bool operator <(ModInt m, int k) => m.Value < k;
        public static bool operator >(ModInt m, int k) => m.Value > k;
    }

    /// <summary>Marks fields that <see cref="Utils.Cleanup"/> clears.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CleanupAttribute : Attribute { }

    /// <summary>Marks instance methods that <see cref="Extensions.InvokeAllInstanceMethodsWithOnInitAttribute"/> runs.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class OnInitAttribute : Attribute { }
}
