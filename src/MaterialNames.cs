/*
 * Keeps three material names as constants: one for projection and two auxiliary ones.
 */
namespace QuaviRio;

public static class MaterialNames
{
	public const string Projection = "projected";

	public const string InsoleAux = "InsoleAuxMaterial";

	public const string FootAux = "FootAuxMaterial";
}
