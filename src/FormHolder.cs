namespace QuaviRio
{
    /// <summary>
    /// Passed by reference through MainForm.FootTextureContext's texture steps; none of them
    /// reads or writes a member of it.
    /// </summary>
    internal struct FormHolder
    {
    }
}
