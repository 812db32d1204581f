/// <summary>
/// An integer grid coordinate with an "x|y" string key; for example, (3,-1) maps to "3|-1".
/// </summary>
public struct Point
{

	public int X;

	public int Y;

	public Point(int x, int y)
	{
		X = x;
		Y = y;
	}

	public Point(string key)
	{
		X = 0;
		Y = 0;
		Key = key;
	}

	public bool IsEmpty
	{
		get
		{
			return X == 0 && Y == 0;
		}
	}

	public string Key
	{
		get
		{
			return X + "|" + Y;
		}
		set
		{
			string[] parts = value.Split('|');
			X = int.Parse(parts[0]);
			Y = int.Parse(parts[1]);
		}
	}

	/// <summary>
	/// The ring index is |y| when that exceeds |x|, else (|x|+|y|)/2; for example, (3,1) gives 2.
	/// </summary>
	public int Layer
	{
		get
		{
			int absX = System.Math.Abs(X);
			int absY = System.Math.Abs(Y);
			if (absX < absY)
			{
				return absY;
			}
			return (absX + absY) / 2;
		}
	}
}
