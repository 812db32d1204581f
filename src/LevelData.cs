/// <summary>
/// A plain per-level record of generation settings, layout, progress and lock state. A level's id
/// is its position in GameData.LevelDatas, found by searching the list each time it is read.
/// </summary>
public class LevelData
{

	public int nTimes;

	public int numLayers;

	public int numColours;

	public int numPunishmentBubbles;

	public int punishmentUpperLimit;

	public float iceProbability;

	public float rockProbability;

	public float skullProbability;

	public float zombieProbability;

	public bool lowFriction;

	public string gameLogic;

	public int startlevel;

	public int endlevel;

	public int limit;

	public int numStar;

	public int highScore;

	public System.Collections.Generic.List<int> startingNewBubbles = new System.Collections.Generic.List<int>();

	public System.Collections.Generic.Dictionary<string, int> layout = new System.Collections.Generic.Dictionary<string, int>();

	/// <summary>
	/// New records start locked.
	/// </summary>
	public bool locked = true;

	public System.Collections.Generic.List<Bead.BeadType> typeList = new System.Collections.Generic.List<Bead.BeadType>();

	public int id
	{
		get
		{
			// Gives -1 when this record is not in the list.
			return GameData.LevelDatas.IndexOf(this);
		}
	}
}
