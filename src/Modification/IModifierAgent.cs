/*
 * An agent exposes flags, applies serialized parameters asynchronously, and runs an edit through
 * BeginEdit, then ConfirmEdit or CancelEdit.
 */
using System.Threading.Tasks;

namespace QuaviRio.Modification;

public interface IModifierAgent
{
	ModifierFlags Flags { get; }

	Task Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams);

	void BeginEdit(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams);

	void ConfirmEdit();

	void CancelEdit();
}
