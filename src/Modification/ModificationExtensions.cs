/*
 * Defines property-changing event arguments that carry a settable cancel flag, plus extension
 * helpers. One helper locates a modifier inside the list of the stack that owns it; the other
 * tests whether every bit of a flag is set.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using static QuaviRio.Utility.Extensions;

namespace QuaviRio.Modification
{
    public class CancellablePropertyChangingEventArgs : PropertyChangingEventArgs
    {
        public bool Canceled { get; set; }
        public CancellablePropertyChangingEventArgs(string propertyName) : base(propertyName){}
    }

    public static class ModificationExtensions
    {
        // Returns (List, index, modifier, owner)
        public static (IList<Modifier>, int, Modifier, ModifierStack) FindInStack(this IModifierCallback m)
        {
            var modifier = m as Modifier;
            var owner = modifier?.Owner as ModifierStack;
            var list = owner?.Modifiers;
            var index = list?.IndexOf(modifier) ?? -1;
            return (list, index, modifier, owner);
        }

        /// <summary>
        /// This is true only when all bits of flag are present, so a zero flag always yields true.
        /// </summary>
        public static bool Has(this ModifierFlags flags, ModifierFlags flag) => (flags & flag) == flag;
    }
}
