/*
 * Reference points count up from zero, negatives mark none and done, and Back and AfoBack alias
 * existing points.
 */
namespace QuaviRio;

public enum RefPoint
{
	Done = -2,
	None = -1,
	Mtp1 = 0,
	Mtp5 = 1,
	Heel = 2,
	Arch = 3,
	BackHeel = 4,
	Calf = 5,
	BackAnkle = 6,
	LatMalleolus = 7,
	MedMalleolus = 8,
	FrontAnkle = 9,
	FoamBoxCorner1 = 10,
	FoamBoxCorner2 = 11,
	FoamBoxCorner3 = 12,
	Back = BackHeel,
	AfoBack = BackAnkle
}
