/*
 * Exposes the piece and host form, and takes each modifier's edit outcome.
 */
namespace QuaviRio.Modification;

public interface IModifierStackCallback
{
	WorkPiece Piece { get; }

	MainForm HostForm { get; }

	void ConfirmedEdit(Modifier modifier);

	void CanceledEdit(Modifier modifier);
}
