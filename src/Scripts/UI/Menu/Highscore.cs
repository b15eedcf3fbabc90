/*
 * Keeps five three-entry high-score tables, four seasonal arcade tables and one dimension table,
 * in memory and mirrors them to a JSON file under the persistent data path. Start loads the file,
 * seeding and saving generated defaults when it is missing or cannot be parsed. An update inserts
 * into one list, trims it back to three and rewrites the whole file. Callers pick a table by index
 * 0–4 or by game mode and season: mode 1 means table 4, and otherwise the season is the index.
 * CheckRanking rereads the file before comparing.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Highscore : MonoBehaviour
{
    /// <summary>
    /// Optional. After a valid lookup or update by index, that table index is stored in
    /// mLastHSTable, which MenuHighscore uses to preselect its dropdown.
    /// </summary>
    public GameSettings GSData;

    /// <summary>
    /// Once loaded or initialized, each list holds numEntries entries, best first, and the methods
    /// below index positions 0 to numEntries-1 directly.
    /// </summary>
    List<HSEntry> ArcSpring = new List<HSEntry>();
    List<HSEntry> ArcSummer = new List<HSEntry>();
    List<HSEntry> ArcAutumn = new List<HSEntry>();
    List<HSEntry> ArcWinter = new List<HSEntry>();
    List<HSEntry> Dimension = new List<HSEntry>();
    private const string HSfile = "/HiScore.dat";
    private const int numEntries = 3;

    private void Start()
    {
        LoadHS();
    }

    /// <summary>
    /// Serializable so JsonUtility writes its public fields as id, score and solar keys.
    /// </summary>
    [System.Serializable]
    public class HSEntry
    {
        public HSEntry(string _id, int _score, int _solar)
        {
            id = _id;
            score = _score;
            solar = _solar;
        }

        public string id;
        public int score;
        public int solar;
    }
    /// <summary>
    /// Array snapshot of the lists, used only for the file; its field names become the JSON keys,
    /// so renaming them changes the saved format.
    /// </summary>
    [System.Serializable]
    private class HSData
    {
        public HSEntry[] ArcSpring = new HSEntry[numEntries];
        public HSEntry[] ArcSummer = new HSEntry[numEntries];
        public HSEntry[] ArcAutumn = new HSEntry[numEntries];
        public HSEntry[] ArcWinter = new HSEntry[numEntries];
        public HSEntry[] Dimension = new HSEntry[numEntries];
    }

    /// <summary>
    /// Each default score is (numEntries - i) times a per-table step, e.g. spring with step 64
    /// gives 192, 128, 64, so every table starts sorted best first with solar 0; the result is
    /// saved at once.
    /// </summary>
    private void InitHS()
    {
        Debug.Log("Highscore: Creating new data!");
        ArcSpring.Clear();
        ArcSummer.Clear();
        ArcAutumn.Clear();
        ArcWinter.Clear();
        Dimension.Clear();
        string[] startNames = new string[8] { "JAN", "JON", "JIL", "JAY", "JOY", "JUN", "JIN", "JEN" };
        for (int i =0;i<numEntries;i++)
        {
            ArcSpring.Add(new HSEntry(startNames[Random.Range(0, startNames.Length)], ((numEntries-i)*64), 0));
            ArcSummer.Add(new HSEntry(startNames[Random.Range(0, startNames.Length)], ((numEntries - i) * 16), 0));

            ArcAutumn.Add(new HSEntry(startNames[Random.Range(0, startNames.Length)], ((numEntries - i) * 64), 0));
            ArcWinter.Add(new HSEntry(startNames[Random.Range(0, startNames.Length)], ((numEntries - i) * 8), 0));
            Dimension.Add(new HSEntry(startNames[Random.Range(0, startNames.Length)], ((numEntries - i) * 32), 0));
        }
        SaveHS();
    }

    public void ResetHS()
    {
        if (File.Exists(Application.persistentDataPath + HSfile))
        {
            File.Delete(Application.persistentDataPath + HSfile);
        }
        InitHS();
    }

    /// <summary>
    /// Copies the first numEntries entries of each list into an HSData and overwrites the file; a
    /// list shorter than numEntries throws here.
    /// </summary>
    private void SaveHS()
    {
        HSData data = new HSData();

        for(int i=0;i<numEntries;i++)
        {
            data.ArcSpring[i] = ArcSpring[i];
            data.ArcSummer[i] = ArcSummer[i];
            data.ArcAutumn[i] = ArcAutumn[i];
            data.ArcWinter[i] = ArcWinter[i];
            data.Dimension[i] = Dimension[i];
        }

        File.WriteAllText(Application.persistentDataPath + HSfile, JsonUtility.ToJson(data));
        Debug.Log("Highscore: Data saved!");
    }

    /// <summary>
    /// Seeds the file when absent, then reads it back through a second check rather than an else,
    /// so fresh defaults load exactly as saved ones do.
    /// </summary>
    private void LoadHS()
    {
        if (!File.Exists(Application.persistentDataPath + HSfile))
        {
            InitHS();
        }
        if (File.Exists(Application.persistentDataPath + HSfile))
        {
            HSData data;
            // JsonUtility signals malformed JSON with ArgumentException; that and a null result
            // both fall back to regenerated defaults.
            try
            {
                data = JsonUtility.FromJson<HSData>(File.ReadAllText(Application.persistentDataPath + HSfile));
            }
            catch (System.ArgumentException)
            {
                data = null;
            }
            if (data == null)
            {
                InitHS();
                return;
            }

            ArcSpring.Clear();
            ArcSummer.Clear();
            ArcAutumn.Clear();
            ArcWinter.Clear();
            Dimension.Clear();

            for (int i = 0; i < numEntries; i++)
            {
                ArcSpring.Add(data.ArcSpring[i]);
                ArcSummer.Add(data.ArcSummer[i]);
                ArcAutumn.Add(data.ArcAutumn[i]);
                ArcWinter.Add(data.ArcWinter[i]);
                Dimension.Add(data.Dimension[i]);
            }
            Debug.Log("Highscore: Data loaded!");
        }
    }

    /// <summary>
    /// Inserts at idx and drops whatever is pushed to position numEntries, then saves, e.g. [A,B,C]
    /// with idx 1 becomes [A,N,B,C], then [A,N,B]; an out-of-range table or idx returns without
    /// saving.
    /// </summary>
    public void UpdateHSByIdx(int table, int idx, string newId, int newScore, int newSolar)
    {
        if (table < 0 || table > 4 || idx < 0 || idx >= numEntries)
        {
            return;
        }
        switch (table)
        {
            case 0:
                ArcSpring.Insert(idx, new HSEntry(newId, newScore, newSolar));
                ArcSpring.RemoveAt(numEntries);
                break;
            case 1:
                ArcSummer.Insert(idx, new HSEntry(newId, newScore, newSolar));
                ArcSummer.RemoveAt(numEntries);
                break;
            case 2:
                ArcAutumn.Insert(idx, new HSEntry(newId, newScore, newSolar));
                ArcAutumn.RemoveAt(numEntries);
                break;
            case 3:
                ArcWinter.Insert(idx, new HSEntry(newId, newScore, newSolar));
                ArcWinter.RemoveAt(numEntries);
                break;
            case 4:
                Dimension.Insert(idx, new HSEntry(newId, newScore, newSolar));
                Dimension.RemoveAt(numEntries);
                break;
        }
        SaveHS();
        if (GSData)
        {
            GSData.mLastHSTable = table;
        }
    }

    /// <summary>
    /// Mode 1 uses table 4; any other mode uses the season as the index, and a season outside 0–4
    /// makes UpdateHSByIdx ignore the call.
    /// </summary>
    public void UpdateHSbyMode(int gameMode, int season, int atIdx, string newId, int newScore, int newSolar)
    {
        int tableIdx = season; //def. Arcade
        if (gameMode == 1) {tableIdx = 4;} // Dim mode

        UpdateHSByIdx(tableIdx, atIdx, newId, newScore, newSolar);
    }

    /// <summary>
    /// Outputs start blank and zero, so an invalid table or index returns those values instead of
    /// throwing.
    /// </summary>
    public void GetHSbyIdx(int table, int idx, out string rId, out int rScore, out int rSolar)
    {
        rId = "";
        rScore = 0;
        rSolar = 0;

        if (table < 0 || table > 4 || idx < 0 || idx >= numEntries)
        {
            return;
        }
        switch (table)
        {
            case 0:
                rId = ArcSpring[idx].id;
                rScore = ArcSpring[idx].score;
                rSolar = ArcSpring[idx].solar;
                break;
            case 1:
                rId = ArcSummer[idx].id;
                rScore = ArcSummer[idx].score;
                rSolar = ArcSummer[idx].solar;
                break;
            case 2:
                rId = ArcAutumn[idx].id;
                rScore = ArcAutumn[idx].score;
                rSolar = ArcAutumn[idx].solar;
                break;
            case 3:
                rId = ArcWinter[idx].id;
                rScore = ArcWinter[idx].score;
                rSolar = ArcWinter[idx].solar;
                break;
            case 4:
                rId = Dimension[idx].id;
                rScore = Dimension[idx].score;
                rSolar = Dimension[idx].solar;
                break;
        }
        if (GSData)
        {
            GSData.mLastHSTable = table;
        }
    }

    public void GetHSbyMode(int gameMode, int season, int idx, out string rId, out int rScore, out int rSolar)
    {
        int tableIdx = season; //def. Arcade
        if (gameMode == 1) { tableIdx = 4; } // Dim mode

        GetHSbyIdx(tableIdx, idx, out rId, out rScore, out rSolar);
    }

    /// <summary>
    /// Reloads from disk, then returns the first position the run beats, or -1; equal values do not
    /// beat an entry. Arcade tables compare score only, e.g. 150 against 192, 128, 64 returns 1,
    /// while the dimension table compares solar first and uses score only when solar is equal.
    /// </summary>
    public int CheckRanking(int gameMode, int season, int score, int solar)
    {
        LoadHS();

        int tableIdx = season; //def. Arcade
        if (gameMode == 1) { tableIdx = 4; } // Dim mode

        for (int i = 0; i < numEntries; i++)
        {
            switch (tableIdx)
            {
                case 0:
                    if (score > ArcSpring[i].score) { return i; }
                    break;
                case 1:
                    if (score > ArcSummer[i].score) { return i; }
                    break;
                case 2:
                    if (score > ArcAutumn[i].score) { return i; }
                    break;
                case 3:
                    if (score > ArcWinter[i].score) { return i; }
                    break;
                case 4:
                    if (solar > Dimension[i].solar || (solar == Dimension[i].solar && score > Dimension[i].score)) { return i; }
                    break;
            }
        }
        return -1;
    }
}
