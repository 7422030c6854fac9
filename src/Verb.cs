namespace QuaviRio;

/// <summary>
/// The modes that MainForm.InitVerb pushes on its verb stack; TopVerb tells the viewport handlers
/// and the special tools which one is active.
/// </summary>
public enum Verb
{
	None,
	Special,
	Measure,
	ViewCalc,
	Paint,
	Text,
	AddAnchorPoint,
	WorkOperations,
	Rotate_Mirror = WorkOperations,	// the Points button pushes one name, the viewport's mouse down reads the other
	Scale,
	MoldEdit,
	Addon1,
	Game,
	MirroringAssistant,
	LateralToMedial,
	PerfectPostingAssistant,
	Deform,
	AFODeform,
	Smooth,
	Freeform,
	Confirm_Cancel,
	TrimOrthosis,
	LatticeTYPE
}
