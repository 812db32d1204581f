/*
 * Keeps the game's progress in static state. Level definitions come from a "levels" JSON resource,
 * and two endless modes are built in code. Stars, high scores and lock flags for each mode are
 * saved as JSON files under the persistent data path, while counters and the daily gift date live
 * in PlayerPrefs. Init must run before anything else reads this data. The total star count,
 * recomputed on each read, decides whether the shop, spin, laser and endless modes are unlocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class GameData : MonoBehaviour
{
    /// <summary>
    /// Caps both the number of levels read from the resource and the record ids that
    /// LoadLevelRecord accepts.
    /// </summary>
    private const int LevelCount = 110;
    public const int ShopUnlockStarCount = 33;
    public const int SpinUnlockStarCount = 33;
    public const int LaserUnlockStarCount = 33;

    /// <summary>
    /// Index i - 1 holds level i when LoadInfinity sums stars, while the level record file uses its
    /// id field directly as the index.
    /// </summary>
    public static List<LevelData> LevelDatas = new List<LevelData>();

    public static List<LevelData> Infinites = new List<LevelData>();

    /// <summary>
    /// These paths stay null until Init builds them from the persistent data path.
    /// </summary>
    static string LevelRecord = null;
    static string InfinityRecord = null;

    /// <summary>
    /// The load order matters: LoadLevelData replaces the whole list, so the saved record has to be
    /// applied after it. LoadInfinity reads the restored stars to set its locks, and
    /// LoadInfinityRecord indexes into the list that LoadInfinity built.
    /// </summary>
    public static void Init()
    {
        LevelRecord = Application.persistentDataPath + "/LevelRecord";
        InfinityRecord = Application.persistentDataPath + "/InfinityRecord";

        LoadLevelData();
        LoadLevelRecord();
        LoadInfinity();
        LoadInfinityRecord();

        if (LevelDatas.Count > 0)
        {
            // The first level is unlocked on every start, even if the record saved it as locked.
            LevelDatas[0].locked = false;
        }
    }

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install starts every counter at
    /// zero.
    /// </summary>
    public static int LevelEnterCount
    {
        get
        {
            return PlayerPrefs.GetInt("LevelEnterCount");
        }
        set
        {
            PlayerPrefs.SetInt("LevelEnterCount", value);
        }
    }

    public static int SpinCount
    {
        get
        {
            return PlayerPrefs.GetInt("SpinCount");
        }
        set
        {
            PlayerPrefs.SetInt("SpinCount", value);
        }
    }

    public static int LaserCount
    {
        get
        {
            return PlayerPrefs.GetInt("LaserCount");
        }
        set
        {
            PlayerPrefs.SetInt("LaserCount", value);
        }
    }

    /// <summary>
    /// The date is stored with ToString and read back with Convert.ToDateTime; when no value has
    /// been saved, the given default string is parsed instead.
    /// </summary>
    public static DateTime DailyGiftDate
    {
        get
        {
            return Convert.ToDateTime(PlayerPrefs.GetString("DailyGiftDate", "001/1/1 00:00:00"));
        }
        set
        {
            PlayerPrefs.SetString("DailyGiftDate", value.ToString());
        }
    }

    public static int FailCount
    {
        get
        {
            return PlayerPrefs.GetInt("FailCount");
        }
        set
        {
            PlayerPrefs.SetInt("FailCount", value);
        }
    }

    /// <summary>
    /// Claims the gift at most once per calendar day: a successful claim stamps the current time,
    /// which makes HasDailyGift false until the next local midnight.
    /// </summary>
    public static bool GetDailyGift()
    {
        if (HasDailyGift)
        {
            DailyGiftDate = System.DateTime.Now;
            return true;
        }
        return false;
    }

    public static bool HasDailyGift
    {
        get
        {
            // Only the dates are compared, so a claim at 23:59 allows a new claim one minute
            // later.
            return DailyGiftDate.Date < System.DateTime.Now.Date;
        }
    }

    public static int DailyGiftHour
    {
        get
        {
            // Hours from now until the midnight that follows the last claim, truncated by the
            // cast. For example, a claim earlier today checked at 15:30 gives 8.5, which becomes
            // 8. If the last claim was before today, the result is zero or negative.
            return (int)(DailyGiftDate.Date.AddDays(1) - System.DateTime.Now).TotalHours;
        }
    }

    public static string DailyGiftTime
    {
        get
        {
            // Countdown to the next local midnight; at 21:14:05 it yields "02:45:55".
            TimeSpan ts = System.DateTime.Now.Date.AddDays(1) - System.DateTime.Now;
            return ts.Hours.ToString("00") + ":" +
                   ts.Minutes.ToString("00") + ":" +
                   ts.Seconds.ToString("00");
        }
    }



    /// <summary>
    /// Walks every level on each read, so callers in loops pay for a full pass each time.
    /// </summary>
    public static int StarCount
    {
        get
        {
            int currentStarCount = 0;
            foreach (var levelData in GameData.LevelDatas)
            {
                currentStarCount += levelData.numStar;
            }
            return currentStarCount;
        }
    }

    public static bool ShopLocked
    {
        get
        {
            return StarCount < 33;
        }
    }

    public static bool SpinLocked
    {
        get
        {
            return StarCount < 33;
        }
    }

    public static bool LaserLocked
    {
        get
        {
            return StarCount < 33;
        }
    }

    /// <summary>
    /// Appends two endless modes. Each one unlocks only when the stars earned in its level range
    /// reach its limit.
    /// </summary>
    public static void LoadInfinity()
    {
        LevelData data = new LevelData();
        Infinites.Add(data);

        data.numColours = 6;
        data.numLayers = 5;
        data.nTimes = 1;
        data.punishmentUpperLimit = 6;
        data.numPunishmentBubbles = 10;
        data.startlevel = 1;
        data.endlevel = 33;
        data.limit = 99;

        int starCount = 0;
        // Sums levels startlevel..endlevel, capped by how many levels were loaded. The limit of 99
        // equals 33 levels × 3 stars.
        for (int i = data.startlevel; i <= Mathf.Min(LevelDatas.Count, data.endlevel); i++)
        {
            starCount += LevelDatas[i - 1].numStar;
        }
        // Recomputed from current stars on every Init; the saved endless record keeps only its
        // stars and high score.
        if (starCount < data.limit)
        {
            data.locked = true;
        }
        else
        {
            data.locked = false;
        }



        // The second mode adds ice, rock and skull chances and needs 198 stars (66 × 3) across
        // levels 1 to 66.
        data = new LevelData();
        Infinites.Add(data);

        data.numColours = 6;
        data.numLayers = 5;
        data.nTimes = 1;
        data.punishmentUpperLimit = 6;
        data.numPunishmentBubbles = 10;
        data.iceProbability = 0.3f;
        data.rockProbability = 0.1f;
        data.skullProbability = 0.1f;
        data.startlevel = 1;
        data.endlevel = 66;
        data.limit = 198;

        starCount = 0;
        for (int i = data.startlevel; i <= Mathf.Min(LevelDatas.Count, data.endlevel); i++)
        {
            starCount += LevelDatas[i - 1].numStar;
        }
        if (starCount < data.limit)
        {
            data.locked = true;
        }
        else
        {
            data.locked = false;
        }
    }

    public static void LoadLevelData()
    {
        int levelCount = 0;

        // Each JSON array entry becomes one LevelData, taking its fields by name.
        TextAsset json = Resources.Load<TextAsset>("levels");
        List<LevelData> levelsData = new List<LevelData>();
        JsonData data = JsonMapper.ToObject(json.text);
        foreach (JsonData levelJson in (IEnumerable)data)
        {
            LevelData levelData = new LevelData();
            levelData.nTimes = (int)levelJson["nTimes"];
            levelData.numLayers = (int)levelJson["numLayers"];
            levelData.numColours = (int)levelJson["numColours"];
            levelData.numPunishmentBubbles = (int)levelJson["numPunishmentBubbles"];
            levelData.punishmentUpperLimit = (int)levelJson["punishmentUpperLimit"];
            // Parsing the text form accepts a number whether the JSON wrote it as an integer or a
            // decimal.
            levelData.iceProbability = float.Parse(levelJson["iceProbability"].ToString());
            levelData.rockProbability = float.Parse(levelJson["rockProbability"].ToString());
            levelData.skullProbability = float.Parse(levelJson["skullProbability"].ToString());
            levelData.zombieProbability = float.Parse(levelJson["zombieProbability"].ToString());
            levelData.lowFriction = bool.Parse(levelJson["lowFriction"].ToString());
            levelData.gameLogic = levelJson["gameLogic"].ToString();
            foreach (var newBubble in (IEnumerable)levelJson["startingNewBubbles"])
            {
                levelData.startingNewBubbles.Add(int.Parse(newBubble.ToString()));
            }
            // The layout object maps string keys to integer values.
            foreach (System.Collections.DictionaryEntry kv in (IDictionary)levelJson["layout"])
            {
                levelData.layout[kv.Key.ToString()] = int.Parse(kv.Value.ToString());
            }
            levelsData.Add(levelData);

            // Stops once LevelCount levels are built, so extra entries in the resource are
            // ignored.
            if (++levelCount >= LevelCount)
            {
                break;
            }
        }

        // Replaces the list as a whole, dropping any stars or locks set before this call.
        LevelDatas = levelsData;
    }

    /// <summary>
    /// Overlays saved stars, high scores and locks onto the loaded levels. Each entry's id is used
    /// directly as the list index.
    /// </summary>
    public static void LoadLevelRecord()
    {
        Debug.Log(LevelRecord);
        if (System.IO.File.Exists(LevelRecord))
        {
            System.IO.StreamReader sr = System.IO.File.OpenText(LevelRecord);
            string str = sr.ReadToEnd();
            sr.Close();
            foreach (IDictionary value in (IEnumerable)JsonMapper.ToObject(str))
            {
                int id = int.Parse(value["id"].ToString());
                // A break rather than a skip: the first out-of-range id also drops every entry
                // after it.
                if (id >= LevelCount)
                {
                    break;
                }
                LevelDatas[id].numStar = int.Parse(value["numStar"].ToString());
                LevelDatas[id].highScore = int.Parse(value["highScore"].ToString());
                // An empty locked value keeps the lock state that was already set.
                if (!string.IsNullOrEmpty(value["locked"].ToString()))
                {
                    LevelDatas[id].locked = bool.Parse(value["locked"].ToString());
                }
            }
        }
    }

    /// <summary>
    /// Rewrites the whole file from the current list, one entry per level.
    /// </summary>
    public static void SaveLevelRecord()
    {
        List<Dictionary<string, object>> root = new List<Dictionary<string, object>>();
        foreach (var levelData in LevelDatas)
        {
            Dictionary<string, object> obj = new Dictionary<string, object>();
            root.Add(obj);
            obj["id"] = levelData.id;
            obj["numStar"] = levelData.numStar;
            obj["highScore"] = levelData.highScore;
            obj["locked"] = levelData.locked;
        }
        System.IO.StreamWriter sw = System.IO.File.CreateText(LevelRecord);
        sw.Write(JsonMapper.ToJson(root));
        sw.Close();
    }

    public static void SaveInfinityRecord()
    {
        List<Dictionary<string, object>> root = new List<Dictionary<string, object>>();
        for (int i = 0; i < Infinites.Count; ++i)
        {
            Dictionary<string, object> obj = new Dictionary<string, object>();
            root.Add(obj);
            // The id is the list position, which LoadInfinityRecord uses as its index.
            obj["id"] = i;
            obj["numStar"] = Infinites[i].numStar;
            obj["highScore"] = Infinites[i].highScore;
            obj["locked"] = Infinites[i].locked;
        }
        System.IO.StreamWriter sw = System.IO.File.CreateText(InfinityRecord);
        sw.Write(JsonMapper.ToJson(root));
        sw.Close();
    }

    /// <summary>
    /// Restores only stars and high score into the entries LoadInfinity already created.
    /// </summary>
    public static void LoadInfinityRecord()
    {
        Debug.Log(InfinityRecord);
        if (System.IO.File.Exists(InfinityRecord))
        {
            System.IO.StreamReader sr = System.IO.File.OpenText(InfinityRecord);
            string str = sr.ReadToEnd();
            sr.Close();
            foreach (IDictionary value in (IEnumerable)JsonMapper.ToObject(str))
            {
                int id = int.Parse(value["id"].ToString());
                Infinites[id].numStar = int.Parse(value["numStar"].ToString());
                Infinites[id].highScore = int.Parse(value["highScore"].ToString());
            }
        }
    }
}
