using QuaviRio.Modification;

namespace QuaviRio.Special
{
    /// <summary>
    /// The regional shrinkwrap: the Deformation tool in its shrinkwrap variant, which paints the
    /// region weights (RegionalShrinkwrapData: MetaWeights, TargetWeight) into the host's perfect-fit
    /// data and fades the fitting with them.
    /// </summary>
    [ModifierAgent(nameof(RegionShrinkwrap))]
    public class RegionShrinkwrap : Deformation
    {
        public RegionShrinkwrap() : base(typeof(RegionShrinkwrap))
        {
        }
    }
}
