/*
 * Draws the title-screen GUI: a timed intro, then a play box, a name entry box and a high-score
 * panel, switched by the hide flags. Start launches the intro coroutine and loads names from
 * sqlClass. OnGUI reads the flags on every GUI event, and its buttons rewrite them. Starting a
 * game records the name through sqlClass and the persistent mainMenuController before loading
 * scene 1.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class menuSettings : MonoBehaviour
{
    public string txtName;
    public bool hideTexbox;
    public bool hidePlayBox;
    public bool hideIntroduction;
    public bool hideMenu;
    public Texture2D itemTexture;
    public Texture2D menuTexture;
    public GUIStyle menuStyle;
    public GUIStyle menuHeaderStyle;
    public int count;
    public sqlClass sqlClass;
    /// <summary>
    /// When drawn, each entry is read as [0] name and [1] score.
    /// </summary>
    public UnityScript.Lang.Array namesList;
    public GUIStyle introStyle;

    /// <summary>
    /// Textbox and menu start hidden and hidePlayBox defaults to false, so after the intro only the
    /// two play-box buttons appear.
    /// </summary>
    public menuSettings()
    {
        txtName = "What is your name?";
        hideTexbox = true;
        hideMenu = true;
        namesList = new UnityScript.Lang.Array();
    }

    public virtual void Start()
    {
        // The coroutine sets hideIntroduction after three seconds; until then OnGUI draws only the
        // centred title.
        StartCoroutine(showIntro());
        hideTexbox = true;
        this.sqlClass = new sqlClass();
        namesList = this.sqlClass.createDataBase();
    }

    public virtual void Update()
    {
    }

    public virtual IEnumerator showIntro()
    {
        hideIntroduction = false;
        yield return new WaitForSeconds(3);
        hideIntroduction = true;
    }

    public virtual void loadHighScores()
    {
        // This is called from OnGUI on every GUI event, so the layout is rebuilt from scratch each
        // time.
        count = 0;
        int nameColumn = 120;
        int scoreColumn = 250;
        int top = 120;
        IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(namesList);
        while (enumerator.MoveNext())
        {
            object e = enumerator.Current;
            // count rises before it is used, so the first row sits at top + 40 = 160.
            count++;
            UnityRuntimeServices.Invoke(typeof (GUI), "Label", new object[]
            {
                new Rect(nameColumn, top + 40 * count, 100, 100), RuntimeServices.GetSlice(e, string.Empty, new object[] { 0 }), menuStyle
            }, typeof (MonoBehaviour));

            UnityRuntimeServices.Update(enumerator, e);
            UnityRuntimeServices.Invoke(typeof (GUI), "Label", new object[]
            {
                new Rect(scoreColumn, top + 40 * count, 100, 100), RuntimeServices.GetSlice(e, string.Empty, new object[] { 1 }), menuStyle
            }, typeof (MonoBehaviour));

            UnityRuntimeServices.Update(enumerator, e);
            // Every ten entries the rows restart and both columns move right by different steps:
            // the 11th entry lands at count 1, name x 400, score x 630.
            if (count >= 10)
            {
                count = 0;
                nameColumn += 280;
                scoreColumn += 380;
            }
        }
    }

    public virtual void OnGUI()
    {
        if (hideIntroduction)
        {
            UnityEngine.GUI.Label(new Rect(Screen.width/2 - 150, 30, 300, 60), "ARKADOID", introStyle);
            UnityEngine.GUI.DrawTexture(new Rect(50, 50, Screen.width - 100, Screen.height - 100),itemTexture);
            // The textbox and the high-score panel are exclusive, and the textbox wins whenever it
            // is shown.
            if (!hideTexbox)
            {
                mainMenuController menu = null;
                // This needs an object tagged menuSetting that carries mainMenuController; that
                // instance outlives scene loads and carries the player into level 1.
                menu = (mainMenuController)(GameObject.FindGameObjectWithTag("menuSetting")).GetComponent(typeof (mainMenuController));
                Player player = menu.player;
                // Returning after a game prefills the box once with the previous player's name,
                // so the player can still type another.
                if (mainMenuController.gameOver)
                {
                    txtName = player.getName();
                    mainMenuController.gameOver = false;
                }

                txtName = UnityEngine.GUI.TextField(new Rect((Screen.width/2 - 75), (Screen.height/2 - 15), 150, 30),
                    txtName, 100);

                if (UnityEngine.GUI.Button(new Rect(Screen.width/2 - 50, Screen.height/2 + 65, 100, 100), "Start"))
                {
                    // The name is saved through sqlClass and handed to the menu controller, and
                    // every flag goes back to hidden before the level loads.
                    this.sqlClass.addNewPlayer(txtName);
                    hideTexbox = true;
                    hideMenu = true;
                    hidePlayBox = true;
                    menu.playerDetails(txtName);
                    Application.LoadLevel(1);
                }
            }
            else if (!hideMenu)
            {
                UnityEngine.GUI.DrawTexture(new Rect(100, 100, Screen.width - 150, Screen.height - 150), menuTexture);
                UnityEngine.GUI.Label(new Rect(120, 120, 120, 50), "Top High Scores", menuHeaderStyle);
                loadHighScores();
                if (UnityEngine.GUI.Button(new Rect(Screen.width - 80, 100, 30, 30), "X"))
                {
                    hidePlayBox = false;
                    hideTexbox = true;
                    hideMenu = true;
                }
            }
            if (!hidePlayBox)
            {
                if (UnityEngine.GUI.Button(new Rect(Screen.width / 2 - 150, Screen.height / 2 - 50, 100, 100), "Play the game"))
                {
                    // Showing the textbox also clears hideMenu, but the textbox branch above takes
                    // precedence, so the panel stays undrawn.
                    if (hideTexbox)
                    {
                        hideTexbox = false;
                        hidePlayBox = true;
                        hideMenu = false;
                    }
                    else
                    {
                        hidePlayBox = false;
                        hideTexbox = true;
                        hideMenu = false;
                        txtName = string.Empty;
                    }
                }
                if (UnityEngine.GUI.Button(new Rect(Screen.width / 2 + 30, Screen.height / 2 - 50, 130, 100), "View High Scores"))
                {
                    // This only opens the panel when it is closed; the X button reverses it by
                    // restoring the play box.
                    if (hideMenu)
                    {
                        hideMenu = false;
                        hidePlayBox = true;
                    }
                }
            }
        }
        else
        {
            UnityEngine.GUI.Label(new Rect(Screen.width / 2 - 150, Screen.height / 2 - 30, 300, 60), "ARKADOID", introStyle);
        }
    }

    public virtual void Main()
    {
    }
}
