/*
 * Carries a modifier's description and data and its owner, and takes edit outcomes.
 */
namespace QuaviRio.Modification;

public interface IModifierCallback
{
	string Description { get; set; }

	object ModifierData { get; set; }

	IModifierStackCallback Owner { get; }

	void ConfirmedEdit(string newParams);

	void CanceledEdit();
}
