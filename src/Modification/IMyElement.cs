namespace QuaviRio.Modification;

/// <summary>
/// An element that hands out itself under the type T.
/// </summary>
public interface IMyElement<T>
{
	T Self();
}
