/*
 * Displays one of the five Highscore tables, using a dropdown's value directly as the table index,
 * and reopens on the last table recorded in GameSettings.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class MenuHighscore : MonoBehaviour
{
    public Highscore HSScriptRef;
    public GameSettings GSData;

    public TMP_Dropdown mode;
    public GameObject table;
    public GameObject colSolar;
    public TMP_Text[] ids;
    public TMP_Text[] solars;
    public TMP_Text[] scores;

    private void OnEnable()
    {
        mode.value = GSData.mLastHSTable;
        UpdateScoreTable();
    }

    void Start()
    {
        UpdateScoreTable();
    }

    /// <summary>
    /// Index 4, the dimension table, shows the solar column and widens the table from 650 to 800.
    /// Solar is zero-padded to three digits, e.g. 7 becomes 007, and the monospace tags keep digits
    /// aligned.
    /// </summary>
    public void UpdateScoreTable()
    {
        colSolar.SetActive(mode.value == 4);                                                                            //view for dim mode only (col id = 4)
        table.GetComponent<RectTransform>().sizeDelta = new Vector2(mode.value == 4 ? 800 : 650, 200);          //adjust size depending on mode

        string id;
        int score;
        int solar;
        for (int i = 0; i < 3; i++)
        {
            id = "";
            score = 0;
            solar = 0;
            HSScriptRef.GetHSbyIdx(mode.value, i, out id, out score, out solar);
            ids[i].text = id;
            solars[i].text = "<mspace=0.85em>" + solar.ToString("000") + "</mspace>";
            scores[i].text = "<mspace=0.85em>" + score.ToString() + "</mspace>";
        }
    }

    public void ResetScores()
    {
        HSScriptRef.ResetHS();
    }
}
