/*
 * Runs the main menu scene. It animates the title and the main buttons in, and switches between
 * submenus through the static string menuState. Each frame Update builds the rows for the current
 * submenu when the row list is empty, slides them in, and moves them out when the state goes back
 * to main. Sliders can be dragged with the mouse or nudged from the keyboard, and they write the
 * static settings that the campaign, challenge, operation and custom-level launchers read. Every
 * state change must rebuild MenuControllerControl's button list, because that list decides what
 * keyboard navigation can reach. The static fields outlive the scene, so a reload can start in a
 * submenu with the earlier settings still in place.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class blindMenuControl : MonoBehaviour
{
    // PUBLIC VARIABLES

    public blindGUIButton[] menuButtons;
    /// <summary>
    /// Its text cycles through titleBars by the static index cTitle, and its height and alpha
    /// follow titleEnterTimer.
    /// </summary>
    public blindGUIText titleBar;
    /// <summary>
    /// Shown with alpha 1 only when AlphaVersionControl.demoVersion is set, and hidden otherwise,
    /// every frame.
    /// </summary>
    public blindGUIText demoDisplay;
    public blindGUILayer menuContainer;
    public blindGUILayer customLevelLayer;
    public Transform subMenuLayer;
    /// <summary>
    /// Shared easing curve for the title, the main buttons, the submenu rows coming in and the old
    /// rows going out. The code treats its output as 0 for offscreen and 1 for in place.
    /// </summary>
    public AnimationCurve menuAnimationCurve;
    public LevelControl levelScript;
    /// <summary>
    /// Scales Time.deltaTime in every menu animation timer. Zero freezes them, and 2 plays them
    /// twice as fast.
    /// </summary>
    public float menuTimeScale; 
    /// <summary>
    /// Font color for challenge rows that are unlocked but have no recorded fastest time. Locked
    /// operation rows use it too.
    /// </summary>
    public Color incompleteChallengeColor;
    /// <summary>
    /// Used for operations with no high score, for the prize row and for the renamed row 11.
    /// </summary>
    public Color incompleteOperationColor;
    /// <summary>
    /// Font color for locked challenge rows shown as "???".
    /// </summary>
    public Color unavailableChallengeColor;
    public blindGUIButton campaignButton;
    public blindGUIButton operationsButton;
    public blindGUIButton challengesButton;
    public blindGUIButton customButton;
    public blindGUIButton storyButton;
    public blindGUIButton optionsButton;
    public blindGUIButton creditsButton;
    public blindGUIButton quitButton;
    public blindGUIButton fullGameButton;
    public blindGUIButton backButton;
    /// <summary>
    /// The three toggle boxes on the custom level layer. Their m_pushed state is copied into the
    /// static infinite flags every frame in the custom state, and again into the challenge when it
    /// launches.
    /// </summary>
    public blindGUIButton infiniteChargeBox;
    public blindGUIButton infiniteSprintBox;
    public blindGUIButton infiniteScannerBox;
    /// <summary>
    /// Each of these picker buttons opens one picker prefab through PickerClick. The text next to
    /// it shows how many characters its custom string holds.
    /// </summary>
    public blindGUIButton enemySelectButton;
    public blindGUIText enemySelectText;
    public blindGUIButton itemSelectButton;
    public blindGUIText itemSelectText;
    public GameObject enemyPickerPrefab;
    public GameObject itemPickerPrefab;
    public AudioSource menuPopupSound;
    public AudioSource menuPopdownSound;
    public AudioSource sliderTickSound;
    public AudioSource buttonClickSound;
    public AudioSource whooshSound;
    public AudioSource whoosh2Sound;
    /// <summary>
    /// Holds the custom level title. Its text is saved to customTitleValue each custom frame. An
    /// empty title at launch gets a random default name.
    /// </summary>
    public blindGUITextField titleBox;

    /// <summary>
    /// Prefabs cloned for submenu rows: title, text, challenge/operation row, button and slider.
    /// The two popup prefabs are parented under menuContainer when a row is clicked.
    /// </summary>
    public GameObject titleSubItemPrefab;
    public GameObject textSubItemPrefab;
    public GameObject challengeSubItemPrefab;
    public GameObject buttonSubItemPrefab;
    public GameObject sliderSubItemPrefab;
    public GameObject talreNexSubItemPrefab;
    public GameObject challengePopupPrefab;
    public GameObject operationPopupPrefab;
    public GameObject optionsMenu;
    public GameObject storyWindow;

    // STATIC VARIABLES

    [System.NonSerialized]
    public static Transform staticSubMenuLayer;
    /// <summary>
    /// Campaign difficulty from 0 to 1, written by the difficulty slider as its percentage over
    /// 100. It feeds MakeCampaign, the campaign multiplier and the difficulty name lookup.
    /// </summary>
    [System.NonSerialized]
    public static float difficultyValue;
    [System.NonSerialized]
    public static int healthPacksValue = 0;
    [System.NonSerialized]
    public static string customTitleValue;
    [System.NonSerialized]
    public static string customEnemyValue;
    [System.NonSerialized]
    public static string customItemValue;
    [System.NonSerialized]
    public static bool infiniteChargeValue;
    [System.NonSerialized]
    public static bool infiniteSprintValue;
    [System.NonSerialized]
    public static bool infiniteScanValue;
    /// <summary>
    /// True while a picker opened by PickerClick exists. While it is set, Update moves the custom
    /// rows out, stops the overlay timer and holds off rebuilding the custom menu.
    /// </summary>
    [System.NonSerialized]
    public static bool pickerOpen;
    [System.NonSerialized]
    public static GameObject cPicker;
    /// <summary>
    /// The live instance, set at the start of Start, so that the static RenameMashySmashyButton can
    /// reach its colors.
    /// </summary>
    [System.NonSerialized]
    public static blindMenuControl myScript;
    /// <summary>
    /// When set, a challenge click selects the altVersion of the chosen challenge, and the
    /// challenges title reads as the alternate set.
    /// </summary>
    [System.NonSerialized]
    public static bool alternateChallenges;
    /// <summary>
    /// Index into titleBars. Update wraps it to 0 once it reaches the array length.
    /// </summary>
    [System.NonSerialized] public static int cTitle;
    /// <summary>
    /// Row label objects filled in list order by the operations or challenges build, index 0 being
    /// the first row after the two header items. Popups write "- Close -" into an entry and restore
    /// it later from buttonTextStrings.
    /// </summary>
    [System.NonSerialized]
    public static blindGUIText[] buttonTexts;
    [System.NonSerialized]
    public static string[] buttonTextStrings;
    /// <summary>
    /// Current menu page: "main", "campaign", "operations", "challenges", "custom", "story",
    /// "options" or "credits". It is static, so it survives scene reloads, and Start turns
    /// "options" back into "main".
    /// </summary>
    [System.NonSerialized]
    public static string menuState = "main";
    /// <summary>
    /// Custom level settings that the sliders read and write. The width and height run from 10 to
    /// 50, and the starting value 16 is shown as a handle offset of -105.
    /// </summary>
    [System.NonSerialized]
    public static int widthValue = 16;
    [System.NonSerialized]
    public static int heightValue = 16;
    [System.NonSerialized]
    public static int enemiesValue = 3;
    [System.NonSerialized]
    public static float burglaryValue = 0.75f;
    [System.NonSerialized]
    public static float objectSpawnValue = 0.35f;
    /// <summary>
    /// -1 is the lowest value of the walls slider, and the slider shows it as "Auto" rather than a
    /// number.
    /// </summary>
    [System.NonSerialized]
    public static int wallsValue = -1;
    [System.NonSerialized]
    public static int targetGadgets = 2;
    /// <summary>
    /// Index into {"none","sequence","tag"} when the custom challenge is built. The objective
    /// slider keeps it between 0 and 2.
    /// </summary>
    [System.NonSerialized]
    public static int objectiveValue = 1;
    /// <summary>
    /// Starting health in percent, 0 to 200. Launch divides it by 100, so 150 becomes 1.5.
    /// </summary>
    [System.NonSerialized]
    public static int healthValue = 100;
    [System.NonSerialized]
    public static int inventoryValue = 2;

    // HIDDEN PUBLIC VARIABLES

    [HideInInspector] public int loadedFloor;
    /// <summary>
    /// Building and floor numbers, each one above its saved value. They are refreshed from prefs
    /// every Update and shown on the campaign Continue button. Start sets them to -1.
    /// </summary>
    [HideInInspector] public int loadedBuilding;

    // PRIVATE VARIABLES

    private float customLevelTimer = 0;
    /// <summary>
    /// Clamped to 0..4. It rises while on main with no transition pending and falls otherwise.
    /// Beyond 1.5 it drives the title slide.
    /// </summary>
    private float titleEnterTimer = 0;
    /// <summary>
    /// Main buttons that passed the unlock checks in Start, in array order. Their index sets the
    /// stagger of the slide-in and slide-out, and the back button adds them to the controller
    /// again.
    /// </summary>
    private List<blindGUIButton> unlockedButtons;
    /// <summary>
    /// Restarted at 0 when returning to main. Update only advances it while it is at most 4, which
    /// replays the staggered entrance of the buttons.
    /// </summary>
    private float menuEnterTimer = 0;
    /// <summary>
    /// Set to 0 when a submenu is chosen. It drives the buttons sliding away and the back button
    /// rising, until it passes 4.
    /// </summary>
    private float menuExitTimer = 0;
    /// <summary>
    /// Index in unlockedButtons of the last main button clicked. Slide-out delays are measured from
    /// it, so that button leaves first.
    /// </summary>
    private int cMainButton = 0;
    /// <summary>
    /// Rows of the submenu being shown. Update builds a menu only when this list is empty. Moving
    /// the rows to oldSubMenuItems is what lets the next build run.
    /// </summary>
    private List<SubMenuItem> subMenuItems;
    /// <summary>
    /// Rows sliding off to the left. Each one is destroyed and removed once its exitTimer passes 4.
    /// </summary>
    private List<SubMenuItem> oldSubMenuItems;
    /// <summary>
    /// Set by whichever of the campaign or custom builds ran last. SubClickDelegate tells launches
    /// apart by this reference and by menuState.
    /// </summary>
    private blindGUIButton goButton;
    /// <summary>
    /// Only made when a campaign save exists. It sits in the second campaign row.
    /// </summary>
    private blindGUIButton continueButton;
    /// <summary>
    /// Sliders of the submenu being shown, looked up by name in SetupSliders and in the slider
    /// handling of Update. Replaced by an empty list when the rows move out.
    /// </summary>
    private List<CustomSlider> sliders;

    /// <summary>
    /// Handle being dragged with the mouse, with the mouse x and handle x at the moment of the
    /// click. Cleared on mouse button release.
    /// </summary>
    private blindGUIButton dragTarget;
    private float dragStart;
    private float dragOffsetStart;
    private CustomSlider dragSlider;

    private OptionsMenuControl cOptions;
    private StoryWindowControl cStories;

    /// <summary>
    /// Row buttons of the operations or challenges list, indexed like buttonTexts. The click
    /// handlers find the clicked row by searching this list.
    /// </summary>
    private List<blindGUIButton> challengeButtons;
    /// <summary>
    /// The single open challenge or operation popup, or null. Opening another one marks the old one
    /// deleteMe. Update hides the rows behind it.
    /// </summary>
    private ChallengePopupControl cChallengePopup;
    /// <summary>
    /// Eight names for the difficulty slider, one set chosen at random each Start. The lookup
    /// floor(difficulty/0.14) gives 0..7 across 0..1.
    /// </summary>
    private String[] difficultyNames;
    /// <summary>
    /// Set in Start if any operation index is unlocked. It decides whether the operations button is
    /// drawn.
    /// </summary>
    private bool unlockedAnyOperations;
    /// <summary>
    /// Title texts picked by cTitle. Start sets six entries.
    /// </summary>
    private String[] titleBars;

    /// <summary>
    /// Last difficulty name written while the slider moved.
    /// </summary>
    private String oldDifficulty;

    /// <summary>
    /// Picks one of five themed sets of eight difficulty names at random. Range(0, 5) with int
    /// arguments excludes 5, so all five cases can be hit and one of them always runs.
    /// </summary>
    public virtual void PickDifficultyNames()
    {
        int pick = UnityEngine.Random.Range(0, 5);

        switch (pick)
        {
            case 0:
                {
                    difficultyNames = new String[]{"Normal", "Tough", "Tougher", "Medium", "Difficult", "Hard", "Rough", "Insanity"};
                    break;
                }
            case 1:
                {
                    difficultyNames = new String[]{"Regular", "Mild", "Peppery", "Medium", "Spicy", "Caliente", "Fiery", "Capsaicin"};
                    break;
                }
            case 2:
                {
                    difficultyNames = new String[]{"Normal", "Bad", "Horrible", "Offensive", "Rude", "Cruel", "Atrocious", "Inhumane"};
                    break;
                }
            case 3:
                {
                    difficultyNames = new String[]{"Standard", "Better", "Talented", "Skilled", "Amazing", "Showstopping", "Elite", "Superlative"};
                    break;
                }
            case 4:
                {
                    difficultyNames = new String[]{"Standard", "Antsy", "Fidgety", "Nervous", "Anxious", "Overwrought", "Agitated", "Panicked"};
                    break;
                }
        }
    }

    /// <summary>
    /// Relabels row 11 and tints it with the operation color. It needs myScript set by Start and
    /// buttonTexts[11] filled by a list build. It writes both the shown text and the saved string,
    /// so closing a popup on that row still restores the new name.
    /// </summary>
    public static void RenameMashySmashyButton()
    {
        buttonTexts[11].m_text = "12. ODDITY: Mashy Smashy Bomber Bot";
        buttonTextStrings[11] = "12. ODDITY: Mashy Smashy Bomber Bot";
        buttonTexts[11].m_fontColor = myScript.incompleteOperationColor;
    }

    /// <summary>
    /// Restores menu state for this scene. The static fields keep their values across loads, so
    /// custom settings and menuState carry over. The main buttons are filtered by unlock rules and
    /// wired to ClickDelegate, then registered for navigation only when starting on main.
    /// </summary>
    public virtual void Start()
    {
        // Set first, so that static helpers reach this instance from the moment the menu exists.
        myScript = this;

        titleBars = new String[]{"Not the Robots", "Roboburglary", "TitleBar", "Furnitron", "Excavation Point", "CautionBot"};

        PickDifficultyNames();

        // 21 slots hold list rows indexed from 0. The challenge list adds its prize row at index
        // 20.
        buttonTexts = new blindGUIText[21];
        buttonTextStrings = new String[21];

        // The click and slider tick sounds ignore the listener volume. Their loudness instead
        // comes from the soundsVolume argument to PlayOneShot or from the source itself.
        buttonClickSound.ignoreListenerVolume = true;
        sliderTickSound.ignoreListenerVolume = true;

        // First launch only. The saved key stops this running again, and the save happens right
        // after the load is requested.
        if (!JSONPlayerPrefs.HasKey("shownStartupBird"))
        {
            // Play little bird

            LittleBirdControl.@event = "start";
            Application.LoadLevel("little bird");
            JSONPlayerPrefs.SetInt("shownStartupBird", 1);
            JSONPlayerPrefs.Save();
        }

        // An options page needs the cOptions window, which only ClickDelegate creates, so a reload
        // in that state falls back to main.
        if (menuState == "options")
        {
            menuState = "main";
        }

        Screen.lockCursor = false;

        // A null title marks that custom settings were never set up in this run. An empty title,
        // by contrast, counts as already set up, so the enemy and item strings are not reset.
        if (customTitleValue == null)
        {
            customTitleValue = String.Empty;
            customEnemyValue = "ssl";
            customItemValue = "rr";

            infiniteChargeValue = false;
            infiniteScanValue = false;
            infiniteSprintValue = false;
        }

        // Puts the kept custom values back into the widgets of the freshly loaded scene.
        titleBox.m_text = customTitleValue;
        infiniteChargeBox.m_pushed = infiniteChargeValue;
        infiniteScannerBox.m_pushed = infiniteScanValue;
        infiniteSprintBox.m_pushed = infiniteSprintValue;

        pickerOpen = false;

        // -1 stands for no save. Update replaces both values whenever "buildingsCompleted" exists.
        loadedFloor = -1;
        loadedBuilding = -1;

        titleEnterTimer = 0;
        menuEnterTimer = 0;
        menuExitTimer = 0;
        subMenuItems = new List<SubMenuItem>();
        oldSubMenuItems = new List<SubMenuItem>();
        sliders = new List<CustomSlider>();
        staticSubMenuLayer = subMenuLayer;

        int i;
        bool drawThisButton;

        // Stops at the first unlocked operation. With zero operations the flag stays false and the
        // operations button is dropped.
        for (i = 0; i < ChallengeControl.allOperations.Count; i++)
        {
            if (UnlockControl.IsOperationUnlocked(i))
            {
                unlockedAnyOperations = true;
                break;
            }
        }

        unlockedButtons = new List<blindGUIButton>();

        // Setup menu buttons

        for (i = 0; i < menuButtons.Length; i++)
        {
            // Every main button starts below the screen at y -150. Update lifts the unlocked ones
            // into place, and hidden ones stay down there.
            menuButtons[i].m_offset.y = -150;

            drawThisButton = true;

            if (menuButtons[i] == operationsButton)
            {
                if (!unlockedAnyOperations)
                {
                    drawThisButton = false;
                }
            }
            else if (menuButtons[i] == challengesButton)
            {
                if (UnlockControl.GetUnlockedChallenges() == 0)
                {
                    drawThisButton = false;
                }
            }
            else if (menuButtons[i] == storyButton)
            {
                if (UnlockControl.storiesFound == 0)
                {
                    drawThisButton = false;
                }
            }
            else if (menuButtons[i] == customButton)
            {
                if (!UnlockControl.IsCustomLevelAvailable())
                {
                    drawThisButton = false;
                }
            }
            else if (menuButtons[i] == creditsButton)
            {
                // Credits appear only once UnlockControl.currentLevel is above 0.
                if (UnlockControl.currentLevel == 0)
                {
                    drawThisButton = false;
                }
            }
            else if (menuButtons[i] == quitButton)
            {
                if (Application.isWebPlayer || Application.isEditor)
                {
                    // Quit button isn't needed if you're already in a web
                    // page or a Unity editor window

                    drawThisButton = false;
                }
            }
            else if (menuButtons[i] == fullGameButton)
            {
                // The full game button is never added to unlockedButtons, so it gets no delegate
                // and no place in navigation.
                drawThisButton = false;
            }

            if (drawThisButton)
            {
                // Draw button

                unlockedButtons.Add(menuButtons[i]);
                // Delegates are set even when starting in a submenu. Controller registration waits
                // for the back button, which adds unlockedButtons again.
                menuButtons[i].m_buttonClickDelegate = ClickDelegate;

                if (menuState == "main")
                {
                    MenuControllerControl.AddButton(menuButtons[i]);
                }
            }
        }

        // Parks the back button just under the bottom of the screen. Update raises it to y 10 once
        // a submenu has slid in.
        backButton.m_offset.x = 0;
        backButton.m_offset.y = -100;
        backButton.m_buttonClickDelegate = ClickDelegate;

        if (menuState == "main")
        {
            // The delay lines the sound up with the buttons, whose rise starts one scaled second
            // into menuEnterTimer.
            whoosh2Sound.PlayDelayed(0.5f);
        }
    }

    /// <summary>
    /// Handles main buttons and the back button. On main it records the clicked index, switches
    /// menuState and restarts menuExitTimer, or starts a game or quit through TransitionControl. In
    /// a submenu only the back button acts. It closes an open story entry first, and otherwise
    /// returns to main and registers the main buttons again. A click sound plays at the end on
    /// every path.
    /// </summary>
    public virtual void ClickDelegate(blindGUIButton sender)
    {
        int i;

        if (menuState == "main")
        {
            whooshSound.Play();
            buttonClickSound.pitch = 1;

            // The slide-out stagger counts from this index. A button missing from unlockedButtons
            // gives -1.
            cMainButton = unlockedButtons.IndexOf(sender);

            if (sender == campaignButton)
            {
                // With a campaign difficulty above 0 the difficulty submenu opens. Otherwise the
                // campaign starts at once with 0.1, the same value the slider's formula gives for
                // 0 difficulty before its 0.25 floor.
                if (UnlockControl.GetCampaignDifficulty() > 0)
                {
                    menuState = "campaign";
                    menuExitTimer = 0;
                }
                else
                {
                    // The state stays "main" here, so the check at the end does not reset the
                    // controller's buttons.
                    LevelControl.gameType = "campaign";

                    TransitionControl.loadingText = "loading";
                    TransitionControl.showIntro = true;
                    TransitionControl.transitionAction = "game";
                    levelScript.MakeCampaign(0.1f);
                }
            }

            if (sender == operationsButton)
            {
                menuState = "operations";
                menuExitTimer = 0;
            }

            if (sender == challengesButton)
            {
                menuState = "challenges";
                menuExitTimer = 0;
            }

            if (sender == customButton)
            {
                menuState = "custom";
                menuExitTimer = 0;
            }

            if (sender == storyButton)
            {
                menuState = "story";
                menuExitTimer = 0;

                // The story window clears closeStories so it can stay open. Update sets it back to
                // true in any state other than story.
                StoryWindowControl.closeStories = false;
                cStories = (StoryWindowControl)((GameObject)Instantiate(storyWindow, Vector3.zero, Quaternion.identity)).GetComponent(typeof(StoryWindowControl));

                cStories.buttonClickSound = buttonClickSound;
                cStories.transform.parent = menuContainer.transform;
                cStories.rootLayer = menuContainer;
            }

            if (sender == optionsButton)
            {
                menuState = "options";
                menuExitTimer = 0;

                // The options window is parented under menuContainer and kept in cOptions, so that
                // the back button can set closeOptions on it.
                cOptions = (OptionsMenuControl)((GameObject)Instantiate(optionsMenu, Vector3.zero, Quaternion.identity)).GetComponent(typeof(OptionsMenuControl));
                cOptions.transform.parent = menuContainer.transform;
                cOptions.menuContainer = menuContainer;
            }

            if (sender == creditsButton)
            {
                menuState = "credits";
                menuExitTimer = 0;
            }

            if (sender == quitButton)
            {
                // An empty transitionAction means no transition is queued. Checking it avoids
                // overwriting a game start that is already pending.
                if (TransitionControl.transitionAction == String.Empty)
                {
                    TransitionControl.loadingText = "goodbye";
                    TransitionControl.transitionAction = "quit";
                }
            }

            if (sender == fullGameButton)
            {
                // Runs script in the hosting page. This works only in a web build, and the button
                // is never drawn anyway.
                Application.ExternalEval("window.parent.top.location = 'http://www.game.example/redirect';");
            }

            // Only reset buttons if we're switching menus

            if (menuState != "main")
            {
                MenuControllerControl.ResetButtons();
            }
        }
        else
        {
            // Submenu clicks play at a higher pitch than main clicks.
            buttonClickSound.pitch = 1.25f;

            if (sender == backButton)
            {
                // Back is ignored while cInput.scanning is set.
                if (!cInput.scanning)
                {
                    // An open story entry takes the back press first. The menu only returns to
                    // main once no entry is shown.
                    if (StoryWindowControl.cEntry == null)
                    {
                        whoosh2Sound.PlayDelayed(0.5f);

                        // This is our back button, which returns us
                        // from a submenu state to "main"

                        menuState = "main";
                        // Restarts the staggered entrance of the main buttons. Submenu rows move
                        // out on their own in Update, because menuState is now "main".
                        menuEnterTimer = 0;

                        // Tells the options window to close itself and drops the reference, so a
                        // second back press does nothing to it.
                        if (cOptions != null)
                        {
                            cOptions.closeOptions = true;
                            cOptions = null;
                        }

                        // The submenu's widgets are cleared from navigation before the main
                        // buttons are added back in their original order.
                        MenuControllerControl.ResetButtons();

                        for (i = 0; i < unlockedButtons.Count; i++)
                        {
                            MenuControllerControl.AddButton(unlockedButtons[i]);
                        }
                    }
                    else
                    {
                        StoryWindowControl.cEntry = null;

                        if (VoiceoverControl.playing)
                        {
                            VoiceoverControl.Stop();
                        }
                    }
                }
            }
        }

        // Plays at the pitch set in the branch above, 1 on main and 1.25 in submenus.
        buttonClickSound.PlayOneShot(buttonClickSound.clip, AudioOptionsControl.soundsVolume);
    }

    /// <summary>
    /// Handles the Go and Continue buttons built in Update. It reads menuState to know which
    /// submenu's goButton was pressed. Every launch first checks that
    /// TransitionControl.transitionAction is empty, so that repeated clicks queue only one
    /// transition.
    /// </summary>
    public virtual void SubClickDelegate(blindGUIButton sender)
    {
        int i;

        buttonClickSound.pitch = 1.25f;
        buttonClickSound.PlayOneShot(buttonClickSound.clip, AudioOptionsControl.soundsVolume);

        // Figure out what we were able to click

        if (menuState == "campaign")
        {
            if (sender == goButton)
            {
                // Play campaign

                if (TransitionControl.transitionAction == String.Empty)
                {
                    LevelControl.gameType = "campaign";

                    TransitionControl.loadingText = "loading";
                    TransitionControl.showIntro = true;
                    TransitionControl.transitionAction = "game";

                    // Maps the slider's 0..1 onto 0.25..1, so 0.4 passes 0.55. The multiplier
                    // rounds twice the difficulty to a tenth and adds 1, so 0.37 gives 1.7.
                    levelScript.MakeCampaign(difficultyValue * 0.75f + 0.25f);
                    LevelControl.cCampaign.multiplier = 1f + Mathf.Round(difficultyValue * 2 / 0.1f) * 0.1f;
                }
            }
            else if (sender == continueButton)
            {
                if (TransitionControl.transitionAction == String.Empty)
                {
                    // Continue campaign

                    LevelControl.gameType = "campaign";
                    // Continue skips MakeCampaign and the intro. It relies on the saved data
                    // loaded here.
                    LevelControl.LoadSaveData();

                    TransitionControl.loadingText = "loading";
                    TransitionControl.transitionAction = "game";
                }
            }
        }
        else if (menuState == "custom")
        {
            if (sender == goButton)
            {
                if (TransitionControl.transitionAction == String.Empty)
                {
                    // Play custom challenge

                    ChallengeControl.MakeCustomChallenge();
                    ChallengeControl.selectedChallenge.levelWidth = widthValue;
                    ChallengeControl.selectedChallenge.levelHeight = heightValue;
                    // objectiveValue is 0..2 from its slider, so it picks "none", "sequence" or
                    // "tag".
                    ChallengeControl.selectedChallenge.objective = new String[]{"none", "sequence", "tag"}[objectiveValue];
                    ChallengeControl.selectedChallenge.density = objectSpawnValue;
                    ChallengeControl.selectedChallenge.wallMultiplier = wallsValue;
                    // Percent to fraction: the 0..200 slider becomes 0..2.
                    ChallengeControl.selectedChallenge.startingHealth = healthValue/100f;
                    ChallengeControl.selectedChallenge.inventorySlots = inventoryValue;
                    ChallengeControl.selectedChallenge.burglaryGoal = burglaryValue;
                    ChallengeControl.selectedChallenge.infiniteCharge = infiniteChargeBox.m_pushed;
                    ChallengeControl.selectedChallenge.scanItems = infiniteScannerBox.m_pushed;
                    ChallengeControl.selectedChallenge.alwaysSprint = infiniteSprintBox.m_pushed;
                    ChallengeControl.selectedChallenge.healthPacks = healthPacksValue;
                    
                    // An empty title box gives a random three-word title, one word from each list,
                    // joined by spaces.
                    if (titleBox.m_text != String.Empty)
                    {
                        ChallengeControl.selectedChallenge.title = titleBox.m_text;
                    }
                    else
                    {
                        String[] defaultNames1 = new String[]{"The", "A", "Undeniably", "A Sorta", "My"};
                        String[] defaultNames2 = new String[]{"Bad", "Lame", "Silly", "Simple", "Primitive", "Not-Finished", "Careless", "Goofy", "Stupid"};
                        String[] defaultNames3 = new String[]{"Level", "Floor", "Creation", "Attempt", "Thing", "Masterpiece"};

                        ChallengeControl.selectedChallenge.title = defaultNames1[UnityEngine.Random.Range(0, defaultNames1.Length)] + " " +
                        defaultNames2[UnityEngine.Random.Range(0, defaultNames2.Length)] + " " +
                        defaultNames3[UnityEngine.Random.Range(0, defaultNames3.Length)];

                    }

                    // The enemy and item strings come straight from the pickers' static values,
                    // with no check made here.
                    ChallengeControl.selectedChallenge.enemyString = customEnemyValue;
                    ChallengeControl.selectedChallenge.itemString = customItemValue;

                    // The custom level runs as a "single" game, sized from the width and height
                    // sliders.
                    LevelControl.gameType = "single";
                    levelScript.MakeLevel(widthValue, heightValue);

                    TransitionControl.loadingText = "shuffling";
                    TransitionControl.transitionAction = "game";
                }
            }
        }
    }

    /// <summary>
    /// Starts a mouse drag when a slider handle is pressed. It stores the handle, its slider, the
    /// mouse x and the handle offset x. Update moves the handle by the mouse delta and releases it
    /// on mouse button up. A handle not in sliders leaves any drag state as it was.
    /// </summary>
    public virtual void SliderClickDelegate(blindGUIButton sender)
    {
        int i;

        for (i = 0; i < sliders.Count; i++)
        {
            if (sender == sliders[i].handle)
            {
                dragTarget = sliders[i].handle;
                dragSlider = sliders[i];

                dragStart = Input.mousePosition.x;
                dragOffsetStart = dragTarget.m_offset.x;
            }
        }
    }

    /// <summary>
    /// Opens the enemy or item picker under menuContainer and updates the layout, so that the
    /// picker is placed at once. pickerOpen allows one picker at a time. While it is set, Update
    /// moves the custom rows out and pauses the overlay. Only Start in this file sets it back to
    /// false.
    /// </summary>
    public virtual void PickerClick(blindGUIButton sender)
    {
        buttonClickSound.pitch = 1.25f;
        buttonClickSound.PlayOneShot(buttonClickSound.clip, AudioOptionsControl.soundsVolume);

        if (!pickerOpen)
        {
            if (sender == enemySelectButton)
            {
                cPicker = (GameObject)Instantiate(enemyPickerPrefab, Vector3.zero, Quaternion.identity);
                cPicker.transform.parent = menuContainer.transform;

                menuContainer.UpdateLayout();

                pickerOpen = true;
            }
            else if (sender == itemSelectButton)
            {
                cPicker = (GameObject)Instantiate(itemPickerPrefab, Vector3.zero, Quaternion.identity);
                cPicker.transform.parent = menuContainer.transform;

                menuContainer.UpdateLayout();

                pickerOpen = true;
            }
        }
    }

    /// <summary>
    /// Toggles a popup for the clicked challenge row. A new row, or no popup at all, opens one.
    /// Clicking the row that owns the open popup closes it. Each branch rebuilds
    /// MenuControllerControl's list so that navigation skips the rows the popup covers and back
    /// closes the popup.
    /// </summary>
    public virtual void ChallengeClick(blindGUIButton sender)
    {
        int i, h;
        buttonClickSound.pitch = 1.25f;
        buttonClickSound.PlayOneShot(buttonClickSound.clip, AudioOptionsControl.soundsVolume);

        for (i = 0; i < challengeButtons.Count; i++)
        {
            if (sender == challengeButtons[i])
            {
                // This is the challenge you clicked on! Figure
                // out what to do with it.

                if (TransitionControl.transitionAction == String.Empty)
                {
                    // The prize row is tagged z 777 by the challenges build. It is checked before
                    // allChallenges[i] is read, because that row's index equals
                    // allChallenges.Count.
                    if (challengeButtons[i].z == 777) // Easter egg challenge
                    {
                        TransitionControl.transitionAction = "yfyiar";
                    }
                    else
                    {
                        // The selected challenge may be the altVersion when alternateChallenges is
                        // set, so both forms count as the same row. A null popup means there is
                        // nothing to close, so one is opened.
                        if ((ChallengeControl.selectedChallenge != ChallengeControl.allChallenges[i] && ChallengeControl.selectedChallenge != ChallengeControl.allChallenges[i].altVersion) || cChallengePopup == null)
                        {
                            // Close out any other popup

                            if (cChallengePopup != null)
                            {
                                cChallengePopup.deleteMe = true;
                                // Puts the original label back on the row whose popup is being
                                // replaced.
                                buttonTexts[cChallengePopup.challengeIndex].m_text = buttonTextStrings[cChallengePopup.challengeIndex];
                            }
                            
                            if (!alternateChallenges)
                            {
                                ChallengeControl.selectedChallenge = ChallengeControl.allChallenges[i];
                            }
                            else
                            {
                                ChallengeControl.selectedChallenge = ChallengeControl.allChallenges[i].altVersion;
                            }

                            // Open up popup
                            buttonTexts[i].m_text = "                 - Close -";

                            cChallengePopup = (ChallengePopupControl)((GameObject)Instantiate(challengePopupPrefab, Vector3.zero, Quaternion.identity)).GetComponent(typeof(ChallengePopupControl));
                            cChallengePopup.challengeIndex = i;
                            // Popup y comes from the row's final y. With 22 items, two headers and
                            // 20 rows, row 5 is item 7 and settles at 22*35-7*35=525. Here
                            // 770-175-55=540, just above it.
                            cChallengePopup.myPosition = subMenuItems.Count * 35 - i * 35 - 55;
                            cChallengePopup.gameObject.transform.parent = menuContainer.transform;

                            // Reset menu controller

                            MenuControllerControl.ResetButtons();

                            // Only unlocked challenges get a working play button in their popup. A
                            // locked one shows the popup with no navigable button.
                            if (i < UnlockControl.GetUnlockedChallenges())
                            {
                                ((blindGUIButton)cChallengePopup.gameObject.GetComponentInChildren(typeof(blindGUIButton))).m_buttonClickDelegate = ChallengePopupClick;
                                MenuControllerControl.AddButton((blindGUIButton)cChallengePopup.gameObject.GetComponentInChildren(typeof(blindGUIButton)));
                            }

                            // Points at the popup's play button, the first button added. For a
                            // locked row this is moved to the clicked row below.
                            MenuControllerControl.selectedButton = 0;

                            for (h = 0; h < challengeButtons.Count; h++)
                            {
                                // Leaves out rows i-9 through i-1. These are the nine rows above
                                // the clicked one that Update hides behind the popup. For i=12,
                                // rows 3..11 are skipped.
                                if (h >= i || h < i - 9)
                                {
                                    MenuControllerControl.AddButton(challengeButtons[h]);
                                }
                            }

                            if (i >= UnlockControl.GetUnlockedChallenges())
                            {
                                MenuControllerControl.selectedButton = MenuControllerControl.currentButtons.IndexOf(sender);
                            }

                            MenuControllerControl.AddButton(backButton);
                            // Making the clicked row the back target lets the back key trigger it
                            // again, which closes the popup through the branch below.
                            MenuControllerControl.backButton = sender;
                        }
                        else if (cChallengePopup != null)
                        {
                            // Same row clicked again: the popup closes, the label is restored and
                            // every row is registered again, with the clicked one selected.
                            cChallengePopup.deleteMe = true;
                            buttonTexts[cChallengePopup.challengeIndex].m_text = buttonTextStrings[cChallengePopup.challengeIndex];
                            cChallengePopup = null;

                            // Reset back

                            MenuControllerControl.ResetButtons();

                            for (h = 0; h < challengeButtons.Count; h++)
                            {
                                MenuControllerControl.AddButton(challengeButtons[h]);

                                if (challengeButtons[h] == sender)
                                {
                                    MenuControllerControl.selectedButton = h;
                                }
                            }

                            MenuControllerControl.AddButton(backButton);
                            MenuControllerControl.backButton = backButton;
                        }
                    }

                }

                break;
            }
        }
    }

    /// <summary>
    /// Starts the selected challenge as a "challenge" game at its stored level size, with the
    /// "shuffling" loading text. It relies on ChallengeClick having set
    /// ChallengeControl.selectedChallenge, and it does not check transitionAction itself.
    /// </summary>
    public virtual void ChallengePopupClick(blindGUIButton sender)
    {
        buttonClickSound.pitch = 1.5f;
        buttonClickSound.PlayOneShot(buttonClickSound.clip, AudioOptionsControl.soundsVolume);

        LevelControl.gameType = "challenge";
        levelScript.MakeLevel(ChallengeControl.selectedChallenge.levelWidth, ChallengeControl.selectedChallenge.levelHeight);

        TransitionControl.loadingText = "shuffling";
        TransitionControl.transitionAction = "game";
    }

    /// <summary>
    /// The operation version of ChallengeClick: it toggles a popup per row and rebuilds navigation
    /// around it. It differs in three ways: index 15 starts the "congrats" transition, the selected
    /// operation index is stored too, and the clicked row is added right after the popup button so
    /// it comes before the other rows.
    /// </summary>
    public virtual void OperationsClick(blindGUIButton sender)
    {
        int i, h;
        buttonClickSound.pitch = 1.25f;
        buttonClickSound.PlayOneShot(buttonClickSound.clip, AudioOptionsControl.soundsVolume);

        for (i = 0; i < challengeButtons.Count; i++)
        {
            if (sender == challengeButtons[i])
            {
                // This is the operation you clicked on! Figure
                // out what to do with it.

                if (TransitionControl.transitionAction == string.Empty)
                {
                    if (i == 15)
                    {
                        // Easter egg operation  :D
                        TransitionControl.transitionAction = "congrats";
                    }
                    else
                    {
                        // A different operation, or no popup, opens one. The same operation with a
                        // popup open falls through to the close branch.
                        if (ChallengeControl.selectedOperation != ChallengeControl.allOperations[i] || cChallengePopup == null)
                        {
                            // Close out any other popup

                            if (cChallengePopup != null)
                            {
                                cChallengePopup.deleteMe = true;
                                buttonTexts[cChallengePopup.myOperationIndex].m_text = buttonTextStrings[cChallengePopup.myOperationIndex];
                            }
                            
                            ChallengeControl.selectedOperationIndex = i;
                            ChallengeControl.selectedOperation = ChallengeControl.allOperations[i];

                            // Open up popup
                            buttonTexts[i].m_text = "                 - Close -";

                            cChallengePopup = (ChallengePopupControl)((GameObject)Instantiate(operationPopupPrefab, Vector3.zero, Quaternion.identity)).GetComponent(typeof(ChallengePopupControl));
                            cChallengePopup.myPosition = subMenuItems.Count * 35 - i * 35 - 55;
                            cChallengePopup.gameObject.transform.parent = menuContainer.transform;

                            // Reset menu controller

                            MenuControllerControl.ResetButtons();

                            MenuControllerControl.selectedButton = 0;

                            // Unlock is checked through the stored selectedOperationIndex. Only
                            // unlocked operations wire the popup button to OperationPopupClick and
                            // add it to navigation.
                            if (UnlockControl.IsOperationUnlocked(ChallengeControl.selectedOperationIndex))
                            {
                                ((blindGUIButton)cChallengePopup.gameObject.GetComponentInChildren(typeof(blindGUIButton))).m_buttonClickDelegate = OperationPopupClick;
                                MenuControllerControl.AddButton((blindGUIButton)cChallengePopup.gameObject.GetComponentInChildren(typeof(blindGUIButton)));
                            }

                            MenuControllerControl.AddButton(sender);

                            for (h = 0; h < challengeButtons.Count; h++)
                            {
                                // Same nine-row skip as the challenge list. The clicked row itself
                                // is skipped here because it was already added above.
                                if (h >= i || h < i - 9)
                                {
                                    if (challengeButtons[h] != sender)
                                    {
                                        MenuControllerControl.AddButton(challengeButtons[h]);
                                    }
                                }
                            }

                            MenuControllerControl.AddButton(backButton);
                            MenuControllerControl.backButton = sender;
                        }
                        else if (cChallengePopup != null)
                        {
                            cChallengePopup.deleteMe = true;
                            buttonTexts[cChallengePopup.myOperationIndex].m_text = buttonTextStrings[cChallengePopup.myOperationIndex];
                            cChallengePopup = null;

                            // Reset back

                            MenuControllerControl.ResetButtons();

                            for (h = 0; h < challengeButtons.Count; h++)
                            {
                                MenuControllerControl.AddButton(challengeButtons[h]);

                                if (challengeButtons[h] == sender)
                                {
                                    MenuControllerControl.selectedButton = h;
                                }
                            }

                            MenuControllerControl.AddButton(backButton);
                            MenuControllerControl.backButton = backButton;
                        }
                    }

                }

                break;
            }
        }
    }

    /// <summary>
    /// Starts an "operation" game from ChallengeControl's selected operation with the "loading"
    /// text. Unlike the challenge path it builds through LevelControl.MakeOperation and takes no
    /// level size.
    /// </summary>
    public virtual void OperationPopupClick(blindGUIButton sender)
    {
        buttonClickSound.pitch = 1.5f;
        buttonClickSound.PlayOneShot(buttonClickSound.clip, AudioOptionsControl.soundsVolume);

        LevelControl.gameType = "operation";
        LevelControl.MakeOperation();

        TransitionControl.loadingText = "loading";
        TransitionControl.transitionAction = "game";
    }

    /// <summary>
    /// Moves each slider's handle and labels to match the static values. It is called once after a
    /// campaign or custom build. The handle offset is the value's place between min and max mapped
    /// onto -150..150: width 16 in 10..50 gives 0.15, which gives -105. The text is then formatted
    /// by the slider's flags, with names in place of numbers for the objective and difficulty.
    /// </summary>
    public virtual void SetupSliders()
    {
        int i;
        CustomSlider cSlider = null;
        float act;

        for (i = 0; i < sliders.Count; i++)
        {
            cSlider = sliders[i];

            if (cSlider.name == "width")
            {
                cSlider.currentValue = widthValue;
            }
            else if (cSlider.name == "height")
            {
                cSlider.currentValue = heightValue;
            }
            else if (cSlider.name == "enemies")
            {
                cSlider.currentValue = enemiesValue;
            }
            else if (cSlider.name == "burglary")
            {
                cSlider.currentValue = Mathf.Round(burglaryValue * 100);
            }
            else if (cSlider.name == "objectSpawn")
            {
                cSlider.currentValue = Mathf.Round(objectSpawnValue * 100);
            }
            else if (cSlider.name == "wallMultiplier")
            {
                cSlider.currentValue = wallsValue;
            }
            else if (cSlider.name == "targetGadgets")
            {
                cSlider.currentValue = targetGadgets;
            }
            else if (cSlider.name == "difficulty")
            {
                cSlider.currentValue = Mathf.Round(difficultyValue * 100);
            }
            else if (cSlider.name == "objective")
            {
                cSlider.currentValue = objectiveValue;
            }
            else if (cSlider.name == "health")
            {
                cSlider.currentValue = healthValue;
            }
            else if (cSlider.name == "inventorySlots")
            {
                cSlider.currentValue = inventoryValue;
            }
            else if (cSlider.name == "healthPacks")
            {
                cSlider.currentValue = healthPacksValue;
            }

            // Values outside minValue..maxValue give act outside 0..1, and Mathf.Lerp clamps the
            // handle to the ends of the bar.
            act = (cSlider.currentValue - cSlider.minValue)/(cSlider.maxValue - cSlider.minValue);

            cSlider.handle.m_offset.x = Mathf.Lerp(-150, 150, act);

            string dString = null;

            if (cSlider.forceInteger)
            {
                cSlider.currentValue = Mathf.Round(cSlider.currentValue);
                dString = cSlider.currentValue + String.Empty;
            }
            else
            {
                // Non-integer sliders show two decimal places, so 0.347 shows as 0.35.
                dString = (Mathf.Round(cSlider.currentValue * 100)/100f) + String.Empty;
            }

            if (cSlider.percentage)
            {
                dString += "%";
            }

            // The check runs after the "%" suffix is added, so it only fires on a non-percentage
            // slider at exactly -1, which is the walls slider's lowest value.
            if (cSlider.multiplier && dString == "-1")
            {
                dString = "Auto";
            }

            cSlider.valueDisplay.m_text = dString;

            if (cSlider.name == "objective")
            {
                if (cSlider.currentValue == 0)
                {
                    cSlider.valueDisplay.m_text = "None";
                }
                else if (cSlider.currentValue == 1)
                {
                    cSlider.valueDisplay.m_text = "Sequence";
                }
                else if (cSlider.currentValue == 2)
                {
                    cSlider.valueDisplay.m_text = "Tag";
                }
            }

            if (cSlider.name == "difficulty")
            {
                if (difficultyNames.Length > 0)
                {
                    // floor(difficulty/0.14) gives 0 for 0..0.139, 3 for 0.5, and 7 for 1.0
                    // (7.14), so all eight names are reachable.
                    cSlider.valueDisplay.m_text = difficultyNames[(int)Mathf.Floor(difficultyValue/0.14f)];
                }
            }

            // Appends a separator to the title text on each call.
            cSlider.titleDisplay.m_text += (" - ");
        }
    }

    /// <summary>
    /// Drives the menu every frame. In order, it refreshes the save numbers and the title, animates
    /// the title and the main buttons in or out, builds the rows of the current submenu when its
    /// list is empty, slides the current rows in or the old ones out, fades the custom overlay, and
    /// applies mouse or keyboard slider movement to the static settings.
    /// </summary>
    public virtual void Update()
    {
        if (JSONPlayerPrefs.HasKey("buildingsCompleted"))
        {
            // Read every frame, so the Continue label picks up a save as soon as the key exists.
            loadedBuilding = JSONPlayerPrefs.GetInt("buildingsCompleted")+1;
            loadedFloor = JSONPlayerPrefs.GetInt("currentFloor")+1;
        }

        // cTitle is static and may be set from outside. Wrapping it keeps titleBars[cTitle] in
        // range.
        if (cTitle >= titleBars.Length)
        {
            cTitle = 0;
        }

        titleBar.m_text = titleBars[cTitle];

        if (AlphaVersionControl.demoVersion)
        {
            demoDisplay.m_alpha = 1;
        }
        else
        {
            demoDisplay.m_alpha = 0;
        }

        // Temporary variables

        int i;
        float x;
        float act;
        SubMenuItem newSubMenuItem = null;
        CustomSlider newSlider = null;
        blindGUIText newGUIText = null;
        blindGUIButton newGUIButton = null;
        blindGUITexturedContainer newGUITexturedContainer = null;
        blindGUIParentElement newParent = null;
        int plus;

        // The story window is told to close in every state but "story".
        if (menuState != "story")
        {
            StoryWindowControl.closeStories = true;
        }

        // Do logo thing

        if (menuState == "main" && TransitionControl.transitionAction == String.Empty)
        {
            titleEnterTimer += Time.deltaTime * menuTimeScale;
        }
        else
        {
            titleEnterTimer -= Time.deltaTime * menuTimeScale;

            // Send this off of the screen
        }
        
        if (titleEnterTimer < 0) { titleEnterTimer = 0; }
        if (titleEnterTimer > 4){ titleEnterTimer = 4; }

        // The title waits until the timer passes 1.5, then eases in over the next 2.5. At 2.75,
        // act is 0.5.
        if (titleEnterTimer <= 1.5f)
        {
            act = 0;
        }
        else
        {
            act = (titleEnterTimer - 1.5f) / 2.5f;
        }

        x = menuAnimationCurve.Evaluate(act);
        // At x 1 the title sits at y 10 with alpha 1. At x 0 it is at -200 with alpha -0.3, so it
        // is gone before it starts to move.
        titleBar.m_offset.y = -200 + 210 * x;
        titleBar.m_alpha = -0.3f + 1.3f * x;

        // Update buttons

        if (menuEnterTimer <= 4)
        {
            menuEnterTimer += Time.deltaTime * menuTimeScale;

            for (i = 0; i < unlockedButtons.Count; i++)
            {
                //////////////////////////////////////////////////////////////////
                //
                // x is now 0 when the buttons are still offscreen,
                // and 1 when they reach their designated button position.

                act = ((menuEnterTimer - 1f - (i*0.2f))/1.7f);
                x = menuAnimationCurve.Evaluate(act);

                //////////////////////////////////////////////////////////////////

                unlockedButtons[i].m_offset.y = -150 + (170 + ((unlockedButtons.Count-1) * 100) - i * 100) * x;

                if (menuState == "main")
                {
                    // The x offset is set only on main, so a slide-out already under way in a
                    // submenu is not undone.
                    unlockedButtons[i].m_offset.x = 20;
                }
            }

            // Only a back button that had risen (above -90) is swept left. It moves by the fourth
            // power of twice the timer, so it is at -25 after 0.25 and reaches -400 at 0.5.
            if (backButton.m_offset.y > -90)
            {
                x = menuEnterTimer*2;

                if (x < 0) { x = 0; }
                if (x > 1) { x = 1; }

                x = Mathf.Pow(x, 4);

                backButton.m_offset.x = Mathf.Lerp(0, -400, x);
            }
        }

        if (menuState != "main" && menuExitTimer < 4)
        {
            // Remove buttons

            menuExitTimer += Time.deltaTime * menuTimeScale;
            
            for (i = 0; i < unlockedButtons.Count; i++)
            {
                // Each main button leaves 0.2 later per step away from the clicked one. When x
                // drops from 1 to 0, its x offset goes from 20 to -600.
                act = (1f-(menuExitTimer - Mathf.Abs(i - cMainButton)*0.2f)/1.5f);
                x = menuAnimationCurve.Evaluate(act);

                unlockedButtons[i].m_offset.x = -600 + (x * 620);
            }

            // The back button waits until menuExitTimer reaches 2, then rises along the smoothstep
            // 3x²-2x³ in one scaled second. At x 0.5 it is at -45.
            x = menuExitTimer - 2;
            if (x < 0) { x = 0; }
            if (x > 1) { x = 1; }
            x = (3 * x * x) - (2 * x * x * x);

            backButton.m_offset.y = Mathf.Lerp(-100, 10, x);
            backButton.m_offset.x = 0;

            // Update MenuControllerControl

            if (x > 0.5f)
            {
                // The system might name our back button object incorrectly!
                // Here's a hack to fix that.

                if (MenuControllerControl.backButton == null)
                {
                    MenuControllerControl.backButton = backButton;
                    MenuControllerControl.AddButton(backButton);
                }
                else
                {
                    if (MenuControllerControl.backButton.gameObject.name != "Challenge List Button")
                    {
                        if (MenuControllerControl.backButton.gameObject.name != "Options Back Button")
                        {
                            MenuControllerControl.backButton = backButton;
                            MenuControllerControl.AddButton(backButton);
                        }
                    }
                }
            }
        }

        // Update sub menu items

        if (menuState == "campaign")
        {
            // Building starts only from an empty row list. After the rows move out, the next frame
            // in a submenu state builds them again.
            if (subMenuItems.Count == 0)
            {
                // Setup campaign submenu

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_text = "CAMPAIGN";
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                // Two title rows come first. The second stays blank unless a save turns it into
                // the Continue button.
                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_text = String.Empty;
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                // A saved campaign puts its Continue button in this empty slot.
                if (JSONPlayerPrefs.HasKey("buildingsCompleted"))
                {
                    // The same SubMenuItem, already in the list, is given a button object and
                    // applied again, so the row keeps its place.
                    Destroy(newSubMenuItem.gameObject);
                    newSubMenuItem.type = "button";
                    newSubMenuItem.gameObject = (GameObject)Instantiate(buttonSubItemPrefab, Vector3.zero, Quaternion.identity);
                    newGUIButton = continueButton = (blindGUIButton)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIButton));
                    ((blindGUIText)newGUIButton.GetComponentInChildren(typeof(blindGUIText))).m_text = "Continue: building " + loadedBuilding + ", floor " + loadedFloor;
                    newGUIButton.m_offset.y = -150;
                    newGUIButton.m_buttonClickDelegate = SubClickDelegate;

                    MenuControllerControl.AddButton(newGUIButton);

                    newSubMenuItem.Apply();
                }

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "text";
                newSubMenuItem.gameObject = (GameObject)Instantiate(textSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_text = "Start over...";
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                // Add difficulty slider

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "slider";
                newSubMenuItem.gameObject = (GameObject)Instantiate(sliderSubItemPrefab, Vector3.zero, Quaternion.identity);

                newSubMenuItem.Apply();
                
                newSlider = new CustomSlider();
                newSlider.mySubItem = newSubMenuItem;
                newSlider.Setup();
                newSlider.minValue = 0;
                // The slider tops out at the unlocked campaign difficulty as a percent, capped at
                // 100. A difficulty of 0.6 gives a maximum of 60.
                newSlider.maxValue = Mathf.Min(100, UnlockControl.GetCampaignDifficulty()*100f);
                newSlider.percentage = true;
                newSlider.forceInteger = true;
                newGUIText = newSlider.titleDisplay;
                newGUIText.m_text = "Difficulty";
                newGUIText.m_offset.y = -150;
                newSlider.handle.m_buttonClickDelegate = SliderClickDelegate;
                newSlider.name = "difficulty";
                
                subMenuItems.Add(newSubMenuItem);
                sliders.Add(newSlider);

                ////////////////////

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_text = String.Empty;
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_text = String.Empty;
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                //////////////////////

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "button";
                newSubMenuItem.gameObject = (GameObject)Instantiate(buttonSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIButton = goButton = (blindGUIButton)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIButton));
                newGUIButton.m_offset.y = -150;
                newGUIButton.m_buttonClickDelegate = SubClickDelegate;

                MenuControllerControl.AddButton(newGUIButton);

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                // The order in the controller is Continue (if there is one), Go, then the
                // difficulty bar.
                MenuControllerControl.AddButton(newSlider.barDisplay);

                ((blindGUILayer)subMenuLayer.GetComponent(typeof(blindGUILayer))).UpdateLayout();

                // Update sliders

                SetupSliders();
            }
            else
            {
                // Runs every frame once built, so the heading follows
                // LevelControl.infiniteCampaign at once.
                if (LevelControl.infiniteCampaign && !AlphaVersionControl.alphaVersion && !AlphaVersionControl.demoVersion)
                {
                    ((blindGUIText)subMenuItems[0].gameObject.GetComponent(typeof(blindGUIText))).m_text = "Infinite Campaign";
                }
                else
                {
                    ((blindGUIText)subMenuItems[0].gameObject.GetComponent(typeof(blindGUIText))).m_text = "Campaign";
                }
            }
        }
        else if (menuState == "operations")
        {
            if (subMenuItems.Count == 0)
            {
                // Setup operation menu

                challengeButtons = new List<blindGUIButton>();

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_text = "OPERATIONS";
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "text";
                newSubMenuItem.gameObject = (GameObject)Instantiate(textSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_text = String.Empty;
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                // plus becomes 1 after 15 completed operations. The loop bound is checked again on
                // each pass, so the extra prize row is added in the same build.
                plus = 0;
                int operationsCompleted = 0;

                for (i = 0; i < ChallengeControl.allOperations.Count + plus; i++)
                {
                    newSubMenuItem = new SubMenuItem();
                    newSubMenuItem.type = "text";
                    newSubMenuItem.gameObject = (GameObject)Instantiate(challengeSubItemPrefab, Vector3.zero, Quaternion.identity);
                    newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));

                    if (i < ChallengeControl.allOperations.Count)
                    {
                        if (UnlockControl.IsOperationUnlocked(i))
                        {
                            // Cheated operations are listed as unlocked but count neither toward
                            // the prize nor toward an achievement.
                            if (!UnlockControl.IsOperationCheated(i))
                            {
                                operationsCompleted++;

                                if (operationsCompleted == 15)
                                {
                                    plus = 1;
                                }

                                // Reports an achievement keyed by the operation index, once for
                                // each such operation every time the list is built.
                                SteamAPIControl.UnlockAchievement("OPERATION_"+i);
                            }

                            newGUIText.m_text = (i+1) + ". " + ChallengeControl.allOperations[i].title;

                            // A highScore of -1 marks an unlocked operation that has no score yet.
                            if (ChallengeControl.allOperations[i].highScore == -1)
                            {
                                newGUIText.m_fontColor = incompleteOperationColor;
                            }
                        }
                        else
                        {
                            newGUIText.m_text = (i+1) + ".  ???";
                            newGUIText.m_fontColor = incompleteChallengeColor;
                        }
                    }
                    else
                    {
                        // Easter egg

                        newGUIText.m_text = "A Prize";
                    }

                    newGUIText.m_offset.y = -150;

                    // Row i of the list goes into buttonTexts[i] and challengeButtons[i], with no
                    // offset for the two header items.
                    buttonTexts[i] = newGUIText;
                    buttonTextStrings[i] = newGUIText.m_text;

                    // Try to use blindGUIButton

                    challengeButtons.Add((blindGUIButton)newGUIText.gameObject.GetComponentInChildren(typeof(blindGUIButton)));
                    // Each row prefab must hold a blindGUIButton among its children, found through
                    // GetComponentInChildren.
                    challengeButtons[i].m_buttonClickDelegate = OperationsClick;

                    MenuControllerControl.AddButton(challengeButtons[i]);

                    if (i < ChallengeControl.allOperations.Count)
                    {
                        // Preselects the row of the operation chosen last time, so navigation
                        // starts there.
                        if (ChallengeControl.selectedOperation == ChallengeControl.allOperations[i])
                        {
                            MenuControllerControl.selectedButton = i;
                        }
                    }

                    newSubMenuItem.Apply();
                    subMenuItems.Add(newSubMenuItem);
                }

                ((blindGUILayer)subMenuLayer.GetComponent(typeof(blindGUILayer))).UpdateLayout();
            }
        }
        else if (menuState == "challenges")
        {
            if (subMenuItems.Count == 0)
            {
                // Setup challenge menu

                challengeButtons = new List<blindGUIButton>();

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_text = "CHALLENGES";
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "text";
                newSubMenuItem.gameObject = (GameObject)Instantiate(textSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_text = String.Empty;
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                plus = 0;
                int challengesCompleted = 0;

                for (i = 0; i < ChallengeControl.allChallenges.Count + plus; i++)
                {
                    newSubMenuItem = new SubMenuItem();
                    newSubMenuItem.type = "text";
                    newSubMenuItem.gameObject = (GameObject)Instantiate(challengeSubItemPrefab, Vector3.zero, Quaternion.identity);

                    newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                    newGUIText.m_offset.y = -150;

                    challengeButtons.Add((blindGUIButton)newGUIText.gameObject.GetComponentInChildren(typeof(blindGUIButton)));
                    challengeButtons[i].m_buttonClickDelegate = ChallengeClick;

                    // Rows below the unlocked count show titles. A fastestTime of 999999 marks a
                    // challenge not yet finished.
                    if (i < UnlockControl.GetUnlockedChallenges())
                    {
                        newGUIText.m_text = (i+1) + ". " + ChallengeControl.allChallenges[i].title;

                        if (ChallengeControl.allChallenges[i].fastestTime == 999999)
                        {
                            newGUIText.m_fontColor = incompleteChallengeColor;
                        } else {
                            challengesCompleted++;

                            // Exactly 20 finished challenges adds one prize row after the list.
                            if (challengesCompleted == 20)
                            {
                                plus = 1;
                            }
                        }

                        if (ChallengeControl.selectedChallenge == ChallengeControl.allChallenges[i])
                        {
                            MenuControllerControl.selectedButton = i;
                        }
                    }
                    else
                    {
                        if (i < ChallengeControl.allChallenges.Count)
                        {
                            newGUIText.m_text = (i+1) + ". ???";
                            newGUIText.m_fontColor = unavailableChallengeColor;
                        }
                        else
                        {
                            // The prize row shows a random one of these labels with a fixed "21."
                            // number, and is tagged z 777 for ChallengeClick.
                            String[] consolationValues = new String[]{"Something Else", "A Sizeable Bonus", "A Special Prize",
                                "A Present Just For You", "An Extra Surprise"};

                            newGUIText.m_text = "21. " + consolationValues[UnityEngine.Random.Range(0, consolationValues.Length)];
                            newGUIText.m_fontColor = incompleteOperationColor;

                            challengeButtons[i].z = 777;
                        }
                    }

                    buttonTexts[i] = newGUIText;
                    buttonTextStrings[i] = newGUIText.m_text;

                    MenuControllerControl.AddButton(challengeButtons[i]);

                    newSubMenuItem.Apply();
                    subMenuItems.Add(newSubMenuItem);
                }

                ((blindGUILayer)subMenuLayer.GetComponent(typeof(blindGUILayer))).UpdateLayout();
            }
            else
            {
                // Runs every frame, so the heading follows alternateChallenges at once.
                if (alternateChallenges && !AlphaVersionControl.alphaVersion)
                {
                    ((blindGUIText)subMenuItems[0].gameObject.GetComponent(typeof(blindGUIText))).m_text = "Challenges:  The B-Sides";
                }
                else
                {
                    ((blindGUIText)subMenuItems[0].gameObject.GetComponent(typeof(blindGUIText))).m_text = "Challenges";
                }
            }
        }
        else if (menuState == "custom")
        {
            // Copies the widget state into the static values every custom frame, so a reload or a
            // launch sees the latest settings.
            customTitleValue = titleBox.m_text;
            enemySelectText.m_text = "SELECT ENEMIES (" + customEnemyValue.Length + ")";
            itemSelectText.m_text = "SELECT ITEMS (" + customItemValue.Length + ")";
            infiniteChargeValue = infiniteChargeBox.m_pushed;
            infiniteSprintValue = infiniteSprintBox.m_pushed;
            infiniteScanValue = infiniteScannerBox.m_pushed;

            if (!pickerOpen)
            {
                // The overlay timer rises only while no picker is open. The fade-out below runs
                // whenever the state is not custom or a picker is open.
                customLevelTimer += Time.deltaTime;
            }

            // While a picker is open the rows are not rebuilt. Once it closes and the list is
            // empty, the whole custom menu is built again.
            if (subMenuItems.Count == 0 && !pickerOpen)
            {
                // Setup custom level menu

                MenuControllerControl.AddButton(enemySelectButton);
                MenuControllerControl.AddButton(itemSelectButton);
                MenuControllerControl.AddButton(infiniteChargeBox);
                MenuControllerControl.AddButton(infiniteSprintBox);
                MenuControllerControl.AddButton(infiniteScannerBox);

                enemySelectButton.m_buttonClickDelegate = PickerClick;
                itemSelectButton.m_buttonClickDelegate = PickerClick;

                // Setup sliders.... ugh

                // Level width
                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "slider";
                newSubMenuItem.gameObject = (GameObject)Instantiate(sliderSubItemPrefab, Vector3.zero, Quaternion.identity);

                newSubMenuItem.Apply();
                
                newSlider = new CustomSlider();
                newSlider.mySubItem = newSubMenuItem;
                newSlider.Setup();
                newSlider.name = "width";
                // Room size from 10 to 50 in whole steps, used as the level width and height at
                // launch.
                newSlider.minValue = 10;
                newSlider.maxValue = 50;
                newSlider.forceInteger = true;
                newGUIText = newSlider.titleDisplay;
                newGUIText.m_text = "Room width";
                newGUIText.m_offset.y = -150;
                newSlider.handle.m_buttonClickDelegate = SliderClickDelegate;
                
                subMenuItems.Add(newSubMenuItem);
                sliders.Add(newSlider);

                MenuControllerControl.AddButton(newSlider.barDisplay);

                // Level height
                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "slider";
                newSubMenuItem.gameObject = (GameObject)Instantiate(sliderSubItemPrefab, Vector3.zero, Quaternion.identity);

                newSubMenuItem.Apply();
                
                newSlider = new CustomSlider();
                newSlider.mySubItem = newSubMenuItem;
                newSlider.Setup();
                newSlider.name = "height";
                newSlider.minValue = 10;
                newSlider.maxValue = 50;
                newSlider.forceInteger = true;
                newGUIText = newSlider.titleDisplay;
                newGUIText.m_text = "Room length";
                newGUIText.m_offset.y = -150;
                newSlider.handle.m_buttonClickDelegate = SliderClickDelegate;
                
                subMenuItems.Add(newSubMenuItem);
                sliders.Add(newSlider);

                MenuControllerControl.AddButton(newSlider.barDisplay);

                // Objective mode
                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "slider";
                newSubMenuItem.gameObject = (GameObject)Instantiate(sliderSubItemPrefab, Vector3.zero, Quaternion.identity);

                newSubMenuItem.Apply();
                
                newSlider = new CustomSlider();
                newSlider.mySubItem = newSubMenuItem;
                newSlider.Setup();
                newSlider.name = "objective";
                newSlider.minValue = 0;
                newSlider.maxValue = 2;
                newSlider.forceInteger = true;
                newGUIText = newSlider.titleDisplay;
                newGUIText.m_text = "Objective";
                newGUIText.m_offset.y = -150;
                newSlider.handle.m_buttonClickDelegate = SliderClickDelegate;
                
                subMenuItems.Add(newSubMenuItem);
                sliders.Add(newSlider);

                MenuControllerControl.AddButton(newSlider.barDisplay);

                // Furniture
                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "slider";
                newSubMenuItem.gameObject = (GameObject)Instantiate(sliderSubItemPrefab, Vector3.zero, Quaternion.identity);

                newSubMenuItem.Apply();
                
                newSlider = new CustomSlider();
                newSlider.mySubItem = newSubMenuItem;
                newSlider.Setup();
                // Furniture is shown as 0..100% and stored as its value over 100, so 35 becomes
                // objectSpawnValue 0.35.
                newSlider.name = "objectSpawn";
                newSlider.minValue = 0;
                newSlider.maxValue = 100;
                newSlider.forceInteger = true;
                newSlider.percentage = true;
                newGUIText = newSlider.titleDisplay;
                newGUIText.m_text = "Furniture";
                newGUIText.m_offset.y = -150;
                newSlider.handle.m_buttonClickDelegate = SliderClickDelegate;
                
                subMenuItems.Add(newSubMenuItem);
                sliders.Add(newSlider);

                MenuControllerControl.AddButton(newSlider.barDisplay);

                // Wall spawn
                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "slider";
                newSubMenuItem.gameObject = (GameObject)Instantiate(sliderSubItemPrefab, Vector3.zero, Quaternion.identity);

                newSubMenuItem.Apply();
                
                newSlider = new CustomSlider();
                newSlider.mySubItem = newSubMenuItem;
                newSlider.Setup();
                newSlider.name = "wallMultiplier";
                // Walls run from -1 to 15, and the multiplier flag shows -1 as "Auto".
                newSlider.minValue = -1;
                newSlider.maxValue = 15;
                newSlider.multiplier = true;
                newSlider.forceInteger = true;
                newSlider.percentage = false;
                newGUIText = newSlider.titleDisplay;
                newGUIText.m_text = "Walls";
                newGUIText.m_offset.y = -150;
                newSlider.handle.m_buttonClickDelegate = SliderClickDelegate;
                
                subMenuItems.Add(newSubMenuItem);
                sliders.Add(newSlider);

                MenuControllerControl.AddButton(newSlider.barDisplay);

                // Starting Health
                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "slider";
                newSubMenuItem.gameObject = (GameObject)Instantiate(sliderSubItemPrefab, Vector3.zero, Quaternion.identity);

                newSubMenuItem.Apply();
                
                newSlider = new CustomSlider();
                newSlider.mySubItem = newSubMenuItem;
                newSlider.Setup();
                newSlider.name = "health";
                newSlider.minValue = 0;
                newSlider.maxValue = 200;
                newSlider.forceInteger = true;
                newSlider.percentage = true;
                newGUIText = newSlider.titleDisplay;
                newGUIText.m_text = "Starting Health";
                newGUIText.m_offset.y = -150;
                newSlider.handle.m_buttonClickDelegate = SliderClickDelegate;
                
                subMenuItems.Add(newSubMenuItem);
                sliders.Add(newSlider);

                MenuControllerControl.AddButton(newSlider.barDisplay);

                // Inventory Size
                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "slider";
                newSubMenuItem.gameObject = (GameObject)Instantiate(sliderSubItemPrefab, Vector3.zero, Quaternion.identity);

                newSubMenuItem.Apply();
                
                newSlider = new CustomSlider();
                newSlider.mySubItem = newSubMenuItem;
                newSlider.Setup();
                // Inventory size from 0 to 5, copied as is into inventorySlots.
                newSlider.name = "inventorySlots";
                newSlider.minValue = 0;
                newSlider.maxValue = 5;
                newSlider.forceInteger = true;
                newSlider.percentage = false;
                newGUIText = newSlider.titleDisplay;
                newGUIText.m_text = "Inventory Size";
                newGUIText.m_offset.y = -150;
                newSlider.handle.m_buttonClickDelegate = SliderClickDelegate;
                
                subMenuItems.Add(newSubMenuItem);
                sliders.Add(newSlider);

                MenuControllerControl.AddButton(newSlider.barDisplay);

                // Burglary goal
                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "slider";
                newSubMenuItem.gameObject = (GameObject)Instantiate(sliderSubItemPrefab, Vector3.zero, Quaternion.identity);

                newSubMenuItem.Apply();
                
                newSlider = new CustomSlider();
                newSlider.mySubItem = newSubMenuItem;
                newSlider.Setup();
                newSlider.name = "burglary";
                newSlider.minValue = 0;
                newSlider.maxValue = 100;
                newSlider.forceInteger = true;
                newSlider.percentage = true;
                newGUIText = newSlider.titleDisplay;
                newGUIText.m_text = "Burglary Goal";
                newGUIText.m_offset.y = -150;
                newSlider.handle.m_buttonClickDelegate = SliderClickDelegate;
                
                subMenuItems.Add(newSubMenuItem);
                sliders.Add(newSlider);

                MenuControllerControl.AddButton(newSlider.barDisplay);

                // Health Packs
                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "slider";
                newSubMenuItem.gameObject = (GameObject)Instantiate(sliderSubItemPrefab, Vector3.zero, Quaternion.identity);

                newSubMenuItem.Apply();
                
                newSlider = new CustomSlider();
                newSlider.mySubItem = newSubMenuItem;
                newSlider.Setup();
                newSlider.name = "healthPacks";
                newSlider.minValue = 0;
                // Health packs from 0 to 7 in whole steps.
                newSlider.maxValue = 7;
                newSlider.forceInteger = true;
                newGUIText = newSlider.titleDisplay;
                newGUIText.m_text = "Health Packs";
                newGUIText.m_offset.y = -150;
                newSlider.handle.m_buttonClickDelegate = SliderClickDelegate;
                
                subMenuItems.Add(newSubMenuItem);
                sliders.Add(newSlider);

                MenuControllerControl.AddButton(newSlider.barDisplay);

                //////////////////////

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "button";
                newSubMenuItem.gameObject = (GameObject)Instantiate(buttonSubItemPrefab, Vector3.zero, Quaternion.identity);
                // This replaces goButton, so the last submenu built decides which object
                // SubClickDelegate treats as Go.
                newGUIButton = goButton = (blindGUIButton)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIButton));
                newGUIButton.m_offset.y = -150;
                newGUIButton.m_buttonClickDelegate = SubClickDelegate;

                MenuControllerControl.AddButton(newGUIButton);

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                ((blindGUILayer)subMenuLayer.GetComponent(typeof(blindGUILayer))).UpdateLayout();

                // Update sliders

                SetupSliders();
            }
        }
        else if (menuState == "credits")
        {
            if (subMenuItems.Count == 0)
            {
                // Setup credits submenu

                newSubMenuItem = new SubMenuItem();
                // Credit rows are all title or text prefabs. m_scale makes the lines smaller (0.6,
                // 0.4, 0.5, 0.65), and the blank rows act as spacers. These rows hold no buttons.
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_text = String.Empty;
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_text = "A game by Robin Vale";
                newGUIText.m_scale = 0.6f;
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_text = "With audio by Morgan Hale";
                newGUIText.m_scale = 0.6f;
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "text";
                newSubMenuItem.gameObject = (GameObject)Instantiate(textSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_text = String.Empty;
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "text";
                newSubMenuItem.gameObject = (GameObject)Instantiate(textSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_text = String.Empty;
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                //////////////////////

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_scale = 0.6f;
                newGUIText.m_text = "Voices";
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_scale = 0.4f;
                newGUIText.m_text = "Taylor Brook (The Villain)";
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_scale = 0.4f;
                newGUIText.m_text = "Casey Stone (The Designer)";
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_scale = 0.4f;
                newGUIText.m_text = "Jamie Ford (The Reviewer)";
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_scale = 0.4f;
                newGUIText.m_text = "Riley Grant (The Manager)";
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_scale = 0.4f;
                newGUIText.m_text = String.Empty;
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_scale = 0.4f;
                newGUIText.m_text = "with Skyler Dunn (CRTs), Parker Lane (R&D),";
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_scale = 0.4f;
                newGUIText.m_text = "and Drew Walsh (Elevators)";
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                //////////////////////

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "text";
                newSubMenuItem.gameObject = (GameObject)Instantiate(textSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_text = String.Empty;
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "text";
                newSubMenuItem.gameObject = (GameObject)Instantiate(textSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_text = String.Empty;
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                //////////////////////

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_scale = 0.65f;
                newGUIText.m_text = "Special Thanks";
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_scale = 0.5f;
                newGUIText.m_text = "Example Publishing";
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_scale = 0.5f;
                newGUIText.m_text = "Unity3D";
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                newSubMenuItem = new SubMenuItem();
                newSubMenuItem.type = "title";
                newSubMenuItem.gameObject = (GameObject)Instantiate(titleSubItemPrefab, Vector3.zero, Quaternion.identity);
                newGUIText = (blindGUIText)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIText));
                newGUIText.m_scale = 0.5f;
                newGUIText.m_text = "Example Studio";
                newGUIText.m_offset.y = -150;

                newSubMenuItem.Apply();
                subMenuItems.Add(newSubMenuItem);

                ((blindGUILayer)subMenuLayer.GetComponent(typeof(blindGUILayer))).UpdateLayout();
            }
        }

        bool foundSlider;

        if (subMenuItems.Count > 0)
        {
            // Returning to main or opening a picker sends every current row to oldSubMenuItems and
            // empties sliders, so slider handling stops at once.
            if (menuState == "main" || pickerOpen)
            {
                // Transitions all old items into oldSubMenuItems

                sliders = new List<CustomSlider>();

                for (i = 0; i < subMenuItems.Count; i++)
                {
                    newSubMenuItem = subMenuItems[i];

                    oldSubMenuItems.Add(newSubMenuItem);
                    // RemoveAt moves the next row into slot i, and i-- keeps the loop on it until
                    // the list is empty.
                    subMenuItems.RemoveAt(i);

                    i--;
                }
            }
            else
            {
                // Animate all new items coming in

                for (i = 0; i < subMenuItems.Count; i++)
                {
                    newSubMenuItem = subMenuItems[i];
                    newParent = (blindGUIParentElement)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIParentElement));

                    if (menuState != "challenges")
                    {
                        // Challenge rows enter 1.5 times faster, because the list is long.
                        newSubMenuItem.enterTimer += Time.deltaTime * menuTimeScale;
                    }
                    else
                    {
                        newSubMenuItem.enterTimer += Time.deltaTime *1.5f * menuTimeScale;
                    }

                    // Each row starts 0.2 later than the one before and eases over 1.5 scaled
                    // seconds.
                    x = menuAnimationCurve.Evaluate((newSubMenuItem.enterTimer - 0.2f*i)/1.5f);

                    if (menuState != "challenges" && menuState != "operations")
                    {
                        // Rows are spaced 55 apart, with the first on top. Seven campaign rows end
                        // at 385 for the first and 55 for the last.
                        newParent.m_offset.y = -150 + (150 + subMenuItems.Count * 55 - i * 55) * x;
                    }
                    else
                    {
                        // Long lists use a spacing of 35, the spacing the popup position is
                        // computed from.
                        newParent.m_offset.y = -150 + (150 + subMenuItems.Count * 35 - i * 35) * x;

                        if (cChallengePopup != null)
                        {
                            newGUIButton = (blindGUIButton)newSubMenuItem.gameObject.GetComponentInChildren(typeof(blindGUIButton));

                            if (newGUIButton != null)
                            {
                                // A row between the popup's y and 320 above it is covered. Nine
                                // rows fit there (9*35 is 315 plus the 15 offset), matching the
                                // rows the click handlers leave out of navigation.
                                if (newParent.m_offset.y > cChallengePopup.myPosition)
                                {
                                    if (newParent.m_offset.y < cChallengePopup.myPosition + 320)
                                    {
                                        // This button was covered by the popup, so we need to disable it (scooch it up) completely

                                        newGUIButton.m_enabled = false;
                                        // Moving the covered row's button off to -1200 keeps it
                                        // from being seen or clicked behind the popup.
                                        newGUIButton.m_offset.y = -1200;
                                    }
                                    else
                                    {
                                        newGUIButton.m_enabled = true;
                                        newGUIButton.m_offset.y = 5; // Hard coding this is a little embarassing
                                    }
                                }
                                else
                                {
                                    newGUIButton.m_enabled = true;
                                    newGUIButton.m_offset.y = 5; // Hard coding this is a little embarassing
                                }
                            }
                        }
                        else
                        {
                            // With no popup every row button is enabled and put back at its normal
                            // offset.
                            newGUIButton = (blindGUIButton)newSubMenuItem.gameObject.GetComponentInChildren(typeof(blindGUIButton));

                            if (newGUIButton != null)
                            {
                                newGUIButton.m_enabled = true;
                                newGUIButton.m_offset.y = 5; // Hard coding this is a little embarassing
                            }
                        }
                    }
                }
            }
        }

        // Animate our custom level overlay

        if (menuState != "custom" || pickerOpen)
        {
            // Counts down in plain Time.deltaTime, not menuTimeScale, so the overlay fades in one
            // real second.
            customLevelTimer -= Time.deltaTime;
        }
        
        if (customLevelTimer > 1) { customLevelTimer = 1; }
        if (customLevelTimer < 0) { customLevelTimer = 0; }

        x = customLevelTimer;
        // Smoothstep of the clamped timer: 0.25 gives about 0.156 alpha and 0.5 gives 0.5.
        x = (3 * x * x) - (2*x*x*x);
        customLevelLayer.m_alpha = x;

        // Remove old submenus

        if (oldSubMenuItems.Count > 0)
        {
            for (i = 0; i < oldSubMenuItems.Count; i++)
            {
                newSubMenuItem = oldSubMenuItems[i];
                newParent = (blindGUIParentElement)newSubMenuItem.gameObject.GetComponent(typeof(blindGUIParentElement));
                // The exit delay grows with the row's height, y*0.0015. A row at y 300 starts 0.45
                // after a row at 0, and each row takes 2 scaled seconds to cross.
                newSubMenuItem.exitTimer += Time.deltaTime * menuTimeScale;

                x = 1f - menuAnimationCurve.Evaluate(1f-((newSubMenuItem.exitTimer - newParent.m_offset.y*0.0015f)/2f));
                
                // x goes from 0 to 1, so the row moves up to one full 1920 width off to the left.
                newParent.m_offset.x = -1920 * x;

                // Annoying hack

                if (newSubMenuItem.type == "slider")
                {
                    // Slider rows get an extra 30 to the left.
                    newParent.m_offset.x = newParent.m_offset.x - 30;
                }

                // Four seconds covers the longest delay plus the 2-second slide, after which the
                // object is destroyed and removed.
                if (newSubMenuItem.exitTimer > 4)
                {
                    // Delete this object; it's offscreen

                    Destroy(newSubMenuItem.gameObject);
                    oldSubMenuItems.RemoveAt(i);
                    i--;
                }
            }
        }

        // Sliders

        CustomSlider slider;

        // The mouse path skips the search and counts as found. Only the keyboard path can miss.
        foundSlider = true;

        // Runs for a mouse drag in progress or for a keyboard nudge. A nudge wins when both are
        // present, because nudgePower is checked first.
        if (dragTarget != null || MenuControllerControl.nudgePower != 0)
        {
            newGUIButton = null;
            slider = null;
            float dragAmount = 0;

            if (MenuControllerControl.nudgePower == 0)
            {
                // The player is dragging this slider using the mouse

                newGUIButton = dragTarget;
                slider = dragSlider;

                // Screen pixels are scaled to a 1920-wide layout and then by 1.3. On a
                // 960-pixel-wide screen a 50-pixel move gives 130 units.
                dragAmount = (Input.mousePosition.x - dragStart) * (1920f/Screen.width) * 1.3f;
                newGUIButton.m_offset.x = dragOffsetStart + dragAmount;
            }
            else
            {
                // The player is using the keyboard to do this

                foundSlider = false;

                // Let's find this slider

                for (i = 0; i < sliders.Count; i++)
                {
                    // Finds the slider whose handle is MenuControllerControl.nudgeTarget. Other
                    // nudged widgets leave foundSlider false, and nothing changes here.
                    if (sliders[i].handle == MenuControllerControl.nudgeTarget)
                    {
                        slider = sliders[i];
                        foundSlider = true;
                        break;
                    }
                }

                if (foundSlider)
                {
                    newGUIButton = MenuControllerControl.nudgeTarget;

                    // 120 units per second at a nudgePower of 1. The "game" scene uses
                    // GodControl.realDeltaTime instead of Time.deltaTime.
                    dragAmount = MenuControllerControl.nudgePower * 120;

                    if (Application.loadedLevelName == "game")
                    {
                        dragAmount *= GodControl.realDeltaTime;
                    }
                    else
                    {
                        dragAmount *= Time.deltaTime;
                    }

                    newGUIButton.m_offset.x = newGUIButton.m_offset.x + dragAmount;
                }
            }

            if (foundSlider)
            {
                string prevValue = slider.valueDisplay.m_text;

                // The handle is held on the bar and mapped to min..max. An offset of 60 gives 0.7,
                // which is 38 on a 10..50 slider.
                if (newGUIButton.m_offset.x < -150) { newGUIButton.m_offset.x = -150; }
                if (newGUIButton.m_offset.x > 150) { newGUIButton.m_offset.x = 150; }

                x = (newGUIButton.m_offset.x + 150)/300;
                slider.currentValue = Mathf.Lerp(slider.minValue, slider.maxValue, x);

                string dString = null;

                if (slider.forceInteger)
                {
                    slider.currentValue = Mathf.Round(slider.currentValue);
                    dString = slider.currentValue + String.Empty;
                }
                else
                {
                    dString = (Mathf.Round(slider.currentValue * 100)/100f) + String.Empty;
                }

                if (slider.percentage)
                {
                    dString += "%";
                }

                if (slider.multiplier && dString == "-1")
                {
                    dString = "Auto";
                }

                slider.valueDisplay.m_text = dString;

                // The slider's name picks the static value to write. Percentage sliders store
                // value over 100, so burglary 75 becomes 0.75.
                if (slider.name == "width")
                {
                    widthValue = (int)slider.currentValue;
                }
                else if (slider.name == "height")
                {
                    heightValue = (int)slider.currentValue;
                }
                else if (slider.name == "enemies")
                {
                    enemiesValue = (int)slider.currentValue;
                }
                else if (slider.name == "burglary")
                {
                    burglaryValue = slider.currentValue/100;
                }
                else if (slider.name == "objectSpawn")
                {
                    objectSpawnValue = slider.currentValue/100;
                }
                else if (slider.name == "wallMultiplier")
                {
                    wallsValue = (int)slider.currentValue;
                }
                else if (slider.name == "targetGadgets")
                {
                    targetGadgets = (int)slider.currentValue;
                }
                else if (slider.name == "difficulty")
                {
                    difficultyValue = slider.currentValue/100;

                    // The difficulty display becomes a name, such as 50% giving 0.5, index 3
                    // (floor of 3.57), the fourth name of the set.
                    if (difficultyNames.Length > 0)
                    {
                        slider.valueDisplay.m_text = difficultyNames[(int)Mathf.Floor(difficultyValue/0.14f)];
                        oldDifficulty = slider.valueDisplay.m_text;
                    }
                }
                else if (slider.name == "objective")
                {
                    if (slider.currentValue == 0)
                    {
                        slider.valueDisplay.m_text = "None";
                    }
                    else if (slider.currentValue == 1)
                    {
                        slider.valueDisplay.m_text = "Sequence";
                    }
                    else if (slider.currentValue == 2)
                    {
                        slider.valueDisplay.m_text = "Tag";
                    }

                    objectiveValue = (int)slider.currentValue;
                }
                else if (slider.name == "health")
                {
                    healthValue = (int)slider.currentValue;
                }
                else if (slider.name == "inventorySlots")
                {
                    inventoryValue = (int)slider.currentValue;
                }
                else if (slider.name == "healthPacks")
                {
                    healthPacksValue = (int)slider.currentValue;
                }

                // Ticks only when the shown text changes and the sound is not already playing, so
                // a smooth drag does not retrigger it every frame.
                if (slider.valueDisplay.m_text != prevValue &&
                !sliderTickSound.isPlaying)
                {
                    sliderTickSound.Play();
                }
            }  
        }

        if (dragTarget != null)
        {
            // Ends the drag on release of the left button. A keyboard nudge has no drag target and
            // is not affected.
            if (Input.GetMouseButtonUp(0))
            {
                dragTarget = null;
            }
        }
    }
}
