/*
 * Keeps an ordered, user-editable list of mesh modifiers that are applied one after another on top
 * of an unmodified copy of the work piece's mesh, with each modifier's output cached in its
 * Result. LoadResult rebuilds Piece.Mesh at any point in the stack from the nearest enabled cached
 * result and then reapplies the modifiers after it. UpdateFrom, RemoveAt, InsertionMove and
 * AddModifier rely on it before they reapply the rest of the stack. Changes that would invalidate
 * later ResultOnly modifiers first ask the user through PopulateDependingModifiersAndContinue,
 * which stores those modifiers in dependingModifiers so RemoveAnyDependingModifiers can delete
 * them afterwards. Edits start in BeginEdit and finish through the IModifierStackCallback methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using QuaviRio.Data;
using QuaviRio.Special;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using devDept.Eyeshot;
using devDept.Geometry;

namespace QuaviRio.Modification {
	public class ModifierStack : IModifierStackCallback {
		public WorkPiece Piece { get; set; }
		public MainForm HostForm { get; set; }
		/// <summary>
		/// The base input for LoadResult when no enabled modifier at or before the requested index
		/// has a cached result.
		/// </summary>
		public CompressedMesh UnmodifiedMesh;
		public CompressedMesh ImportedFinalMesh;
		/// <summary>
		/// RemoveAt and InsertionMove throw for any index below this, so the modifiers before it
		/// cannot be removed or moved.
		/// </summary>
		public int FirstMovable;
		public readonly BindingList<Modifier> Modifiers;
		public Modifier EditingModifier;
		/// <summary>
		/// Set by PopulateDependingModifiersAndContinue and consumed by
		/// RemoveAnyDependingModifiers; null means nothing is pending removal.
		/// </summary>
		List<Modifier> dependingModifiers;
		/// <summary>
		/// AddModifier keeps any of these at the end of the stack in this order, so adding Solidify
		/// to [A, Mirror] gives [A, Solidify, Mirror].
		/// </summary>
		public static Type[] terminatingModTypes = new Type[] { typeof(TrimLineTool), typeof(Solidify), typeof(MirrorModifier) };

		public Modifier this[int index] => Modifiers[index];

		public ModifierStack(MainForm mf, WorkPiece piece) : this(mf, piece, "") {
		}

		public ModifierStack(MainForm mf, WorkPiece piece, string selectedModifiers) {
			this.HostForm = mf;
			this.Piece = piece;
			UnmodifiedMesh = new CompressedMesh(piece.Mesh, false, false);

			Modifiers = new BindingList<Modifier>();
			if (selectedModifiers != "")
			{
				string adir = Path.Combine(Utils.AppData, StringTable.StringTable.FWl1mr5TH8(2298), StringTable.StringTable.FWl1mr5TH8(2314));
				// Each '|'-separated entry is a path relative to adir. Its folder selects the
				// agent type, its file name without extension becomes the description, and its
				// content becomes the serialized parameters.
				string[] names = selectedModifiers.Split('|');
				var notFound = 0;
				var loadErrors = 0;
				foreach (string n in names) {
					var ind = n.IndexOf(Path.DirectorySeparatorChar);
					// Each entry must contain a directory separator; with none, IndexOf returns -1 and
					// Substring throws.
					string fl1 = n.Substring(0, ind);
					string name = Path.GetFileNameWithoutExtension(n);
					string path = Path.Combine(adir, n);
					if (File.Exists(path))
					{
						string data = File.ReadAllText(path);
						Type type = ModifierAgents.GetAgentTypeFromFolderName(fl1);
						if (type != null)
						{
							// Waiting makes each modifier be applied before the next one is added,
							// so the file order is kept; edit is false, so no editor opens.
							AddModifier(type, data, false, name).Wait();
						}
						else
							loadErrors++;
					}
					else
						notFound++;
				}
				mf.UpdateViewport();
				// Missing files and unknown folders are counted separately, and the message
				// reports whichever of the two occurred.
				if (loadErrors > 0 || notFound > 0)
				{
					string msg;
					if (notFound > 0 && loadErrors > 0)
						msg = string.Concat(string.Format(StringTable.StringTable.FWl1mr5TH8(28384), loadErrors + notFound), string.Format(StringTable.StringTable.FWl1mr5TH8(28448), notFound), string.Format(StringTable.StringTable.FWl1mr5TH8(28508), loadErrors));
					else if (notFound > 0)
						msg = string.Format(StringTable.StringTable.FWl1mr5TH8(28592), notFound);
					else
						msg = string.Format(StringTable.StringTable.FWl1mr5TH8(28704), loadErrors);
					MessageBox.Show(msg, StringTable.StringTable.FWl1mr5TH8(28834), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
			// Subscribing only after loading keeps the insertions above from reaching
			// HandleAnyChange.
			Modifiers.ListChanged += HandleAnyChange;
		}

		public ModifierStack(MainForm mf, WorkPiece piece, InsoleAuxData auxData) {
			this.HostForm = mf;
			this.Piece = piece;
			UnmodifiedMesh = auxData.UnmodifiedInsole;
			ImportedFinalMesh = new CompressedMesh(piece.Mesh, true, true);
			Modifiers = new BindingList<Modifier>(auxData.Modifiers.Select(a => new Modifier(a)).ToList());
			Modifiers.ListChanged += HandleAnyChange;
			foreach (Modifier mod in Modifiers)
				mod.SetOwner(this);

			// Making the imported mesh the top modifier's result lets LoadResult find the final
			// mesh already cached instead of recomputing the stack.
			if (Modifiers.Count > 0)
				Modifiers.Last().Result = ImportedFinalMesh;
		}

		async void HandleAnyChange(object a, ListChangedEventArgs b) {
			int ind = b.NewIndex;
			// Only an ItemChanged event for this one property name is handled; additions,
			// deletions and moves are ignored.
			if (b.ListChangedType == ListChangedType.ItemChanged && b.PropertyDescriptor != null && b.PropertyDescriptor.Name == StringTable.StringTable.FWl1mr5TH8(25032))
			{
				if (!PopulateDependingModifiersAndContinue(ind, StringTable.StringTable.FWl1mr5TH8(35080)))
				{
					// If the user declines, Enabled is flipped back with notifications off, so the
					// revert does not re-enter this handler.
					Modifiers.RaiseListChangedEvents = false;
					Modifier mod = Modifiers[ind];
					mod.Enabled = !mod.Enabled;					
					Modifiers.RaiseListChangedEvents = true;
				}
				else
				{
					RemoveAnyDependingModifiers();
					await UpdateFrom(ind);
				}
			}
		}

		public async void BeginEdit(int index) {
			if (PopulateDependingModifiersAndContinue(index, StringTable.StringTable.FWl1mr5TH8(35130)))
			{
				if (!Modifiers[index].Flags.Has(ModifierFlags.NotEditable))
				{
					if (EditingModifier != null)
						EditingModifier.CancelEdit();

					// Piece.Mesh is set to the modifier's input, which is the stack result just
					// below it, before the modifier begins editing.
					await LoadResult(index - 1);
					EditingModifier = Modifiers[index];

					HostForm.EnableDisableControls(HideMsg.Lock);
					EditingModifier.BeginEdit(this);
				}
			}
		}
		async void IModifierStackCallback.ConfirmedEdit(Modifier modifier) {
			EditingModifier = null;
			int index = Modifiers.IndexOf(modifier);
			RemoveAnyDependingModifiers();
			// Recomputation starts at the modifier after the confirmed one; LoadResult(index) uses
			// the confirmed modifier's own result if it is cached.
			await UpdateFrom(index + 1);
			HostForm.EnableDisableControls(HideMsg.Unlock);
		}
		async void IModifierStackCallback.CanceledEdit(Modifier modifier) {
			EditingModifier = null;
			int index = Modifiers.IndexOf(modifier);
			// Canceling drops the pending list, so depending modifiers that were confirmed for
			// removal are kept.
			dependingModifiers = null;
			// Empty parameters mark a modifier that was added for editing and never confirmed, so
			// it is removed; otherwise the final result of the whole stack is restored.
			if (modifier.SerializedParams == "")
				await RemoveAt(index);
			else
			{
				await LoadResult(Modifiers.Count - 1);
				HostForm.UpdateViewport();
			}
			HostForm.EnableDisableControls(HideMsg.Unlock);
		}
		/// <summary>
		/// Collects the modifiers that depend on the one at index and returns true, or returns false if decided not to proceed.
		/// Does not modify anything.
		/// </summary>
		public bool PopulateDependingModifiersAndContinue(int index, string caption) {
			// The modifier at index itself is excluded. Example: with ResultOnly modifiers at 3
			// and 5, index 2 collects both and index 4 collects only 5.
			dependingModifiers = Modifiers.Skip(index + 1).Where(a => a.Flags.Has(ModifierFlags.ResultOnly)).ToList();
			if (dependingModifiers.Count > 0)
			{
				string mlist = StringTable.StringTable.FWl1mr5TH8(28872);
				foreach (Modifier m in dependingModifiers)
					mlist += string.Format(StringTable.StringTable.FWl1mr5TH8(29098), Modifiers.IndexOf(m), m.AgentDisplayName, m.Description);
				mlist += StringTable.StringTable.FWl1mr5TH8(29138);
				DialogResult result = MessageBox.Show(mlist, StringTable.StringTable.FWl1mr5TH8(29208), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				// Clearing the list on refusal makes a later RemoveAnyDependingModifiers call do
				// nothing.
				if (result != DialogResult.Yes)
				{
					dependingModifiers = null;
					return false;
				}
			}
			else
				dependingModifiers = null;
			return true;
		}

		public void RemoveAnyDependingModifiers() {
			if (dependingModifiers != null)
			{
			    foreach (Modifier m in dependingModifiers)
				    Modifiers.Remove(m);
				dependingModifiers = null;
			}
		}

		/// <summary>
		/// Removes modifier i, recalculates and (if a modifier was removed) sets the new modifier stack in place of the existing.
		/// </summary>
		public async Task RemoveAt(int i) {
			if (i < FirstMovable)
				throw new InvalidOperationException(StringTable.StringTable.FWl1mr5TH8(35160));
			if (!PopulateDependingModifiersAndContinue(i, StringTable.StringTable.FWl1mr5TH8(29208)))
				return;
			Modifiers.RemoveAt(i);

			RemoveAnyDependingModifiers();
			// Slot i now holds the modifier that followed the removed one, so recomputation starts
			// there.
			await UpdateFrom(i);
			InvokeModifiersChanged();
		}

		public async Task InsertionMove(int from, int to) {
			if (from < FirstMovable)
				throw new InvalidOperationException(StringTable.StringTable.FWl1mr5TH8(35208));
			if (to < FirstMovable)
				throw new InvalidOperationException(StringTable.StringTable.FWl1mr5TH8(35252));
			// Every modifier from the lower of the two positions onward gets a new input, so both
			// the confirmation and the update start there.
			int mins = Math.Min(from, to);
			if (!PopulateDependingModifiersAndContinue(mins, StringTable.StringTable.FWl1mr5TH8(35306)))
				return;
			if (Modifiers[from].Flags.Has(ModifierFlags.Terminating) || Modifiers[to].Flags.Has(ModifierFlags.Terminating))
				return;
			Modifiers.RaiseListChangedEvents = false;
			Modifiers.InsertionMove(from, to);
			Modifiers.RaiseListChangedEvents = true;

			RemoveAnyDependingModifiers();
			await UpdateFrom(mins);

			InvokeModifiersChanged();
		}

		/// <summary>
		/// Applies the modifier at index to the result of the one at index-1. Does not notify the modifier of
		/// the new result (and does not LoadResult()).
		/// </summary>
		async Task ApplyModifier(int index) {
			Modifier m = Modifiers[index];
			// A disabled modifier leaves Piece.Mesh unchanged, so the next modifier receives the
			// same input.
			if (m.Enabled)
			{
				await m.Apply(this);
			}
		}

		public async Task LoadResult(int index) {
			CompressedMesh res = UnmodifiedMesh;
			// Indexes past the end are clamped. Index -1 loads UnmodifiedMesh and applies nothing.
			// Example: with three modifiers and only modifier 0 cached, LoadResult(2) loads
			// modifier 0's result and applies modifiers 1 and 2.
			index = Math.Min(index, Modifiers.Count - 1);
			int j = -1;
			for (int i = index; i >= 0; i--)
			{
				Modifier m = Modifiers[i];
				if (m.Enabled && m.Result != null)
				{
					j = i;
					res = m.Result;
					break;
				}
			}
			Point3D[] vert = res.GetVertices();
			IndexTriangle[] tri = res.GetTriangles(true);
			// Normals and texture coordinates are cleared because they belong to the previous
			// vertex set.
			Piece.Mesh.Normals = null; Piece.Mesh.TextureCoords = null;
			Piece.Mesh.Vertices = vert; Piece.Mesh.Triangles = tri;
			for (int i = j + 1; i <= index; i++)
				await ApplyModifier(i);
		}

		/// <summary>
		/// With these caches cleared, LoadResult falls back to an earlier cached result or to
		/// UnmodifiedMesh.
		/// </summary>
		public void InvalidateResultsFrom(int index) {
			for (int i = index; i < Modifiers.Count; ++i)
				Modifiers[i].Result = null;
		}
		/// <summary> Caches results in-place. </summary>
		public async Task UpdateFrom(int index) {
			if (EditingModifier != null)
				EditingModifier.CancelEdit();
			await LoadResult(index - 1);
			// Math.Max makes UpdateFrom(0) and negative indexes start from the first modifier,
			// after LoadResult has loaded the unmodified mesh.
			for (int i = Math.Max(index, 0); i < Modifiers.Count; ++i)
				await ApplyModifier(i);
			HostForm.UpdateViewport();
		}
		public async Task UpdateAll() {
			await UpdateFrom(0);
		}

		/// <summary>
		/// The data of every modifier in the stack that carries data of type T, in stack order.
		/// </summary>
		public IEnumerable<T> GetModifierDatas<T>() {
			return Modifiers.Select(m => m.ModifierData).OfType<T>();
		}

		public event EventHandler ModifiersChanged;
		void InvokeModifiersChanged() {
			ModifiersChanged?.Invoke(this, EventArgs.Empty);
			HostForm.UpdateMirrorCheckBoxState();
		}

		/// <summary>
		/// Adds a modifier with no parameters yet: an editable agent opens for editing, any other is applied at once.
		/// </summary>
		public Task AddModifier(Type agentType, string description = "") {
			return AddModifier(agentType, "", !ModifierAgents.GetAgent(agentType).Flags.Has(ModifierFlags.NotEditable), description);
		}

		public async Task AddModifier(Type agentType, string serializedParams, bool edit, string description = "") {
			if (!typeof(IModifierAgent).IsAssignableFrom(agentType))
				throw new ArgumentException(string.Format(StringTable.StringTable.FWl1mr5TH8(35350), agentType), StringTable.StringTable.FWl1mr5TH8(35480));

			int n = Modifiers.Count;
			int pos = n;
			// The types are walked from last to first, and pos moves in front of each later
			// terminating modifier already present. Example: [A, Solidify, Mirror] plus
			// TrimLineTool gives pos 1, which produces [A, TrimLineTool, Solidify, Mirror].
			foreach (Type type in Enumerable.Reverse(terminatingModTypes)) {
				int j = Modifiers.FindLastIndex(a => a.AgentType == type);
				if (type == agentType) {
					if (j != -1) {
						// An existing non-editable terminating modifier works as a toggle: adding
						// it again without edit removes it. An editable one is reopened for
						// editing instead of being duplicated.
						if (Modifiers[j].Flags.Has(ModifierFlags.NotEditable)) {
							if (!edit) {
								await RemoveAt(j);
								HostForm.UpdateViewport();
							}
						}
						else {
							Utils.Assert(edit);
							BeginEdit(j);
						}
						return;
					}
					break;
				}
				else if (j != -1) {
					// Holds only while the terminating modifiers already sit at the end in the
					// order given by terminatingModTypes.
					Utils.Assert(j == pos - 1);
					pos = j;
				}
			}
			Modifier mod = new Modifier(this, agentType, serializedParams);
			mod.Description = description;
			bool needToUpdate = pos < n; // if the modifier is inserted before the end of the stack, need to update.

			if(agentType == typeof(RegionShrinkwrap))
			{
				if (HostForm.Pfd?.Reference_Basic == null)
				{
					MessageBox.Show("Can not create shrinkwrap modifier before an insole has been loaded",
						"Shrinkwrapping Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return;
				}
				// The fitting runs on the unmodified mesh; afterwards every cached result is
				// cleared, which forces a recompute from the new position.
				if(HostForm.Pfd.Shrinkwrapped==null)
				{
					await LoadResult(-1);
					await HostForm.PerformFitting(false);
					InvalidateResultsFrom(0);
					needToUpdate = true;
				}
			}
			// When the modifier is appended with no update needed, Piece.Mesh is expected to
			// already hold the top of the stack, which becomes the new modifier's input.
			if (needToUpdate)
			{
				await LoadResult(pos - 1);
			}
			Modifiers.Insert(pos, mod);

			if (edit) {
				Utils.Assert(!mod.Flags.Has(ModifierFlags.NotEditable));
				BeginEdit(pos);
			}
			else {
				// The new modifier is applied first, then every modifier after it, such as the
				// terminating ones that pos placed behind it.
				await ApplyModifier(pos);
				for (int i = pos + 1; i < Modifiers.Count; ++i)
					await ApplyModifier(i);
				HostForm.UpdateViewport();
			}
		}
	}
}
