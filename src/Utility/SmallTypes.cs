using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Duos
{
    /// <summary>A pair of values.</summary>
    public class Duo<T1, T2>
    {
        public readonly T1 First;
        public readonly T2 Second;

        public Duo(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }
    }
}

namespace Couples
{
    /// <summary>A pair of values (a Duo under the name other files use).</summary>
    public class Couple<T1, T2> : Duos.Duo<T1, T2>
    {
        public Couple(T1 first, T2 second) : base(first, second) { }
    }
}

namespace QuaviRio.Utility.Topology
{
    /// <summary>Where a projection met a triangle; the projecting code passes it through.</summary>
    public enum Locus { }
}

namespace QuaviRio.Utility
{
    /// <summary>A one-to-one map between two value sets, looked up from either side.</summary>
    public class OneToOne<T1, T2> : IEnumerable<(T1, T2)>
    {
        readonly List<(T1, T2)> pairs = new List<(T1, T2)>();

        public void Add(T1 a, T2 b)
        {
            if (TryGetByFirst(a, out _) || TryGetBySecond(b, out _)) throw new ArgumentException("Value already mapped");
            pairs.Add((a, b));
        }

        public T2 this[T1 a] => TryGetByFirst(a, out var b) ? b : throw new KeyNotFoundException();

        public bool TryGetByFirst(T1 a, out T2 b)
        {
            int i = pairs.FindIndex(p => EqualityComparer<T1>.Default.Equals(p.Item1, a));
            b = i < 0 ? default : pairs[i].Item2;
            return i >= 0;
        }

        public bool TryGetBySecond(T2 b, out T1 a)
        {
            int i = pairs.FindIndex(p => EqualityComparer<T2>.Default.Equals(p.Item2, b));
            a = i < 0 ? default : pairs[i].Item1;
            return i >= 0;
        }

        public IEnumerator<(T1, T2)> GetEnumerator() => pairs.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// A value with its display name, for list and combo boxes (DisplayMember/ValueMember name the members).
    /// A combo bound with ValueMember Value gives the value's text (settings store it so); code reads
    /// the typed value through the field NamedValue&lt;T&gt;.Value, which binding does not see.
    /// </summary>
    public abstract class NamedValue
    {
        public string Name { get; protected set; }
        public abstract string ValueToString { get; }
        public string Value => ValueToString;
        public override string ToString() => Name;
    }

    public class NamedValue<T> : NamedValue
    {
        public new readonly T Value;

        public NamedValue(T value, string name)
        {
            Value = value;
            Name = name;
        }

        public override string ValueToString => Value.ToString();
    }

    public static class EnumLocalizer
    {
        /// <summary>One entry per value of the enum, named after the value.</summary>
        public static List<NamedValue<T>> GetNamedValues<T>() where T : struct, Enum
            => Enum.GetValues(typeof(T)).Cast<T>().Select(v => new NamedValue<T>(v, v.ToString())).ToList();
    }

    /// <summary>A nestable "be quiet" flag: handlers skip their work while it is set.</summary>
    public class Silencer
    {
        int depth;

        public bool IsSet => depth > 0;

        /// <summary>Sets the flag until the returned object is disposed.</summary>
        public IDisposable Set
        {
            get
            {
                depth++;
                return new Releaser(this);
            }
        }

        public void Reset() => depth = 0;

        class Releaser : IDisposable
        {
            Silencer owner;
            public Releaser(Silencer s) => owner = s;
            public void Dispose()
            {
                if (owner != null && owner.depth > 0) owner.depth--;
                owner = null;
            }
        }
    }

    /// <summary>Runs queued work one item at a time in order. Asynchronous work runs off the UI thread and
    /// only the latest request under a key is kept; synchronous work runs on the owner's UI thread after the
    /// work queued before it.</summary>
    public class Debouncer
    {
        readonly Control owner;
        readonly Dictionary<string, int> latest = new Dictionary<string, int>();
        Task last = Task.FromResult(0);
        int counter;

        public Debouncer(Control owner) => this.owner = owner;

        Task Chain(Action a)
        {
            lock (latest)
                return last = last.ContinueWith(_ => a(), TaskScheduler.Default);
        }

        public Task EnqueueAsync(string key, Action work)
        {
            int id;
            lock (latest) latest[key] = id = ++counter;
            return Chain(() =>
            {
                lock (latest)
                    if (latest[key] != id) return;
                work();
            });
        }

        public Task EnqueueSync(Action work) => Chain(() =>
        {
            if (owner.IsHandleCreated && owner.InvokeRequired) owner.Invoke(work);
            else work();
        });
    }

    public static partial class Constants
    {
        /// <summary>Milliseconds per <see cref="Stopwatch"/> tick.</summary>
        public static readonly double TickTime_ms = 1000.0 / Stopwatch.Frequency;
    }

    /// <summary>A sparse array over integer indices from mins[d] to mins[d] + lengths[d] - 1 in each
    /// dimension; entries stay null until filled.</summary>
    public class SArray<T> where T : class
    {
        readonly int[] mins, lengths;
        readonly T[] items;

        public SArray(int[] mins, int[] lengths)
        {
            this.mins = (int[])mins.Clone();
            this.lengths = (int[])lengths.Clone();
            items = new T[lengths.Aggregate(1, (a, b) => a * b)];
        }

        public int Rank => mins.Length;

        /// <summary>The first and last index of dimension d.</summary>
        public (int, int) GetInterval(int d) => (mins[d], mins[d] + lengths[d] - 1);

        public int ClampIndex(int index, int d) => Utils.Clamp(index, mins[d], mins[d] + lengths[d] - 1);

        /// <summary>Position of the entry in storage order: the last index varies fastest, or the first with columnMajor.</summary>
        public int GetSeqIndex(bool columnMajor, params int[] index)
        {
            int seq = 0;
            for (int k = 0; k < Rank; k++)
            {
                int d = columnMajor ? Rank - 1 - k : k;
                seq = seq * lengths[d] + (index[d] - mins[d]);
            }
            return seq;
        }

        public T this[params int[] index]
        {
            get => items[GetSeqIndex(false, index)];
            set => items[GetSeqIndex(false, index)] = value;
        }

        public T GetAndInitIfNull(params int[] index)
        {
            int i = GetSeqIndex(false, index);
            return items[i] ?? (items[i] = Activator.CreateInstance<T>());
        }
    }

    /// <summary>A fixed number of flags, all false at first.</summary>
    public class BitArray
    {
        readonly bool[] bits;

        public BitArray(int count) => bits = new bool[count];

        public bool this[int i]
        {
            get => bits[i];
            set => bits[i] = value;
        }

        /// <summary>The first index whose flag equals value; false when there is none.</summary>
        public bool TryFind(bool value, out int index)
        {
            index = Array.IndexOf(bits, value);
            return index >= 0;
        }
    }

    public static class Matrix
    {
        /// <summary>Inverse of the 4x4 matrix m by Gauss-Jordan elimination; false (and no inverse) when m is singular.</summary>
        public static bool Inverse4(double[,] m, out double[,] inverse)
        {
            var a = new double[4, 8];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++) a[i, j] = m[i, j];
                a[i, 4 + i] = 1;
            }
            inverse = null;
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++)
                    if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                if (Math.Abs(a[p, c]) < 1e-12) return false;
                for (int j = 0; j < 8; j++) Utils.Swap(ref a[c, j], ref a[p, j]);
                double d = a[c, c];
                for (int j = 0; j < 8; j++) a[c, j] /= d;
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    double f = a[r, c];
                    for (int j = 0; j < 8; j++) a[r, j] -= f * a[c, j];
                }
            }
            inverse = new double[4, 4];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++) inverse[i, j] = a[i, 4 + j];
            return true;
        }
    }

    public static class Unsafe
    {
        /// <summary>Writes the 4 bytes of value into buffer at offset (machine byte order, as BitConverter reads them back).</summary>
        public static void ToBytes(float value, byte[] buffer, int offset) => Array.Copy(BitConverter.GetBytes(value), 0, buffer, offset, 4);
    }

    /// <summary>Integer 3-vector (cell counts and cell indices of a lattice).</summary>
    public struct Vec3I
    {
        public int X, Y, Z;
    }
}
