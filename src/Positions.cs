/*
 * Mutable holder for three double coordinates, each zero until assigned.
 */
using System.Runtime.CompilerServices;

namespace QuaviRio
{
    public class Positions
    {
        public double Z_pos, Y_pos, X_pos;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Positions()
        {
        }
    }
}
