/*
 * Wraps one E_PerfectFitVersion value for a list, showing the enum member's name as its text.
 */
using QuaviRio.Utility.Data;

namespace QuaviRio
{
    /// <summary>One entry of FileOpenForm's perfect-fit version list.</summary>
    public class PerfectFitVersionInfo
    {
        public E_PerfectFitVersion Value { get; }
        public string DisplayName => Value.ToString();

        public PerfectFitVersionInfo(E_PerfectFitVersion value)
        {
            Value = value;
        }
    }
}
