/*
 * Drives the game-over screen. On enable it asks Highscore whether the finished run reported by
 * SolarController places in the top three, then shows either a name-entry panel or a random hint.
 * Name entry accepts typed characters, on-screen key buttons and the cancel and confirm actions of
 * the HiScoreInput map, all editing one name capped at twelve characters. SubmitNewScore ranks the
 * run again and writes it into the matching table.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class MenuGameOver : MonoBehaviour
{
    [Header("GENERAL - SHARED")]
    private InputSettings _input;
    private bool isHiScoreEntry = false;
    public SolarController sc;

    public Highscore HSScriptRef;

    public TMP_Text[] txtScore;
    /// <summary>
    /// Indexed by the rank from CheckRanking, so it needs one label per table entry.
    /// </summary>
    private string[] ranks = new string[3] { "1st", "2nd", "3rd" };

    private string plrName = "";
    private int plrNameLenMax = 12;
    /// <summary>
    /// Set once OnTextInput is attached, so OnDisable only detaches a handler that was actually
    /// added.
    /// </summary>
    private bool KeyboardInputRegistered = false;

    /// <summary>
    /// Typed characters are uppercased and looked up here, and the matching position also selects
    /// kbBtns at the same index, so the on-screen keys must follow this order.
    /// </summary>
    private string[] validChars = new string[50] {
        "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z",
        "0", "1", "2", "3", "4", "5", "6", "7", "8", "9",
        "!", "?", "+", "-", "=", "_", "$", "%", "&", "@", "*", "#", ">", "<" };
    private string[] hints = new string[13] { "Your enemies may be able to endure at 0 Kelvin. You can not.",
        "BOOSTING into an enemy increases damage they take from the collision. Doing that while you're INVULNERABLE is overkill!",
        "Enemy type HUB and SPAROW will spawn smaller enemies which go down easy. Destroy them to grind SCORE COMBO and LOOT!",
        "If you're caught in the pull of a SINGULARITY, the slingshot effect may be your only hope.",
        "BOMBS do not just inflict massive damage to your enemies, they also destroy their projectiles.",
        "Enemy type VIR can INFECT a world, which will in turn damage your ship. Destroy this enemy to heal the WORLD.",
        "The amount of LOOT an enemy drops is based on the SCORE rewarded upon its destruction. High COMBO is the key to success!",
        "Spam to win! Use FIRE EX and BOMBS to deal lotsa damage all around and gain some LOOT to get your weapon upgraded!",
        "Use the BOOST and HOVER (holding down JUMP) to escape the gravitational pull of a WORLD.",
        "Air combat is good against flying enemies and infected planets, but be quick to keep the COMBO going!",
        "Flying gives you a great tactical advantage, but also makes you MORE VISIBLE to certain enemies.",
        "The FIRE EX rotation changes depending on if you're grounded or airborne. Jump or land while firing and you may start breakdancing.",
        "CREEP and VORTEX do not contribute to infestation in DIMENSIONS MODE. Destroy them to maximize COMBO, granting full TEMPERATURE BONUS when destroying other enemies."
    }; //random hints selection

    [Header("NEW RECORD")]
    public GameObject GORecord;
    public TMP_Text txtRank;
    public TMP_Text txtName;
    public Button[] kbBtns;
    public Button kbBtnDel;
    public Button kbBtnConfirm;

    [Header("NO RECORD")]
    public GameObject GONoRecord;
    public TMP_Text txtHint;

    private void OnEnable()
    {
        if (_input == null) _input = new InputSettings();
        _input.HiScoreInput.Enable();

        isHiScoreEntry = false;
        plrName = "";
        txtName.text = "_";

        GORecord.SetActive(false);
        GONoRecord.SetActive(false);

        CheckForNewRecord();

        Invoke("InvokeOnTextInput", 0.5f ); //to avoid accidental enter from completing menus we invoke after 0.5sec
    }

    private void InvokeOnTextInput()
    {
        Keyboard.current.onTextInput += OnTextInput;
        KeyboardInputRegistered = true;
    }

    private void OnDisable()
    {
        // Stops the pending keyboard subscription if the screen closes within the half-second
        // delay.
        CancelInvoke();
        if(KeyboardInputRegistered)
        {
            Keyboard.current.onTextInput -= OnTextInput;
        }
    }

    /// <summary>
    /// Ignored unless a record is being entered, e.g. typing q matches Q, appends it and highlights
    /// the Q key button when kbBtns has one at that index.
    /// </summary>
    private void OnTextInput(char key)
    {
        if (isHiScoreEntry == false) { return; }

        for (int i = 0; i < validChars.Length; i++)
        {
            if (validChars[i] == key.ToString().ToUpper())
            {
                AddCharToName(validChars[i]);

                if (i < kbBtns.Length && kbBtns[i].gameObject != null)
                {
                    EventSystem.current.SetSelectedGameObject(kbBtns[i].gameObject);
                }
            }
        }
    }

    /// <summary>
    /// A null SolarController leaves checkIdx at -1, which shows the hint panel; ranks 0–2 open
    /// name entry with the rank label.
    /// </summary>
    private void CheckForNewRecord()
    {
        int checkIdx = -1;
        if (sc != null)
        {
            checkIdx = HSScriptRef.CheckRanking(sc.gameMode, sc.season, sc.score, sc.dimSolar);
            foreach (TMP_Text t in txtScore)
            {
                if (sc.gameMode == 0) //arc
                {
                    t.text = "SCORE: " + sc.score.ToString();
                }
                else if (sc.gameMode == 1) //dim
                {
                    t.text = "SOLAR: " + sc.dimSolar.ToString() + " / SCORE: " + sc.score.ToString();
                }
            }

            if (checkIdx >= 0 && checkIdx <= 2)
            {
                txtRank.text = "YOU RANKED " + ranks[Mathf.Clamp(checkIdx, 0, ranks.Length - 1)] + "!";
            }
        }

        if (checkIdx >= 0 && checkIdx <= 2)
        {
            isHiScoreEntry = true;
            GORecord.SetActive(true);
        }

        else
        {
            isHiScoreEntry = false;
            txtHint.text = hints[Random.Range(0, hints.Length)];
            GONoRecord.SetActive(true);
        }
    }

    /// <summary>
    /// Only while entering a name: Cancel deletes the last character and highlights the delete key,
    /// and ConfirmName selects the confirm button and fires its click handlers.
    /// </summary>
    private void Update()
    {
        if (isHiScoreEntry)
        {
            if (_input.HiScoreInput.Cancel.triggered)
            {
                RemCharFromName();

                if (kbBtnDel.gameObject != null)
                {
                    EventSystem.current.SetSelectedGameObject(kbBtnDel.gameObject);
                }
            }

            if (_input.HiScoreInput.ConfirmName.triggered)
            {
                if (kbBtnConfirm.gameObject != null)
                {
                    EventSystem.current.SetSelectedGameObject(kbBtnConfirm.gameObject);
                    kbBtnConfirm.onClick.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// The insert position comes from ranking again against the freshly reloaded tables, and a run
    /// outside the top three is not stored.
    /// </summary>
    public void SubmitNewScore()
    {
        if (sc == null) { return; }

        int checkIdx = HSScriptRef.CheckRanking(sc.gameMode, sc.season, sc.score, sc.dimSolar);
        if(checkIdx >= 0 && checkIdx <= 2)
        {
            HSScriptRef.UpdateHSbyMode(sc.gameMode, sc.season, checkIdx, plrName, sc.score, sc.dimSolar);
        }
    }

    /// <summary>
    /// The shown text adds an underscore cursor while room remains, e.g. AB shows as AB_; a full
    /// twelve-character name shows without it, and further characters are dropped.
    /// </summary>
    public void AddCharToName(string c)
    {
        if (plrName.Length < plrNameLenMax)
        {
            plrName += c;
        }

        txtName.text = plrName;

        if (plrName.Length < plrNameLenMax)
        {
            txtName.text += "_";
        }
    }

    /// <summary>
    /// On an empty name this only redraws the cursor.
    /// </summary>
    public void RemCharFromName()
    {
        if (plrName.Length > 0)
        {
            plrName = plrName.Remove(plrName.Length - 1);
        }

        txtName.text = plrName;

        if (plrName.Length < plrNameLenMax)
        {
            txtName.text += "_";
        }
    }
}
