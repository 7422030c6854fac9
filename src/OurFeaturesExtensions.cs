/*
 * Extension queries on OurFeatures flags that report whether local export is enabled at all and
 * whether its exports are logged.
 */
using QuaviRio.Utility;
using System.Runtime.CompilerServices;

namespace QuaviRio
{
    public static class OurFeaturesExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasLogLocalExport(this OurFeatures f)
        {
            // Only the NotLogged flag is checked, so this is also true when neither local-export
            // flag is set.
            return !f.Has(OurFeatures.LocalExportNotLogged);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasLocalExport(this OurFeatures f)
        {
            return f.HasAny(OurFeatures.LocalExportNotLogged | OurFeatures.LocalExportLogged);
        }
    }
}
