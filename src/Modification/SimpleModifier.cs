/*
 * Holds one Modifier built from an agent type and serialized parameters, and acts as its callback.
 * Confirm and cancel notifications go to the optional delegates, and Apply runs the modifier
 * against this object.
 */
using System;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Numerics;

namespace QuaviRio.Modification
{
	public class SimpleModifier : IModifierStackCallback
	{
		public MainForm HostForm { get; private set; }
		public WorkPiece Piece { get; private set; }

		public Action<Modifier> ConfirmedEdit { get; set; }
		public Action<Modifier> CanceledEdit { get; set; }

		Modifier modifier;

		public SimpleModifier(MainForm mf, Type agentType, WorkPiece piece, string serializedParams)
		{
			this.HostForm = mf;
			this.Piece = piece;
			// Passing this makes the modifier report back through the explicit interface methods
			// below.
			modifier = new Modifier(this, agentType, serializedParams);
		}


		void IModifierStackCallback.ConfirmedEdit(Modifier modifier)
		{
			// If no handler is set, the notification is dropped.
			this.ConfirmedEdit?.Invoke(modifier);
		}

		void IModifierStackCallback.CanceledEdit(Modifier modifier)
		{
			this.CanceledEdit?.Invoke(modifier);
		}

		public async Task Apply()
		{
			await modifier.Apply(this);
		}
	}
}
