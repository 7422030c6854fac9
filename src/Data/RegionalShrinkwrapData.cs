/*
 * Plain data containers for fitting results. They hold weight arrays and a target weight, and
 * PerfectFitData adds point arrays for reference, contour-fitted and shrinkwrapped geometry,
 * including edge variants.
 */
using devDept.Geometry;


namespace QuaviRio.Data
{
    public class PerfectFitData
    {
        public double[] Weights;
        public double[] RswMetaWeights;
        public double RswTargetWeight;
        public devDept.Geometry.Point3D[] Reference_Basic;
        public devDept.Geometry.Point3D[] Reference_ContourFitted;
        public devDept.Geometry.Point3D[] Shrinkwrapped;
        public devDept.Geometry.Point3D[] Shrinkwrapped_BasicEdge;
        public devDept.Geometry.Point3D[] Shrinkwrapped_ContourFittedEdge;
    }
    public class RegionalShrinkwrapData
    {
        public double[] MetaWeights;
        public double TargetWeight;
    }
}
