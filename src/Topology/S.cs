namespace QuaviRio.Topology
{
    /// <summary>
    /// Messages of the exceptions the topology helpers throw.
    /// </summary>
    static class S
    {
        public const string no_sections_pl_mesh = "The plane does not cut the mesh.";
        public const string idk_wat_mesh = "No mesh lies under all of the points.";
    }
}
