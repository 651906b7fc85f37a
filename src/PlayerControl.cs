/*
 * Controls the player character in the scene named "game". Awake sets starting health, inventory
 * slots and gadgets according to LevelControl.gameType and whether gear carries over from the
 * previous floor. FixedUpdate turns camera-relative stick input into rigidbody velocity and
 * settles pending digs. Update handles spawning from the elevator, crouching, eating nearby tiles,
 * gadget selection, use and discard, armor and freebie handling of damage, and the smoothed
 * graphic that trails the physics body. Much of the state is static so other game code can read it
 * between floors. Eating and digging run in short countdown windows in which OnCollisionStay
 * collects touched tiles, with sphere casts as a fallback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// Selects the flash colour Update blends into the chassis lights while lightTimer runs:
    /// "steal" after eating, "item" after a pickup and "error" for the error colour. Any other
    /// value blends toward a transparent black Color.
    /// </summary>
    public static string lightMode = "steal";
    public static string currentItemHint = "";
    public CameraControl cameraScript;
    /// <summary>
    /// Outside the campaign, startingHealth and maxHealth apply directly. In the campaign, Awake
    /// blends each toward its hard counterpart according to the starting difficulty.
    /// </summary>
    public float startingHealth;
    public float hardStartingHealth;
    public float maxHealth;
    public float hardMaxHealth;
    public GameObject trapPrefab;
    public GameObject teleportPrefab;
    public GameObject pieTimerPrefab;
    public GameObject bombPrefab;
    public ParticleSystem teleportFromEffect;
    public ParticleSystem teleportToEffect;
    public ParticleSystem sprintEffect;
    public blindGUILayer hudLayer;
    /// <summary>
    /// Velocity of the drawn body, which trails the physics body. FixedUpdate kicks it opposite to
    /// each acceleration and springs it back toward transform.position, and Update adds it into
    /// characterArtPosition.
    /// </summary>
    public static Vector3 characterArtVelocity;
    /// <summary>
    /// Per-physics-step velocity additions: accel for walking, sprintAccel while sprinting or in
    /// teleport+ mode, and spawnAccel before spawning. damping then scales the horizontal speed
    /// every step.
    /// </summary>
    public float accel;
    public float sprintAccel;
    public float spawnAccel;
    public float crouchSpeedMultiplier;
    public float damping;
    public float crouchSmooth;
    public float tiltSmooth;
    public float rollMult;
    public float tiltMult;
    public Transform heroGraphic;
    /// <summary>
    /// Hidden in Awake and on death, and shown when the player spawns from the elevator. The
    /// renderers also switch between the standard and invisible materials.
    /// </summary>
    public Renderer[] renderers;
    public Renderer[] lights;
    public Transform rollyBall;
    public Transform armature;
    public float globalChargeSpeed;
    public float stealChargeTime;
    /// <summary>
    /// Durations in seconds. invisibleTime and sprintTime fill the invisibility and sprint timers,
    /// dropGadgetTime is how long DropGadget must be held to discard, and bleedOutTime only seeds
    /// bleedOutTimer in Awake.
    /// </summary>
    public float invisibleTime;
    public float sprintTime;
    public float dropGadgetTime;
    /// <summary>
    /// Distance in tiles of a normal teleport at full stick input; partial input scales it down in
    /// the aim code near the end of Update.
    /// </summary>
    public float teleportDistance;
    public float bleedOutTime;
    public Material invisibleMaterial;
    public Material standardMaterial;
    public Material permawallMaterial;
    public Material lightMaterial;
    public Material highlightMaterial;
    public Texture normalTexture;
    public Texture darkenedTexture;
    public Texture mashySmashyTexture;
    public Color highlightColor;
    public Color mashySmashyHighlightColor;
    public CapsuleCollider myCollider;
    /// <summary>
    /// Aim marker for the normal teleport. Awake unparents it so it can be placed in world space
    /// over the target tile.
    /// </summary>
    public GameObject teleportX;
    /// <summary>
    /// Shape the small random wobble of the drawn body. brownianForce is the random kick per
    /// physics step, brownianCenterForce pulls the offset back to zero, brownianDamp shrinks the
    /// wobble velocity each step, and brownianTilt feeds the offset into the armature lean.
    /// </summary>
    public float brownianForce;
    public float brownianDamp;
    public float brownianCenterForce;
    public float brownianTilt;
    /// <summary>
    /// Loaded from Resources by the first Awake only; being static, they stay loaded for later
    /// instances.
    /// </summary>
    public static GameObject tagLinePrefab;
    public static GameObject teleportBlockedPrefab;
    public static GameObject invisiblePoofPrefab;
    public static GameObject deathEffect;
    public float inventorySlotSize;
    /// <summary>
    /// normalChargeColor is the resting colour of the gadget charge text. chargingChargeColor is
    /// applied the moment food arrives and fades back at chargeColorSmooth per second.
    /// </summary>
    public Color normalChargeColor;
    public Color chargingChargeColor;
    /// <summary>
    /// Written into lightMaterial every frame: off by default, done while blinking the
    /// level-complete signal, and the steal, error or item colour during a flash.
    /// </summary>
    public Color lightsOffColor;
    public Color lightsDoneColor;
    public Color lightsStealingColor;
    public Color lightsErrorColor;
    public Color lightsItemColor;
    /// <summary>
    /// Sampled with the looping lightTicker to make the done blink, and with lightTimer to hold a
    /// flash at full colour. In both uses a value above 1 means fully on.
    /// </summary>
    public AnimationCurve doneLightCurve;
    public float chargeColorSmooth;
    /// <summary>
    /// Rate per second at which the player is eased toward the spawn point while riding the
    /// elevator.
    /// </summary>
    public float elevatorSmooth;

    //sounds
    public AudioHighPassFilter teleportAudioFilter;
    /// <summary>
    /// Enabled in Update while invisible but not teleporting, or while the elevator arrives. The
    /// high-pass filter above is enabled only during teleport+.
    /// </summary>
    public AudioLowPassFilter invisibleAudioFilter;
    public AudioChorusFilter spawnAudioFilter;
    /// <summary>
    /// Update picks one at random for each food delivery and raises its volume and pitch with the
    /// amount of food.
    /// </summary>
    public AudioSource[] eatSounds;
    public AudioSource crouchDownSound;
    public AudioSource crouchUpSound;
    public AudioSource blockSpawnSound;
    public AudioSource blockMisfireSound;
    public AudioSource digSound;
    public AudioSource freebieActivateSound;
    public AudioSource invisibleActivateSound;
    public AudioSource invisibleDeactivateSound;
    public AudioSource invisibleLoopSound;
    public AudioSource invisiblePlusActivateSound;
    public AudioSource sprintActivateSound;
    public AudioSource sprintDeactivateSound;
    public AudioSource sprintPlusActivateSound;
    public AudioSource stunDeploySound;
    public AudioSource taggerMisfireSound;
    public AudioSource taggerTagSound;
    public AudioSource teleportBlinkSound;
    public AudioSource teleportLoopSound;
    public AudioSource teleportMisfireSound;
    public AudioSource teleportPlusActivateSound;
    public AudioSource teleportPlusDeactivateSound;
    /// <summary>
    /// Starts when a discard hold begins and is kept at full volume while the button is held. Once
    /// the button is released, Update lerps its volume toward zero by Time.deltaTime each frame.
    /// </summary>
    public AudioSource discardChargeSound;
    public AudioSource discardItemSound;

    public GUIStyle healthStyle;
    public GUIStyle inventoryStyle;
    public GUIStyle gadgetStyle;
    public GUIStyle selectedGadgetStyle;
    public GUIStyle gadgetChargesStyle;
    public GUIStyle bleedOutTimerStyle;
    public GUIStyle tooltipStyle;
    public GUIStyle discardStyle;
    /// <summary>
    /// Found by the God tag in Awake. It supplies burglaryGoal, block placement, holograms and the
    /// cheat panel's unlocked item list.
    /// </summary>
    private GodControl godScript;
    /// <summary>
    /// Wobble offset and velocity of the drawn body; x holds world x and y holds world z.
    /// </summary>
    private Vector2 brownianOffset;
    private Vector2 brownianVelocity;
    /// <summary>
    /// Target tile of the normal teleport. It is recomputed near the end of each Update while a
    /// teleport is selected, so a UseGadget press acts on the previous frame's value. canTeleport
    /// records whether that tile is allowed.
    /// </summary>
    private Vector2 teleportTile = Vector2.zero;
    private bool canTeleport;
    private Vector2 iconPosition;
    private float startRollTimer;
    /// <summary>
    /// Real seconds DropGadget has been held. It is set to -1 after a discard, so a continued hold
    /// needs one extra second before counting toward the next discard.
    /// </summary>
    private float dropGadgetTimer;
    /// <summary>
    /// Seconds since the last rejected press. Spawning, leaving still invisibility and confirming
    /// teleport+ each need more than 0.75, and a press that comes too early resets it to 0.
    /// </summary>
    private float spamProtectTimer;
    /// <summary>
    /// Counts down Update frames in the two-frame eat window. While it is above 0, OnCollisionStay
    /// collects touched obstacle tiles.
    /// </summary>
    private int stealing;
    /// <summary>
    /// Counts down physics steps after a dig gadget is used. While it is above 0, OnCollisionStay
    /// digs touched permawalls; when it reaches 0, FixedUpdate settles the charge.
    /// </summary>
    private int digging;
    /// <summary>
    /// Number of tiles found through collisions in the current eat or dig window. A non-zero count
    /// skips the sphere-cast fallbacks.
    /// </summary>
    private int newObstaclesStolen;
    private int newPermawallsStolen;
    /// <summary>
    /// Where teleport+ began. Effects are spawned from here on confirming, and a freebie teleport
    /// is kept within 3.5 units of it.
    /// </summary>
    private Vector3 startTeleportPosition;
    /// <summary>
    /// Health at the end of the previous Update. Any drop below it is treated as incoming damage
    /// and reduced by armor.
    /// </summary>
    private float oldHealth;
    /// <summary>
    /// World position of the drawn body, kept apart from the physics transform. heroGraphic is
    /// unparented in Awake so it can follow this position.
    /// </summary>
    private Vector3 characterArtPosition;
    public static int scanners;
    [HideInInspector]
    public float stealTimer;
    private float standUpTimer;
    /// <summary>
    /// Horizontal position of the transform in Awake (y holds z). The player is moved there when
    /// spawning.
    /// </summary>
    private Vector2 startingPosition;
    /// <summary>
    /// Set when a UseGadget press has already been used to end invisibility or confirm teleport+,
    /// so the gadget-use block later in the same Update ignores that press. Cleared at the very end
    /// of Update.
    /// </summary>
    private bool cancelItems;
    private Collision collisionInfo;
    private float totalMovement;
    /// <summary>
    /// Point that trails the player by at most 0.5 units; movementDirection points from it to the
    /// player.
    /// </summary>
    private Vector2 movementDragger;
    /// <summary>
    /// Makes the spawn tile be cleared only once, on the first frame the elevator platform is at 0.
    /// </summary>
    private bool setElevatorTile;
    /// <summary>
    /// Whether the pending dig came from dig+, which credits twice the food per wall.
    /// </summary>
    private bool digPlus;
    /// <summary>
    /// Flash strength, counting from 1 down to 0 over half a second. Its square is the blend weight
    /// toward the flash colour.
    /// </summary>
    private float lightTimer;
    /// <summary>
    /// Looping phase between 0 and 1 that drives the done blink.
    /// </summary>
    private float lightTicker;
    /// <summary>
    /// Number of mandatory gadgets placed as blocks this level. Any non-zero value keeps the done
    /// lights off.
    /// </summary>
    public static int droppedMandatories = 0;
    /// <summary>
    /// Tags made since teleport+ began. While teleporting, tagging stops once this reaches 5.
    /// </summary>
    private int teleTags;
    /// <summary>
    /// Whether Steal was pressed or held during the current window. Only then are the collected
    /// tiles eaten rather than just highlighted.
    /// </summary>
    private bool hitSteal;
    /// <summary>
    /// Successful digs in campaign and operation; reaching 7 unlocks an operation.
    /// </summary>
    private int digsUsed;
    /// <summary>
    /// Tile coordinates gathered in the current eat window by collisions and casts. The list may
    /// hold duplicates: objects found through them are deduplicated into grabObjects, while
    /// StealTile is called once per entry.
    /// </summary>
    private List<Vector2> grabTiles;
    private List<GameObject> grabObjects;
    /// <summary>
    /// Seconds Steal has been held. Past 0.3, a held button keeps eating and firing bombs as if it
    /// were tapped repeatedly.
    /// </summary>
    private float holdEatTimer;
    /// <summary>
    /// Seconds spent at zero health during a vacuum death; defeat is declared after 3.
    /// </summary>
    private float vacuumDeathTimer;
    /// <summary>
    /// Seconds since the last bomb; bombs need more than 0.05 between them.
    /// </summary>
    private float bombShootTimer;
    /// <summary>
    /// Bombs thrown since the last teleport+ activation; capped at 250 while teleporting.
    /// </summary>
    private int teleBombs;
    /// <summary>
    /// True while the current invisibility came from a freebie, so ending it also closes the
    /// freebie tutorial.
    /// </summary>
    private bool freebieInvisible;
    /// <summary>
    /// Vertical motion of the drawn body. groundHeight is the highest hit of four downward rays,
    /// and yPosition falls with rise under a pull of 8 units per second squared but never goes
    /// below groundHeight.
    /// </summary>
    private float groundHeight;
    private float yPosition;
    private float rise;

    /// <summary>
    /// Shared blink value; above 1 means the done lights are lit this frame.
    /// </summary>
    public static float evaluatedLightCurve;
    public static float bleedOutTimer;
    /// <summary>
    /// 0 is visible. 1 is still invisibility: it blocks movement and lasts until UseGadget cancels
    /// it. 2 is timed invisibility that allows movement.
    /// </summary>
    public static int invisibility;
    public static bool dead;
    /// <summary>
    /// True when teleport+ mode came from a freebie+ rescue, which keeps the player within 3.5
    /// units of the start.
    /// </summary>
    public static bool freebieTeleport;
    public static Hashtable gadgetTooltips;
    /// <summary>
    /// Food waiting to become gadget charge. Eating and freebie discards add to it, and Update
    /// spends all of it in one chargeGadgets call per frame and then zeroes it.
    /// </summary>
    public static float newCharge;
    /// <summary>
    /// True during teleport+ mode, whether it came from the gadget or a freebie+. Movement uses
    /// sprintAccel and eating is suspended.
    /// </summary>
    public static bool teleporting;
    /// <summary>
    /// Index into inventory. Update wraps it back into range while the inventory is non-empty;
    /// after the last gadget is discarded it can sit at -1 until a gadget is added.
    /// </summary>
    public static int selectedGadget;
    /// <summary>
    /// Capacity of the inventory; pickups beyond it are not added.
    /// </summary>
    public static int inventorySlots;
    /// <summary>
    /// Static, so it carries from floor to floor. Awake decides for each game type whether to
    /// rebuild it.
    /// </summary>
    public static List<Gadget> inventory;
    /// <summary>
    /// False while the player waits on the arriving elevator; pressing Steal sets it.
    /// </summary>
    public static bool spawned;
    public static bool crouching;
    public static bool bleedingOut;
    public static float health;
    /// <summary>
    /// Parallel lists of gadget types and charges that Awake turns into the inventory when loading
    /// is true, then empties.
    /// </summary>
    public static List<string> loadedGadgets;
    public static List<float> loadedGadgetCharges;
    public static float loadedHealth;
    public static bool loading;
    public static bool grabbingKey;
    public static bool cheatMode;
    /// <summary>
    /// Found by the PlayerHead tag. It is the origin of line-of-sight checks, tag lines and thrown
    /// bombs.
    /// </summary>
    public static Transform headLocation;
    public static bool hasTagger;
    /// <summary>
    /// Discard-hold progress for display: 1 at the moment of discard, and negative during the pause
    /// that follows.
    /// </summary>
    public static float dropGadgetTimerNormalized;

    /// <summary>
    /// Remaining sprint seconds. It drains at full rate when standing or with sprint+, at 1/2.5 of
    /// that rate when crouched with plain sprint, and not at all during still invisibility.
    /// </summary>
    public static float sprintTimer;
    public static float invisibilityTimer;
    /// <summary>
    /// Set true in Awake. It goes false once a non-boss hit lowers health across a hundredth step.
    /// </summary>
    public static bool noDamageClear;
    /// <summary>
    /// When set, the next health drop leaves noDamageClear alone and clears this flag.
    /// </summary>
    public static bool bossDamage;
    /// <summary>
    /// Unit vector from movementDragger to the player. It reflects the recent heading and keeps its
    /// value while the player stands still.
    /// </summary>
    public static Vector2 movementDirection;

    /// <summary>
    /// 0 is off. 1 is sprint, which only drains at full rate while standing. 2 is sprint+, which
    /// keeps the player crouched but at full speed.
    /// </summary>
    public static int sprint;
    //is the player using an item?
    public static bool inventoryFull;
    //the player used an item on the same frame another item was picked up
    public static bool tappingEat;
    /// <summary>
    /// While set, gadgets cannot be used, the highlight fades out, and death waits for the graphic
    /// to reach the boss's vacuum target.
    /// </summary>
    public static bool vacuumDeath;

    /// <summary>
    /// Selecting slot 0 gives the new empty list a defined index; Update's wrap logic keeps it
    /// there until gadgets are added.
    /// </summary>
    public static void MakeInventory(int slots)
    {
        inventory = new List<Gadget>();
        selectedGadget = 0;
    }

    /// <summary>
    /// Empties the inventory and cuts capacity to one slot. selectedGadget is not touched here;
    /// Update brings it back into range once a gadget is added.
    /// </summary>
    public static void RemoveInventory()
    {
        inventory = new List<Gadget>();
        inventorySlots = 1;
    }

    /// <summary>
    /// Adds a gadget by type if a slot is free and flashes the item light either way, so with a
    /// full inventory the pickup is lost but still flashes. A tagger sets hasTagger instead of
    /// showing the pickup tutorial.
    /// </summary>
    public void pickupGadget(string type)
    {
        if (type == "tagger")
        {
            hasTagger = true;
        }
        else
        {
            TutorialControl.ShowTutorial("pick up gadget", headLocation);
        }

        // Example: with 2 slots and 2 items, the new gadget is not added.
        if (inventory.Count < inventorySlots)
        {
            inventory.Add(new Gadget(type));
            TutorialControl.CloseTutorial("gadget start");
        }
        if (type == "armor")
        {
            // Armors are counted after the add, so picking up a third armor into a free slot
            // unlocks the operation. Any later pickup also unlocks it while three armors are held.
            int armors = 0;
            for (int i = 0; i < inventory.Count; i++)
            {
                if (inventory[i].type == "armor")
                {
                    armors++;
                }
            }

            if (armors >= 3)
            {
                UnlockControl.UnlockOperation("MANDATORY: Teleport / Armor");
            }
        }

        lightTimer = 1f;
        lightMode = "item";
    }

    /// <summary>
    /// Turns food into charge for every gadget. Example: juice 4, globalChargeSpeed 5, chargeSpeed
    /// 1 and one quickcharge held (qc 2) give 40 charge, or 80 for a mandatory gadget, each capped
    /// at maxCharge.
    /// </summary>
    public void chargeGadgets(float juice)
    {
        int i = 0;
        // qc starts at 1 and gains 1 for each quickcharge held, and it multiplies every gadget's
        // gain, the quickcharges' own included. Two quickcharges triple the rate.
        int qc = 1;
        for (i = 0; i < inventory.Count; i++)
        {
            if (inventory[i].type == "quickcharge")
            {
                qc += 1;
                // Shakes the quickcharge's HUD icon. This relies on
                // InterfaceControl.inventorySlots being indexed in step with inventory.
                InterfaceControl.inventorySlots[i].iconShake = 1f;
            }
        }
        for (i = 0; i < inventory.Count; i++)
        {
            if (!inventory[i].mandatory)
            {
                inventory[i].charge += juice * globalChargeSpeed * inventory[i].chargeSpeed * qc;
            }
            else
            {
                // Mandatory gadgets charge twice as fast as ordinary ones.
                inventory[i].charge += juice * globalChargeSpeed * inventory[i].chargeSpeed * qc * 2f;
            }
            // Charge never exceeds maxCharge, so surplus food is lost rather than stored.
            if (inventory[i].charge > inventory[i].maxCharge)
            {
                inventory[i].charge = inventory[i].maxCharge;
            }
        }
    }
    /// <summary>
    /// Spawns a bomb at a random point within 0.2 units of the head and hands it the player's
    /// rigidbody. Update calls it while Steal is held in mashy smashy operations.
    /// </summary>
    public void ThrowBomb(){
        BombControl nextBomb = (BombControl)((GameObject)Instantiate(bombPrefab, headLocation.position + Random.insideUnitSphere * 0.2f,Quaternion.identity)).GetComponent(typeof(BombControl));
        nextBomb.hero = rigidbody;
        TutorialControl.CloseTutorial("mashy smashy start");
    }
    /// <summary>
    /// Prepares per-level state. In the game scene it also builds the tooltip table, decides
    /// whether to reset or keep the inventory, and hides the player until spawning.
    /// </summary>
    public void Awake()
    {
        // These layer rules are global to the physics system, not limited to this object.
        Physics.IgnoreLayerCollision(15, 16);
        Physics.IgnoreLayerCollision(16, 17);
        droppedMandatories = 0;
        vacuumDeath = false;
        inventoryFull = false;
        movementDirection = Vector2.zero;
        noDamageClear = true;
        grabTiles = new List<Vector2>();
        grabObjects = new List<GameObject>();
        // The static prefabs are loaded only once; later Awakes find them non-null and skip the
        // loads.
        if (tagLinePrefab == null)
        {
            tagLinePrefab = Resources.Load("Line Connector") as GameObject;
            teleportBlockedPrefab = Resources.Load("Teleport Blocked") as GameObject;
            invisiblePoofPrefab = Resources.Load("Invisible Poof") as GameObject;
            deathEffect = Resources.Load("Hero Death") as GameObject;
        }
        // Everything below runs only in the scene named game; in other scenes Awake sets only the
        // collision rules and counters above.
        if (Application.loadedLevelName == "game")
        {
            // Shared materials are reset because Update may have swapped the texture (darkened or
            // mashy smashy) or changed the highlight on an earlier level.
            standardMaterial.mainTexture = normalTexture;
            highlightMaterial.SetColor("_Highlight", new Color(0, 0, 0, 0));
            hudLayer = (blindGUILayer)GameObject.FindWithTag("HUD").GetComponent(typeof(blindGUILayer));
            hasTagger = false;
            headLocation = GameObject.FindWithTag("PlayerHead").transform;
            characterArtVelocity = Vector3.zero;
            // Unparenting lets the graphic lag behind the physics body through
            // characterArtPosition instead of moving rigidly with it.
            heroGraphic.parent = null;
            characterArtPosition = transform.position;
            newCharge = 0;
            startRollTimer = 0;
            grabbingKey = false;
            spamProtectTimer = Mathf.Infinity;
            gadgetChargesStyle.normal.textColor = normalChargeColor;
            gadgetTooltips = new Hashtable();
            gadgetTooltips.Add("invisible", "Turns you invisible for as long as you want,\nbut you are not allowed to move.  Press\n[UseGadget] again to return to normal.");
            gadgetTooltips.Add("invisible+", "Turns you invisible for 10 seconds while\nallowing you to continue moving.");
            gadgetTooltips.Add("sprint", "Gives you a 10 second speed bonus,\nbut only if you are standing up.");
            gadgetTooltips.Add("sprint+", "Gives you a 10 second speed bonus, while\nalso keeping you crouched.");
            gadgetTooltips.Add("blocks", "Allows you to place an obstacle to hide behind.\nBlocks spawn directly above you and settle\nonto the floor once you move out of the way.");
            gadgetTooltips.Add("blocks+", "Allows you to place three obstacles to hide behind.\nBlocks spawn directly above you and settle\nonto the floor once you move out of the way.");
            gadgetTooltips.Add("teleport", "Teleports you four tiles in whatever\ndirection you are currently trying to move.");
            gadgetTooltips.Add("teleport+", "Pauses the game and allows you to pick any\nlocation to teleport to.  Press\n[UseGadget] again to return to normal.");
            gadgetTooltips.Add("dig", "Allows you to remove permanent wall tiles.");
            gadgetTooltips.Add("dig+", "Allows you to eat permanent wall tiles (as\nif they were normal food).");
            gadgetTooltips.Add("stun", "Places a stationary trap that will\nattack patrolling enemies who run into it.");
            gadgetTooltips.Add("tagger", "Use when very close to a marked enemy to Tag\nthem.  All marked enemies must be Tagged to complete the floor.");
            gadgetTooltips.Add("freebie", "Gives you a second chance if\nyou keep it in your inventory...");
            gadgetTooltips.Add("freebie+", "Gives you a better second chance\nif you hang onto it...");
            gadgetTooltips.Add("quickcharge", "Makes your other gadgets recharge faster.");
            gadgetTooltips.Add("quickcharge+", "Instantly recharges your other gadgets.");
            gadgetTooltips.Add("armor", "Absorbs damage.  Stacks with other Armors.");
            int i = 0;
            // ClampForever holds the crouch animation at its end pose, which Update relies on when
            // it checks normalizedTime at 0 or 1 before playing it forward or backward.
            heroGraphic.animation["Crouch"].wrapMode = WrapMode.ClampForever;
            startingPosition = new Vector2(transform.position.x, transform.position.z);
            // Collider centre height 8 marks the raised state used before spawning and during
            // teleport+. FixedUpdate leaves a centre of 8 alone, so only spawning or leaving
            // teleport+ sets it back to 2.
            myCollider.center = new Vector3(myCollider.center.x, 8, myCollider.center.z);
            godScript = (GodControl)GameObject.FindWithTag("God").GetComponent(typeof(GodControl));
            // Restoring a saved game: each loaded type is paired with the charge at the same
            // index. The lists are then emptied and the flag cleared so later levels do not reload
            // them.
            if (loading)
            {
                inventory = new List<Gadget>();
                selectedGadget = 0;
                health = loadedHealth;
                for (i = 0; i < loadedGadgets.Count; i++)
                {
                    inventory.Add(new Gadget(loadedGadgets[i]));
                    inventory[i].charge = loadedGadgetCharges[i];
                }
                loadedGadgets = new List<string>();
                loadedGadgetCharges = new List<float>();
                loading = false;
            }

            //alternate starting gear determination for the main campaign ---------------------------
            if (LevelControl.gameType == "campaign")
            {
                // Maps starting difficulty 0.25 to maxHealth and 1.0 to hardMaxHealth; Mathf.Lerp
                // clamps the factor to 0..1. Example: difficulty 0.625 gives factor 0.5, so with 2
                // and 1 the result is 1.5.
                maxHealth = Mathf.Lerp(maxHealth, hardMaxHealth, (LevelControl.cCampaign.startingDifficulty - 0.25f) / 0.75f);
                // Rounds to the nearest 0.1; for example 1.43 becomes 1.4.
                maxHealth = Mathf.Round(maxHealth / 0.1f) * 0.1f;
            }
            else if (LevelControl.gameType == "operation")
            {
                // Truncates the operation's maxHealth to hundredths; for example 1.239 becomes
                // 1.23.
                maxHealth = Mathf.Floor(ChallengeControl.selectedOperation.maxHealth * 100f) / 100f;
            }
            // Gear is reset when there is no inventory yet, on single or challenge levels, on a
            // building's first floor, in the tutorial, on the first floor of a fresh campaign, or
            // in any operation. Otherwise gear carries over from the previous floor.
            if (
              inventory == null ||
              LevelControl.gameType == "single" ||
              LevelControl.gameType == "challenge" ||
              (
               LevelControl.gameType == "building" &&
               LevelControl.cBuilding.currentFloor == 0
              ) ||
              (
               LevelControl.gameType == "tutorial"
              ) ||
              (
               LevelControl.gameType == "campaign" &&
               LevelControl.cBuilding.currentFloor == 0 &&
               LevelControl.cCampaign.buildingsCompleted == 0
              ) ||
              (
               LevelControl.gameType == "operation"
              )
            )
            {
                bool shouldSet = true;
                if (LevelControl.gameType == "operation")
                {
                    // Operations reset only at their first level. Later operation levels keep
                    // their gear and also skip the tagger removal in the else branch.
                    if (ChallengeControl.selectedOperation.cLevelIndex != 0)
                    {
                        shouldSet = false;
                    }
                }
                if (shouldSet)
                {
                    inventory = new List<Gadget>();
                    selectedGadget = 0;
                    // Challenge and single levels take health, slots and items from the selected
                    // challenge. Other types set health by type, and campaign and operation also
                    // set slots; building and tutorial keep the previous slot count.
                    if (LevelControl.gameType != "challenge" && LevelControl.gameType != "single")
                    {
                        if (LevelControl.gameType == "campaign")
                        {
                            // Same difficulty blend as maxHealth, but rounded to the nearest 0.05.
                            // Example: factor 0.5 between 1 and 0.5 gives 0.75.
                            health = Mathf.Lerp(startingHealth, hardStartingHealth, (LevelControl.cCampaign.startingDifficulty - 0.25f) / 0.75f);
                            health = Mathf.Round(health / 0.05f) * 0.05f;
                        }
                        else if (LevelControl.gameType == "operation")
                        {
                            health = ChallengeControl.selectedOperation.startingHealth;
                        }
                        else
                        {
                            health = startingHealth;
                        }
                        if (LevelControl.gameType == "campaign")
                        {
                            // The campaign gives a second slot from level 11 on, except on ending
                            // level 2.
                            if (UnlockControl.currentLevel >= 11 && GodControl.endingLevel != 2)
                            {
                                inventorySlots = 2;
                            }
                            else
                            {
                                inventorySlots = 1;
                            }
                        }
                        else if (LevelControl.gameType == "operation")
                        {
                            inventorySlots = ChallengeControl.selectedOperation.inventorySlots;
                        }
                    }
                    else
                    {
                        health = ChallengeControl.selectedChallenge.startingHealth;
                        inventorySlots = ChallengeControl.selectedChallenge.inventorySlots;
                        for (i = 0; i < ChallengeControl.selectedChallenge.inventoryItems.Count; i++)
                        {
                            // Items go through pickupGadget, so taggers set hasTagger and the slot
                            // limit set just above applies.
                            pickupGadget(ChallengeControl.selectedChallenge.inventoryItems[i]);
                        }
                    }
                    scanners = 0;
                    if (LevelControl.gameType == "operation" && ChallengeControl.selectedOperation.mandatoryItems.Length > 0)
                    {
                        // Mandatory items are added after the ordinary gear. After each pickup the
                        // last inventory entry is marked mandatory, so it charges at double speed
                        // and can be discarded only by placing it as a block.
                        for (i = 0; i < ChallengeControl.selectedOperation.mandatoryItems.Length; i++)
                        {
                            pickupGadget(ChallengeControl.selectedOperation.mandatoryItems[i]);
                            inventory[inventory.Count - 1].mandatory = true;
                        }
                    }
                }
            }
            else //cause enemies don't like tagging...
            {
                // Carried-over gear loses its taggers. Stepping i back after RemoveAt keeps the
                // item that moved into slot i from being skipped.
                for (i = 0; i < inventory.Count; i++)
                {
                    if (inventory[i].type == "tagger")
                    {
                        inventory.RemoveAt(i);
                        i--;
                    }
                }
            }

            // Per-level reset: the player starts hidden and not spawned, and all gadget effects
            // are off.
            crouching = false;
            invisibility = 0;
            sprint = 0;
            spamProtectTimer = 0;
            teleporting = false;
            freebieTeleport = false;
            bleedingOut = false;
            bleedOutTimer = bleedOutTime;
            dead = false;
            brownianOffset = Vector2.zero;
            brownianVelocity = Vector2.zero;
            spawned = false;
            for (i = 0; i < renderers.Length; i++)
            {
                renderers[i].enabled = false;
            }
            for (i = 0; i < lights.Length; i++)
            {
                lights[i].enabled = false;
            }
            teleportX.transform.parent = null;
            oldHealth = health;
        }
    }

    /// <summary>
    /// Runs once per physics step. It finishes a pending dig, then turns input into velocity and
    /// advances the springs that make the drawn body and the wobble trail the physics body.
    /// </summary>
    public void FixedUpdate()
    {
        if (Application.loadedLevelName == "game")
        {
            int i = 0;
            Vector2 hitPoint = new Vector2();
            Vector2 dir = new Vector2();
            RaycastHit[] hits = null;
            int digs = 0;
            bool ok = false;
            // The dig gadget sets digging to 2. OnCollisionStay digs touched walls during these
            // steps, and when the count reaches 0 this block tries casts if nothing was dug, then
            // settles the charge.
            if (digging > 0)
            {
                digging--;
                if (digging == 0)
                {
                    // Used only when collisions dug nothing: a thin sphere is cast first, and a
                    // wider one only if the thin cast hits nothing at all.
                    if (newPermawallsStolen == 0)
                    {
                        digs = 0;
                        // Casts from height 4 down 4 units against mask 256, which is layer 8, the
                        // same layer OnCollisionStay treats as obstacles.
                        hits = Physics.SphereCastAll(new Vector3(transform.position.x, 4, transform.position.z), 0.3f, -Vector3.up, 4, 256);
                        for (i = 0; i < hits.Length; i++)
                        {
                            hitPoint = new Vector2(hits[i].point.x, hits[i].point.z);
                            dir = new Vector2(hitPoint.x - transform.position.x, hitPoint.y - transform.position.z);
                            // Each hit point is pushed 0.15 units further from the player before
                            // flooring, so a hit on a tile edge lands inside the wall tile.
                            // Example: player at (3.5, 3.5) and hit at (4.0, 3.5) gives (4.15,
                            // 3.5), which is tile (4, 3).
                            hitPoint += dir.normalized * 0.15f;
                            digs += GodControl.StealPermawall(new Vector2(Mathf.Floor(hitPoint.x), Mathf.Floor(hitPoint.y)));
                        }
                        if (hits.Length == 0)
                        {
                            // This 0.85 radius fallback runs only when the thin cast hit nothing.
                            // A thin hit for which StealPermawall returned 0 does not trigger it.
                            hits = Physics.SphereCastAll(new Vector3(transform.position.x, 4, transform.position.z), 0.85f, -Vector3.up, 4, 256);
                            for (i = 0; i < hits.Length; i++)
                            {
                                hitPoint = new Vector2(hits[i].point.x, hits[i].point.z);
                                dir = new Vector2(hitPoint.x - transform.position.x, hitPoint.y - transform.position.z);
                                hitPoint += dir.normalized * 0.15f;
                                digs += GodControl.StealPermawall(new Vector2(Mathf.Floor(hitPoint.x), Mathf.Floor(hitPoint.y)));
                            }
                        }

                        // The dig's charge is paid only here, after at least one wall was dug,
                        // because the gadget-use code in Update never sets ok2 for dig. A miss
                        // marks the slot as out of charge and costs nothing.
                        if (digs > 0)
                        {
                            ok = true;
                            digSound.Play();
                            // Infinite-charge challenges dig without crediting food.
                            if (LevelControl.gameType == "challenge" && ChallengeControl.selectedChallenge.infiniteCharge)
                            {
                                ok = false;
                            }
                            if (ok)
                            {
                                // dig+ credits twice the food per wall; for example 3 walls give
                                // 6.
                                if (digPlus)
                                {
                                    GodControl.stolenObstacles += digs * 2;
                                    GodControl.totalFood += digs * 2;
                                }
                                else
                                {
                                    GodControl.stolenObstacles += digs;
                                    GodControl.totalFood += digs;
                                }
                            }
                            // Challenge and single levels pay unless the challenge has infinite
                            // charge. Other types always pay, and campaign and operation count the
                            // dig toward the Dig+ unlock at 7.
                            if (LevelControl.gameType == "challenge" || LevelControl.gameType == "single")
                            {
                                if (!ChallengeControl.selectedChallenge.infiniteCharge)
                                {
                                    inventory[selectedGadget].charge -= 100;
                                }
                            }
                            else
                            {
                                if (LevelControl.gameType == "campaign" || LevelControl.gameType == "operation")
                                {
                                    digsUsed++;
                                    if (digsUsed >= 7)
                                    {
                                        UnlockControl.UnlockOperation("MANDATORY: Dig+");
                                    }
                                }
                                inventory[selectedGadget].charge -= 100;
                                print("stolenWalls>0");
                            }
                        }
                        else
                        {
                            InterfaceControl.inventorySlots[selectedGadget].noCharge = true;
                        }
                    }
                    else
                    {
                        // Walls were already dug through collisions, which credited their food in
                        // OnCollisionStay, so only the charge is paid here.
                        if (LevelControl.gameType == "challenge" || LevelControl.gameType == "single")
                        {
                            if (!ChallengeControl.selectedChallenge.infiniteCharge)
                            {
                                inventory[selectedGadget].charge -= 100;
                            }
                        }
                        else
                        {
                            inventory[selectedGadget].charge -= 100;
                        }
                    }
                }
            }
            if (!dead)
            {
                // The camera yaw in degrees is converted to radians and negated, then the stick's
                // angle is added, so the same stick direction follows the camera's rotation.
                float newAngle = -cameraScript.goalRot * Mathf.PI / 180;
                newAngle += Mathf.Atan2(cInput.GetAxisRaw("Vertical"), cInput.GetAxisRaw("Horizontal"));
                // Snaps to the nearest axis when the angle is closest to a multiple of pi/8 that
                // is itself a multiple of pi/2. The threshold is below pi/8 (about 0.393), so it
                // amounts to within about 11.25 degrees of an axis. Example: 0.1 rad snaps to 0,
                // while 0.3 rad (nearest multiple 0.393) does not.
                if (Mathf.Abs(Mathf.Round(newAngle / Mathf.PI * 8) * Mathf.PI / 8 - Mathf.Round(newAngle / Mathf.PI * 2) * Mathf.PI / 2) < 0.28559935f)
                {
                    newAngle = Mathf.Round(newAngle / Mathf.PI * 2) * Mathf.PI / 2;
                }
                // Stick magnitude is scaled by 1.4 and capped at 1, so partial or diagonal input
                // still reaches full speed. Example: (0.5, 0.5) gives sqrt(0.49 + 0.49) = 0.99,
                // and (1, 0) gives 1.4, capped to 1.
                float speed = Mathf.Sqrt(cInput.GetAxisRaw("Horizontal") * 1.4f * cInput.GetAxisRaw("Horizontal") * 1.4f + cInput.GetAxisRaw("Vertical") * 1.4f * cInput.GetAxisRaw("Vertical") * 1.4f);
                if (speed > 1)
                {
                    speed = 1;
                }
                // Movement stops during still invisibility, on victory, while the elevator
                // platform is away from 0 after spawning, and while CameraControl.bossIntroTimer
                // is under 0.9.
                if (invisibility == 1 || GodControl.levelStatus == "victory" || (ElevatorControl.platformPosition != 0 && spawned) || CameraControl.bossIntroTimer < 0.9f)
                {
                    speed = 0;
                }
                if (speed == 0)
                {
                    startRollTimer += Time.fixedDeltaTime;
                }
                else
                {
                    startRollTimer = 0;
                }
                // Crouching slows movement, except with sprint+.
                if (crouching && spawned && sprint != 2)
                {
                    speed *= crouchSpeedMultiplier;
                }
                // Tutorial progress: after 2 units of accumulated speed times time, the counter is
                // set to -1 so the move tutorial appears only once.
                if (totalMovement >= 0 && spawned)
                {
                    totalMovement += speed * Time.fixedDeltaTime;
                    if (totalMovement > 2f)
                    {
                        totalMovement = -1;
                        TutorialControl.CloseTutorial("player start");
                        TutorialControl.ShowTutorial("player move", headLocation);
                    }
                }
                // Chooses the acceleration: accel when spawned, not sprinting and not teleporting;
                // sprintAccel when spawned and sprinting or in teleport+; spawnAccel before
                // spawning.
                if (sprint == 0 && !teleporting && spawned == true)
                {
                    rigidbody.velocity = new Vector3(rigidbody.velocity.x + Mathf.Cos(newAngle) * accel * speed, rigidbody.velocity.y, rigidbody.velocity.z);
                    rigidbody.velocity = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y, rigidbody.velocity.z + Mathf.Sin(newAngle) * accel * speed);
                    // The drawn body gets a kick opposite to the push, 0.15 of its size, so it
                    // visibly lags behind when the player starts moving.
                    characterArtVelocity.x -= Mathf.Cos(newAngle) * accel * speed * 0.15f;
                    characterArtVelocity.z -= Mathf.Sin(newAngle) * accel * speed * 0.15f;
                }
                else if (spawned == true)
                {
                    rigidbody.velocity = new Vector3(rigidbody.velocity.x + Mathf.Cos(newAngle) * sprintAccel * speed, rigidbody.velocity.y, rigidbody.velocity.z);
                    rigidbody.velocity = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y, rigidbody.velocity.z + Mathf.Sin(newAngle) * sprintAccel * speed);
                    characterArtVelocity.x -= Mathf.Cos(newAngle) * sprintAccel * speed * 0.15f;
                    characterArtVelocity.z -= Mathf.Sin(newAngle) * sprintAccel * speed * 0.15f;
                }
                else
                {
                    rigidbody.velocity = new Vector3(rigidbody.velocity.x + Mathf.Cos(newAngle) * spawnAccel * speed, rigidbody.velocity.y, rigidbody.velocity.z);
                    rigidbody.velocity = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y, rigidbody.velocity.z + Mathf.Sin(newAngle) * spawnAccel * speed);
                    characterArtVelocity.x -= Mathf.Cos(newAngle) * spawnAccel * speed * 0.15f;
                    characterArtVelocity.z -= Mathf.Sin(newAngle) * spawnAccel * speed * 0.15f;
                }
                // Scales horizontal speed by damping while keeping direction and vertical speed.
                // Under constant input the speed settles at accel*damping/(1-damping); for example
                // accel 1 and damping 0.8 settle at 4.
                newAngle = Mathf.Atan2(rigidbody.velocity.z, rigidbody.velocity.x);
                float magnitude = Mathf.Sqrt(rigidbody.velocity.x * rigidbody.velocity.x + rigidbody.velocity.z * rigidbody.velocity.z);
                magnitude *= damping;
                rigidbody.velocity = new Vector3(Mathf.Cos(newAngle) * magnitude, rigidbody.velocity.y, rigidbody.velocity.z);
                rigidbody.velocity = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y, Mathf.Sin(newAngle) * magnitude);
                // Before spawning, the collider is off and the position is clamped to the level
                // rectangle, so input during the elevator ride cannot carry the player outside the
                // map.
                if (!spawned)
                {
                    myCollider.enabled = false;
                    if (transform.position.x < 0)
                    {
                        transform.position = new Vector3(0, transform.position.y, transform.position.z);
                    }
                    if (transform.position.x > GodControl.levelWidth)
                    {
                        transform.position = new Vector3(GodControl.levelWidth, transform.position.y, transform.position.z);
                    }
                    if (transform.position.z < 0)
                    {
                        transform.position = new Vector3(transform.position.x, transform.position.y, 0);
                    }
                    if (transform.position.z > GodControl.levelHeight)
                    {
                        transform.position = new Vector3(transform.position.x, transform.position.y, GodControl.levelHeight);
                    }
                }
                else
                {
                    myCollider.enabled = true;
                }
                // The wobble gets a random kick each step, reduced to 60% while crouched.
                if (!crouching)
                {
                    brownianVelocity.x += Random.Range(-brownianForce, brownianForce);
                    brownianVelocity.y += Random.Range(-brownianForce, brownianForce);
                    // Standing uses collider centre height 2. A centre of 8 (before spawning or
                    // during teleport+) is left alone; rounding lets the comparison tolerate small
                    // float error.
                    if (Mathf.Round(myCollider.center.y) != 8)
                    {
                        myCollider.center = new Vector3(myCollider.center.x, 2, myCollider.center.z); //restore normal
                    }
                }
                else
                {
                    brownianVelocity.x += Random.Range(-brownianForce * 0.6f, brownianForce * 0.6f);
                    brownianVelocity.y += Random.Range(-brownianForce * 0.6f, brownianForce * 0.6f);
                    // The crouched collider centre drops to 0 only after the crouch animation has
                    // fully finished.
                    if (Mathf.Round(myCollider.center.y) != 8 && heroGraphic.animation["Crouch"].normalizedTime >= 1)
                    {
                        myCollider.center = new Vector3(myCollider.center.x, 0, myCollider.center.z);
                    }
                }
                // The wobble is pulled back toward zero offset and damped, so it stays a small
                // jitter around the body.
                brownianVelocity -= brownianOffset * brownianCenterForce;
                brownianVelocity *= brownianDamp;
                // Each step the art velocity gains 2.7 times the gap between body and art and
                // keeps 80% of itself, so the drawn body settles onto the physics body. Its y is
                // zeroed because height is handled through yPosition in Update.
                characterArtVelocity += (transform.position - characterArtPosition) * 2.7f;
                characterArtVelocity *= 0.8f;
                characterArtVelocity.y = 0;
            }
            else
            {
                // A dead player is held still.
                rigidbody.velocity = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Per-frame logic in an order later steps depend on: lights and audio, elevator riding, food
    /// to charge, selection and discard, spawning, eating, crouching, gadget use, timers, teleport
    /// aim, damage and death, then motion of the drawn body.
    /// </summary>
    public void Update()
    {
        // Wraps the ticker into 0..1 so the done light curve loops once per second.
        lightTicker += Time.deltaTime;
        while (lightTicker > 1)
        {
            lightTicker--;
        }
        // Sampled slightly ahead of the ticker; the result can exceed 1, which the light code
        // reads as lit.
        evaluatedLightCurve = doneLightCurve.Evaluate(lightTicker + Time.deltaTime);
        if (Application.loadedLevelName == "game")
        {
            if (CameraControl.tripodMode)
            {
                // Zeroed first each frame, so the lerp below can raise it by only 2*deltaTime of
                // highlightColor; at 60 fps that is 1/30, keeping it faint.
                highlightMaterial.SetColor("_Highlight", new Color(0, 0, 0, 0));
            }
            discardChargeSound.volume = Mathf.Lerp(discardChargeSound.volume, 0, Time.deltaTime);
            if (teleporting)
            {
                teleportAudioFilter.enabled = true;
            }
            else
            {
                teleportAudioFilter.enabled = false;
            }
            if ((invisibility != 0 && !teleporting) || GodControl.levelStatus == "elevator arrive")
            {
                invisibleAudioFilter.enabled = true;
            }
            else
            {
                invisibleAudioFilter.enabled = false;
            }
            // Texture swaps stay on the shared material until Awake resets it on the next load of
            // the game scene.
            if (GodControl.endingLevel == 2 && BossControl.currentStage == 5)
            {
                standardMaterial.mainTexture = darkenedTexture;
            }
            if (GodControl.endingLevel == 3)
            {
                standardMaterial.mainTexture = darkenedTexture;
            }
            if (LevelControl.gameType == "operation" && ChallengeControl.selectedOperation.mashySmashyMode)
            {
                standardMaterial.mainTexture = mashySmashyTexture;
                highlightColor = mashySmashyHighlightColor;
            }
            // Fades the highlight toward highlightColor while playing, and toward transparent,
            // slightly faster, otherwise or during a vacuum death.
            if (GodControl.levelStatus == "playing" && !vacuumDeath)
            {
                highlightMaterial.SetColor("_Highlight", Color.Lerp(highlightMaterial.GetColor("_Highlight"), highlightColor, 2f * Time.deltaTime));
            }
            else
            {
                highlightMaterial.SetColor("_Highlight", Color.Lerp(highlightMaterial.GetColor("_Highlight"), new Color(0, 0, 0, 0), 3.5f * Time.deltaTime));
            }
            // Keeps the dragger at most 0.5 units behind. Example: after moving 0.8 units east of
            // it, the dragger is pulled to 0.5 west of the player, and movementDirection becomes
            // (1, 0).
            Vector2 diff = movementDragger - new Vector2(transform.position.x, transform.position.z);
            if (diff.magnitude > 0.5f)
            {
                movementDragger = new Vector2(transform.position.x, transform.position.z) + diff.normalized * 0.5f;
            }
            movementDirection = (new Vector2(transform.position.x, transform.position.z) - movementDragger).normalized;
            int i = 0;
            int j = 0;
            float intensity = 0;
            LineConnectorControl nextLine = null;
            RaycastHit hit = new RaycastHit();
            Vector2 hitPoint = new Vector2();
            RaycastHit[] hits = null;
            Vector2 dir = new Vector2();
            dropGadgetTimerNormalized = dropGadgetTimer / dropGadgetTime;

            // Taggers are removed on victory so they do not carry to the next floor.
            if (GodControl.levelStatus == "victory")
            {
                for (i = 0; i < inventory.Count; i++)
                {
                    if (inventory[i].type == "tagger")
                    {
                        inventory.RemoveAt(i);
                        i--;
                    }
                }
            }
            // Runs once, on the first frame the platform is at 0, and clears the map tile under
            // the player to "air".
            if (ElevatorControl.platformPosition == 0 && !setElevatorTile)
            {
                setElevatorTile = true;
                GodControl.map[(int)Mathf.Floor(transform.position.x), (int)Mathf.Floor(transform.position.z)] = "air";
            }
            // While the platform moves after spawning, or after victory, both body and graphic
            // ride at platform height, and x and z ease toward GodControl.heroSpawnPosition, whose
            // y holds world z. At elevatorSmooth 5 and 60 fps each frame closes about 8% of the
            // gap.
            if ((ElevatorControl.platformPosition != 0 && spawned) || GodControl.levelStatus == "victory")
            {
                transform.position = new Vector3(transform.position.x, ElevatorControl.platformPosition, transform.position.z);
                heroGraphic.position = new Vector3(heroGraphic.position.x, ElevatorControl.platformPosition, heroGraphic.position.z);
                transform.position = new Vector3(Mathf.Lerp(transform.position.x, GodControl.heroSpawnPosition.x, elevatorSmooth * Time.deltaTime), transform.position.y, transform.position.z);
                transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.Lerp(transform.position.z, GodControl.heroSpawnPosition.y, elevatorSmooth * Time.deltaTime));
                characterArtPosition.x = Mathf.Lerp(characterArtPosition.x, GodControl.heroSpawnPosition.x, elevatorSmooth * Time.deltaTime);
                characterArtPosition.z = Mathf.Lerp(characterArtPosition.z, GodControl.heroSpawnPosition.y, elevatorSmooth * Time.deltaTime);
            }
            bool mashy = false;
            if (GodControl.endingLevel == 2 && BossControl.currentStage == 5)
            {
                mashy = true;
            }
            bool mashySmashy = false;
            if (LevelControl.gameType == "operation" && ChallengeControl.selectedOperation.mashySmashyMode)
            {
                mashySmashy = true;
            }
            // The done blink needs no placed mandatory gadgets; the objective complete, or no
            // objective outside mashy smashy; and enough obstacles stolen (total times
            // burglaryGoal, for example 20 of 40 at goal 0.5), or a zero goal, or no obstacles. It
            // is also off on ending level 2, except in boss stage 5, where it always blinks.
            if ((droppedMandatories == 0 && ((GodControl.objectiveComplete || GodControl.objective == "none" && !mashySmashy) && (GodControl.stolenObstacles >= GodControl.totalObstacles * godScript.burglaryGoal || godScript.burglaryGoal == 0 || GodControl.totalObstacles == 0) && GodControl.endingLevel != 2))|| mashy)
            {
                if (evaluatedLightCurve > 1f)
                {
                    lightMaterial.color = lightsDoneColor;
                }
                else
                {
                    lightMaterial.color = lightsOffColor;
                }
            }
            else
            {
                lightMaterial.color = lightsOffColor;
            }
            // A pickup or eat flash overrides the base colour while lightTimer is positive.
            if (lightTimer > 0)
            {
                Color newColor = new Color();
                if (lightMode == "steal")
                {
                    newColor = lightsStealingColor;
                }
                else if (lightMode == "error")
                {
                    newColor = lightsErrorColor;
                }
                else if (lightMode == "item")
                {
                    newColor = lightsItemColor;
                }
                // lightMaterial.color was just set above this frame, so the blend weight is
                // absolute. At lightTimer 0.5 the colour lies a quarter of the way toward the
                // flash colour.
                lightMaterial.color = Color.Lerp(lightMaterial.color, newColor, Mathf.Pow(lightTimer, 2f));
                // While the curve at lightTimer is above 1, the flash colour is shown at full
                // strength.
                if (doneLightCurve.Evaluate(lightTimer) > 1)
                {
                    lightMaterial.color = newColor;
                }
                // Counts down at twice real time, so a flash lasts half a second.
                lightTimer -= Time.deltaTime * 2f;
                if (lightTimer < 0)
                {
                    lightTimer = 0;
                }
            }
            if (!dead)
            {
                Transform teleTarget = null;
                Vector2 toTarget = new Vector2();
                Gadget equipped = null;
                Vector2 tDir = new Vector2();
                bool ok = false;
                bool ok2 = false;
                float newAngle = 0;
                // Charge text fades back to the normal colour after being set to the charging
                // colour below.
                gadgetChargesStyle.normal.textColor = Color.Lerp(gadgetChargesStyle.normal.textColor, normalChargeColor, chargeColorSmooth * Time.deltaTime);
                bool play = true;
                // On ending level 2, charge trickles in at 100/6 (about 16.7) per second, or four
                // times that on fast forward. The eat sound plays only when real food had arrived
                // before this trickle was added.
                if (GodControl.endingLevel == 2)
                {
                    if (newCharge == 0)
                    {
                        play = false;
                    }
                    if (BossControl.fastForward)
                    {
                        newCharge += Time.deltaTime * 100f * 4f / 6f;
                    }
                    else
                    {
                        newCharge += Time.deltaTime * 100f / 6f;
                    }
                }
                // All pending food is spent in one call and then zeroed, so charge never accrues
                // twice.
                if (newCharge > 0)
                {
                    // Shows the food amount truncated to an integer, so 2.9 displays as 2.
                    InterfaceControl.lastFood = (int)(newCharge);
                    chargeGadgets(newCharge);
                    if (play)
                    {
                        i = Random.Range(0, eatSounds.Length);
                        // Louder and higher for bigger meals. Example: newCharge 3 gives volume
                        // 0.8 and pitch 1.05; pitch is capped at 1.5, which newCharge 7.5 reaches.
                        eatSounds[i].PlayOneShot(eatSounds[i].clip, 0.5f + newCharge * 0.1f);
                        eatSounds[i].pitch = 0.75f + newCharge * 0.1f;
                        if (eatSounds[i].pitch > 1.5f)
                        {
                            eatSounds[i].pitch = 1.5f;
                        }
                    }
                    newCharge = 0;
                    gadgetChargesStyle.normal.textColor = chargingChargeColor;
                }
                // Switching and discarding are locked while a dig is pending, because the dig
                // settles its charge through inventory[selectedGadget] when it finishes.
                if (digging == 0)
                {
                    if (cInput.GetButtonDown("Next Gadget"))
                    {
                        // The index may leave the valid range here; the wrap after this block
                        // brings it back.
                        selectedGadget++;
                        if (inventory.Count > 1)
                        {
                            GodControl.myScript.itemSelectSound.Play();
                        }
                    }
                    else if (cInput.GetButtonDown("Previous Gadget"))
                    {
                        selectedGadget--;
                        if (inventory.Count > 1)
                        {
                            GodControl.myScript.itemSelectSound.Play();
                        }
                    }
                    // Number keys 1 to 5 select a slot only when that slot holds a gadget.
                    if (Input.GetKeyDown(KeyCode.Alpha1) && inventory.Count > 0)
                    {
                        selectedGadget = 0;
                        GodControl.myScript.itemSelectSound.Play();
                    }
                    if (Input.GetKeyDown(KeyCode.Alpha2) && inventory.Count > 1)
                    {
                        selectedGadget = 1;
                        GodControl.myScript.itemSelectSound.Play();
                    }
                    if (Input.GetKeyDown(KeyCode.Alpha3) && inventory.Count > 2)
                    {
                        selectedGadget = 2;
                        GodControl.myScript.itemSelectSound.Play();
                    }
                    if (Input.GetKeyDown(KeyCode.Alpha4) && inventory.Count > 3)
                    {
                        selectedGadget = 3;
                        GodControl.myScript.itemSelectSound.Play();
                    }
                    if (Input.GetKeyDown(KeyCode.Alpha5) && inventory.Count > 4)
                    {
                        selectedGadget = 4;
                        GodControl.myScript.itemSelectSound.Play();
                    }
                    // Discarding needs DropGadget held for dropGadgetTime real seconds; releasing
                    // the button resets the count.
                    if (cInput.GetButton("DropGadget"))
                    {
                        // The charge-up sound starts on the frame the timer crosses from 0 or
                        // below to above 0. That happens on the first held frame, and again after
                        // the one-second pause that follows a discard.
                        if (inventory.Count > 0 && dropGadgetTimer <= 0 && dropGadgetTimer + GodControl.realDeltaTime > 0)
                        {
                            discardChargeSound.Play();
                        }
                        discardChargeSound.volume = 1f;
                        dropGadgetTimer += GodControl.realDeltaTime;
                    }
                    else
                    {
                        dropGadgetTimer = 0;
                    }
                    // Infinite-charge challenges never allow discarding.
                    if (LevelControl.gameType == "challenge" && ChallengeControl.selectedChallenge.infiniteCharge)
                    {
                        dropGadgetTimer = 0;
                    }
                    // Setting the timer to -1 means a continued hold waits one second and then
                    // dropGadgetTime more before the next discard.
                    if (dropGadgetTimer > dropGadgetTime)
                    {
                        TutorialControl.CloseTutorial("use gadget");
                        dropGadgetTimer = -1;
                        if (inventory.Count > 0)
                        {
                            ok2 = true;
                            // In the campaign's ending level 2, stun cannot be dropped in boss
                            // stages 0, 2, 3 and 4, and blocks cannot be dropped in stage 1.
                            if (LevelControl.gameType == "campaign" && GodControl.endingLevel == 2)
                            {
                                if (inventory[selectedGadget].type == "stun")
                                {
                                    if (BossControl.currentStage == 0 || BossControl.currentStage == 2 || BossControl.currentStage == 3 || BossControl.currentStage == 4)
                                    {
                                        ok2 = false;
                                    }
                                }
                                else if (inventory[selectedGadget].type == "blocks")
                                {
                                    if (BossControl.currentStage == 1)
                                    {
                                        ok2 = false;
                                    }
                                }
                            }
                            if (selectedGadget < inventory.Count)
                            {
                                // A mandatory gadget can be discarded only by placing it as a
                                // block of its own type on the current tile. A failed placement
                                // keeps it and plays the misfire sound.
                                if (inventory[selectedGadget].mandatory)
                                {
                                    if (!godScript.PlaceBlock(new Vector2(Mathf.Floor(transform.position.x), Mathf.Floor(transform.position.z)), inventory[selectedGadget].type))
                                    {
                                        ok2 = false;
                                        blockMisfireSound.Play();
                                    }
                                    else
                                    {
                                        droppedMandatories++;
                                        blockSpawnSound.Play();
                                    }
                                }
                                else if (inventory[selectedGadget].type == "tagger")
                                {
                                    // A tagger is likewise placed as a tagger block, and hasTagger
                                    // is cleared only on success.
                                    if (!godScript.PlaceBlock(new Vector2(Mathf.Floor(transform.position.x), Mathf.Floor(transform.position.z)), "tagger"))
                                    {
                                        ok2 = false;
                                        blockMisfireSound.Play();
                                    }
                                    else
                                    {
                                        hasTagger = false;
                                        blockSpawnSound.Play();
                                    }
                                }
                            }
                            else
                            {
                                ok2 = false;
                            }
                            if (ok2)
                            {
                                // In campaign and operation, discarding a freebie eats it: it adds
                                // 0.25 to the campaign bonuses and gives 4 food, or 7 for
                                // freebie+, both as score and as gadget charge.
                                if (LevelControl.gameType == "campaign" || LevelControl.gameType == "operation")
                                {
                                    if (inventory[selectedGadget].type == "freebie" || inventory[selectedGadget].type == "freebie+")
                                    {
                                        LevelControl.cCampaign.bonuses = LevelControl.cCampaign.bonuses + 0.25f;
                                        if (inventory[selectedGadget].type == "freebie+")
                                        {
                                            InterfaceControl.MakeBonus("BONUS:  eat a freebie+");
                                            GodControl.stolenObstacles += 7;
                                            GodControl.totalFood += 7;
                                            newCharge += 7;
                                        }
                                        else
                                        {
                                            InterfaceControl.MakeBonus("BONUS:  eat a freebie");
                                            GodControl.stolenObstacles += 4;
                                            GodControl.totalFood += 4;
                                            newCharge += 4;
                                        }
                                    }
                                }
                                discardItemSound.Play();
                                inventory.RemoveAt(selectedGadget);
                                // When the last slot is removed, the selection moves back one. On
                                // an emptied inventory it becomes -1, which the wrap below keeps
                                // until a gadget is added and which then becomes 0.
                                if (selectedGadget > inventory.Count - 1)
                                {
                                    selectedGadget -= 1;
                                }
                            }
                        }
                    }
                }
                // Wraps the selection. Example: with 3 gadgets, index 3 becomes 0 and -1 becomes
                // 2.
                if (selectedGadget > inventory.Count - 1)
                {
                    selectedGadget = 0;
                }
                if (selectedGadget < 0)
                {
                    selectedGadget = inventory.Count - 1;
                }
                if (inventory.Count > 0)
                {
                    equipped = inventory[selectedGadget];
                }

                // Steal input is read every frame, even when paused, so the tap flag and hold time
                // always reflect the current button state.
                tappingEat = false;
                if (cInput.GetButtonDown("Steal"))
                {
                    tappingEat = true;
                }
                if (cInput.GetButton("Steal"))
                {
                    holdEatTimer += Time.deltaTime;
                }
                else
                {
                    holdEatTimer = 0;
                }
                if (!GodControl.paused)
                {
                    if (!spawned)
                    {
                        // Spawning needs a Steal press while the tutorial allows it and the level
                        // is in "elevator arrive".
                        if (cInput.GetButtonDown("Steal") && TutorialControl.canSpawn && GodControl.levelStatus == "elevator arrive")
                        {
                            // Presses less than 0.75 seconds apart reset the timer instead of
                            // spawning, so a held or repeated early press does not spawn at once.
                            if (spamProtectTimer > 0.75f)
                            {
                                spawned = true;
                                movementDragger = startingPosition;
                                TutorialControl.ShowTutorial("player start", headLocation);
                                if (LevelControl.gameType == "operation" && ChallengeControl.selectedOperation.mashySmashyMode)
                                {
                                    TutorialControl.ShowTutorial("mashy smashy start", headLocation);
                                }
                                transform.position = new Vector3(transform.position.x, ElevatorControl.platformPosition, transform.position.z);
                                heroGraphic.position = new Vector3(heroGraphic.position.x, ElevatorControl.platformPosition, heroGraphic.position.z);
                                myCollider.center = new Vector3(myCollider.center.x, 2, myCollider.center.z);
                                // The player is placed back at the position recorded in Awake, at
                                // platform height. The art position is synced so the graphic does
                                // not slide in from wherever it was.
                                transform.position = new Vector3(startingPosition.x, transform.position.y, transform.position.z);
                                transform.position = new Vector3(transform.position.x, transform.position.y, startingPosition.y);
                                characterArtPosition = transform.position;
                                for (i = 0; i < renderers.Length; i++)
                                {
                                    renderers[i].enabled = true;
                                }
                                for (i = 0; i < lights.Length; i++)
                                {
                                    lights[i].enabled = true;
                                }
                            }
                            else
                            {
                                spamProtectTimer = 0;
                            }
                        }
                        spamProtectTimer += Time.deltaTime;
                        // Crouch can be toggled before spawning once the tutorial allows it and
                        // GodControl.unpauseTicker is above 2.
                        if (cInput.GetButtonDown("Crouch") && TutorialControl.canCrouch && GodControl.unpauseTicker > 2)
                        {
                            if (crouching == true)
                            {
                                crouching = false;
                            }
                            else
                            {
                                crouching = true;
                            }
                        }
                    }
                    else
                    {
                        // Eating is armed by a press, or by a hold of more than 0.3 seconds; in
                        // mashy smashy operations Steal fires bombs instead.
                        if (cInput.GetKeyDown("Steal") || (cInput.GetButton("Steal")) && holdEatTimer > 0.3f)
                        {
                            if (LevelControl.gameType == "operation")
                            {
                                if (!ChallengeControl.selectedOperation.mashySmashyMode)
                                {
                                    hitSteal = true;
                                    grabbingKey = true;
                                }
                            }
                            else
                            {
                                hitSteal = true;
                                grabbingKey = true;
                            }
                        }
                        // While playing a mashy smashy operation, Steal throws bombs: only with
                        // the platform at 0, at most one every 0.05 seconds, and at most 250 since
                        // the last teleport+ activation while teleporting.
                        if (LevelControl.gameType == "operation" && GodControl.levelStatus == "playing" && ChallengeControl.selectedOperation.mashySmashyMode)
                        {
                            bombShootTimer += Time.deltaTime;
                            if (cInput.GetKeyDown("Steal") || (cInput.GetKey("Steal")) && holdEatTimer > 0.3f)
                            {
                                if (ElevatorControl.platformPosition == 0 && bombShootTimer > 0.05f)
                                {
                                    if (!teleporting || teleBombs < 250)
                                    {
                                        teleBombs++;
                                        ThrowBomb();
                                        bombShootTimer = 0;
                                    }
                                }
                            }
                        }
                        // End of the eat window. If no collision found an obstacle, the code looks
                        // for one by casting.
                        if (stealing > 0)
                        {
                            stealing--;
                            if (stealing == 0 && newObstaclesStolen == 0)
                            {
                                // An object directly above (within 1 unit upward) claims both the
                                // player's tile and that object's tile.
                                if (rigidbody.SweepTest(Vector3.up, out hit, 1f))
                                {
                                    grabTiles.Add(new Vector2(Mathf.Floor(transform.position.x), Mathf.Floor(transform.position.z)));
                                    grabTiles.Add(new Vector2(Mathf.Floor(hit.transform.position.x), Mathf.Floor(hit.transform.position.z)));
                                }
                                else
                                {
                                    ok = false;
                                    // Thin 0.3 radius cast on layer 8 that skips Permawall-tagged
                                    // hits.
                                    hits = Physics.SphereCastAll(new Vector3(transform.position.x, 4, transform.position.z), 0.3f, -Vector3.up, 4, 256);
                                    for (i = 0; i < hits.Length; i++)
                                    {
                                        if (hits[i].collider.tag != "Permawall")
                                        {
                                            hitPoint = new Vector2(hits[i].point.x, hits[i].point.z);
                                            dir = new Vector2(hitPoint.x - transform.position.x, hitPoint.y - transform.position.z);
                                            // Here the push is 15% of the offset rather than a
                                            // fixed 0.15 units; for example, a hit 0.3 units east
                                            // of the player moves out to 0.345.
                                            hitPoint += dir * 0.15f;
                                            ok2 = false;
                                            // Line of sight: the hit counts if the layer-8
                                            // linecast from the head reaches nothing, or if its
                                            // first hit is the same object.
                                            if (Physics.Linecast(headLocation.position, hits[i].point, out hit, 256))
                                            {
                                                if (hit.transform == hits[i].transform)
                                                {
                                                    ok2 = true;
                                                }
                                            }
                                            else
                                            {
                                                ok2 = true;
                                            }
                                            // Placed blocks count only on a tap of Steal, not on a
                                            // hold.
                                            if (hits[i].transform.tag == "PlacedBlock" && !tappingEat)
                                            {
                                                ok2 = false;
                                            }
                                            if (ok2)
                                            {
                                                ok = true;
                                                grabTiles.Add(new Vector2(Mathf.Floor(hitPoint.x), Mathf.Floor(hitPoint.y)));
                                            }
                                        }
                                    }
                                    if (!ok)
                                    {
                                        // Wider radius 1 fallback with the same line-of-sight and
                                        // placed-block rules, used when the thin cast accepted
                                        // nothing. Permawall tiles found here are dropped later by
                                        // the map check.
                                        hits = Physics.SphereCastAll(new Vector3(transform.position.x, 4, transform.position.z), 1, -Vector3.up, 4, 256);
                                        for (i = 0; i < hits.Length; i++)
                                        {
                                            hitPoint = new Vector2(hits[i].point.x, hits[i].point.z);
                                            dir = new Vector2(hitPoint.x - transform.position.x, hitPoint.y - transform.position.z);
                                            hitPoint += dir * 0.15f;
                                            ok2 = false;
                                            if (Physics.Linecast(headLocation.position, hits[i].point, out hit, 256))
                                            {
                                                if (hit.transform == hits[i].transform)
                                                {
                                                    ok2 = true;
                                                }
                                            }
                                            else
                                            {
                                                ok2 = true;
                                            }
                                            if (hits[i].transform.tag == "PlacedBlock" && !tappingEat)
                                            {
                                                ok2 = false;
                                            }
                                            if (ok2)
                                            {
                                                grabTiles.Add(new Vector2(Mathf.Floor(hitPoint.x), Mathf.Floor(hitPoint.y)));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Collected tiles are processed only outside teleport+, with the platform
                        // at 0 and eating allowed by the tutorial.
                        if (!teleporting && ElevatorControl.platformPosition == 0 && TutorialControl.canEat)
                        {
                            if (grabTiles.Count > 0 && stealing == 0)
                            {
                                grabObjects = new List<GameObject>();
                                GameObject newObject = null;
                                TileTracker nextTracker = null;
                                for (i = 0; i < grabTiles.Count; i++)
                                {
                                    // Rounds the stored coordinates to whole numbers before they
                                    // are used as map indices.
                                    grabTiles[i] = new Vector2(Mathf.RoundToInt(grabTiles[i].x), Mathf.RoundToInt(grabTiles[i].y));
                                    newObject = null;
                                    // Only tiles inside the level whose map entry is set and is
                                    // not "permawall" are considered.
                                    if (grabTiles[i].x >= 0 && grabTiles[i].x < GodControl.levelWidth && grabTiles[i].y >= 0 && grabTiles[i].y < GodControl.levelHeight && GodControl.map[(int)grabTiles[i].x, (int)grabTiles[i].y] != null && GodControl.map[(int)grabTiles[i].x, (int)grabTiles[i].y] != "permawall")
                                    {
                                        // The layer-1 object of a tile is collected first. Only
                                        // when there is none, or it was already collected, is the
                                        // layer-0 object taken as newObject.
                                        if (GodControl.tileObjects[(int)grabTiles[i].x, (int)grabTiles[i].y, 1] != null)
                                        {
                                            if (grabObjects.IndexOf(GodControl.tileObjects[(int)grabTiles[i].x, (int)grabTiles[i].y, 1]) == -1)
                                            {
                                                grabObjects.Add(GodControl.tileObjects[(int)grabTiles[i].x, (int)grabTiles[i].y, 1]);
                                            }
                                            else if (GodControl.tileObjects[(int)grabTiles[i].x, (int)grabTiles[i].y, 0] != null)
                                            {
                                                if (grabObjects.IndexOf(GodControl.tileObjects[(int)grabTiles[i].x, (int)grabTiles[i].y, 0]) == -1)
                                                {
                                                    newObject = GodControl.tileObjects[(int)grabTiles[i].x, (int)grabTiles[i].y, 0];
                                                    grabObjects.Add(newObject);
                                                }
                                            }
                                        }
                                        else if (GodControl.tileObjects[(int)grabTiles[i].x, (int)grabTiles[i].y, 0] != null)
                                        {
                                            if (grabObjects.IndexOf(GodControl.tileObjects[(int)grabTiles[i].x, (int)grabTiles[i].y, 0]) == -1)
                                            {
                                                newObject = GodControl.tileObjects[(int)grabTiles[i].x, (int)grabTiles[i].y, 0];
                                                grabObjects.Add(newObject);
                                            }
                                        }
                                    }
                                    // A newly found layer-0 object pulls in the layer-1 objects on
                                    // every tile its TileTracker lists, so the whole group is
                                    // highlighted together.
                                    if (newObject != null)
                                    {
                                        if (TutorialControl.HasReadTutorial("player move"))
                                        {
                                            TutorialControl.ShowTutorial("furniture", newObject.transform);
                                        }
                                        nextTracker = (TileTracker)newObject.GetComponent(typeof(TileTracker));
                                        if (nextTracker != null)
                                        {
                                            for (j = 0; j < nextTracker.tiles.Length; j++)
                                            {
                                                if (GodControl.tileObjects[(int)nextTracker.tiles[j].x, (int)nextTracker.tiles[j].y, 1] != null && grabObjects.IndexOf(GodControl.tileObjects[(int)nextTracker.tiles[j].x, (int)nextTracker.tiles[j].y, 1]) == -1)
                                                {
                                                    grabObjects.Add(GodControl.tileObjects[(int)nextTracker.tiles[j].x, (int)nextTracker.tiles[j].y, 1]);
                                                }
                                            }
                                        }
                                    }
                                }
                                // The shine is skipped in boss stage 5 of ending level 2, in mashy
                                // smashy mode and with the VertexLit rendering path. Objects that
                                // already shine have their lifeTime refreshed to 3.
                                bool showJuice = true;
                                if (GodControl.endingLevel == 2 && BossControl.currentStage == 5)
                                {
                                    showJuice = false;
                                }
                                if (LevelControl.gameType == "operation" && ChallengeControl.selectedOperation.mashySmashyMode)
                                {
                                    showJuice = false;
                                }
                                if (showJuice && Camera.main.renderingPath != RenderingPath.VertexLit)
                                {
                                    for (i = 0; i < grabObjects.Count; i++)
                                    {
                                        FurnitureShineControl newShine = (FurnitureShineControl)grabObjects[i].GetComponent(typeof(FurnitureShineControl));
                                        if (newShine == null)
                                        {
                                            grabObjects[i].AddComponent(typeof(FurnitureShineControl));
                                        }
                                        else
                                        {
                                            newShine.lifeTime = 3;
                                        }

                                    }
                                }

                                // Tiles are eaten only when Steal armed this window; otherwise the
                                // pass only highlighted them.
                                if (hitSteal)
                                {
                                    lightMode = "steal";
                                    lightTimer = 1;
                                    for (i = 0; i < grabTiles.Count; i++)
                                    {
                                        GodControl.StealTile(grabTiles[i]);
                                    }
                                }
                            }
                            // Once the window has ended, it restarts with a count of 2, cleared
                            // lists and no pending steal.
                            if (stealing == 0)
                            {
                                hitSteal = false;
                            }
                            if (stealing == 0)
                            {
                                stealing = 2;
                                newObstaclesStolen = 0;
                                grabTiles = new List<Vector2>();
                                grabObjects = new List<GameObject>();
                            }
                        }
                        // Standing up after spawning requires 1 unit of clear space above;
                        // crouching requires tutorial permission.
                        if (cInput.GetButtonDown("Crouch"))
                        {
                            if (crouching == true)
                            {
                                if (!rigidbody.SweepTest(Vector3.up, out hit, 1f))
                                {
                                    crouching = false;
                                }
                            }
                            else if (TutorialControl.canCrouch)
                            {
                                crouching = true;
                                TutorialControl.CloseTutorial("player move");
                            }
                        }
                        // The crouch animation plays backward from its end pose at speed 2.4 to
                        // stand, or forward from the start to crouch. The normalizedTime checks
                        // keep it from restarting mid-play.
                        if (!crouching)
                        {
                            if (heroGraphic.animation["Crouch"].normalizedTime >= 1)
                            {
                                heroGraphic.animation["Crouch"].normalizedTime = 1;
                                heroGraphic.animation["Crouch"].speed = -2.4f;
                                heroGraphic.animation.CrossFade("Crouch");
                                crouchUpSound.Play();
                            }
                        }
                        else
                        {
                            if (heroGraphic.animation["Crouch"].normalizedTime <= 0)
                            {
                                heroGraphic.animation["Crouch"].normalizedTime = 0;
                                heroGraphic.animation["Crouch"].speed = 2.4f;
                                heroGraphic.animation.CrossFade("Crouch");
                                crouchDownSound.Play();
                            }
                        }
                        // Still invisibility ends through UseGadget, subject to the 0.75 second
                        // spam rule. Its timer is zeroed so the invisibility block below turns the
                        // player visible this frame.
                        if (invisibility == 1)
                        {
                            if (cInput.GetButtonDown("UseGadget"))
                            {
                                if (spamProtectTimer > 0.75f)
                                {
                                    cancelItems = true;
                                    invisibilityTimer = 0;
                                    if (freebieInvisible)
                                    {
                                        freebieInvisible = false;
                                        TutorialControl.CloseTutorial("freebie");
                                    }
                                }
                                else
                                {
                                    spamProtectTimer = 0;
                                }
                            }
                            spamProtectTimer += Time.deltaTime;
                        }
                        else if (teleporting)
                        {
                            // teleport+ mode: the player moves freely and a UseGadget press lands
                            // on the current tile.
                            spamProtectTimer += Time.deltaTime;
                            teleTarget = null;
                            toTarget = new Vector2(Mathf.Floor(transform.position.x), Mathf.Floor(transform.position.z));
                            ok = false;
                            // With a tagger selected, UseGadget tags enemies instead of confirming
                            // the landing.
                            if (inventory.Count > 0 && inventory[selectedGadget].type == "tagger")
                            {
                                ok = true;
                            }
                            // A freebie teleport is kept within 3.5 units of where it started and
                            // held at height 0.
                            if (freebieTeleport)
                            {
                                if ((transform.position - startTeleportPosition).magnitude > 3.5f)
                                {
                                    transform.position = startTeleportPosition + (transform.position - startTeleportPosition).normalized * 3.5f;
                                    transform.position = new Vector3(transform.position.x, 0, transform.position.z);
                                }
                            }
                            // Landing is refused on permawall tiles and is subject to the 0.75
                            // second spam rule.
                            if (cInput.GetButtonDown("UseGadget") && GodControl.map[(int)toTarget.x, (int)toTarget.y] != "permawall" && !ok)
                            {
                                if (spamProtectTimer > 0.75f)
                                {
                                    ok2 = true;
                                    // A gadget tile is refused only when the inventory is full.
                                    // Inventory, scanner and multiplier tiles need the objective
                                    // complete and the burglary goal met.
                                    if (GodControl.map[(int)toTarget.x, (int)toTarget.y] == "gadget")
                                    {
                                        if (inventory.Count == inventorySlots)
                                        {
                                            ok2 = false;
                                        }
                                    }
                                    else if (GodControl.map[(int)toTarget.x, (int)toTarget.y] == "inventory" || GodControl.map[(int)toTarget.x, (int)toTarget.y] == "scanner" || GodControl.map[(int)toTarget.x, (int)toTarget.y] == "multiplier")
                                    {
                                        if (!GodControl.objectiveComplete || !(GodControl.stolenObstacles >= GodControl.totalObstacles * godScript.burglaryGoal))
                                        {
                                            ok2 = false;
                                        }
                                    }
                                    if (ok2)
                                    {
                                        // StealTile is applied twice to the landing tile unless
                                        // the map marks it as air.
                                        if (GodControl.map[(int)toTarget.x, (int)toTarget.y] != "air")
                                        {
                                            GodControl.StealTile(toTarget);
                                            GodControl.StealTile(toTarget);
                                        }
                                        teleportPlusDeactivateSound.Play();
                                        teleportLoopSound.Stop();
                                        teleporting = false;
                                        freebieTeleport = false;
                                        // Consumes this press so the gadget block below does not
                                        // also use it.
                                        cancelItems = true;
                                        TeleportFlashControl.flashAlpha = 1;
                                        for (i = 0; i < renderers.Length; i++)
                                        {
                                            renderers[i].material = standardMaterial;
                                        }
                                        myCollider.center = new Vector3(myCollider.center.x, 2, myCollider.center.z);
                                        Instantiate(teleportPrefab, startTeleportPosition, Quaternion.identity);
                                        // The path angle in degrees orients the effects at both
                                        // ends. Example: a move straight along +z gives 90, so the
                                        // from-effect gets yaw 0 and the to-effect yaw 180.
                                        intensity = Mathf.Atan2(transform.position.z - startTeleportPosition.z, -(transform.position.x - startTeleportPosition.x)) * 180f / Mathf.PI;
                                        Instantiate(teleportFromEffect, startTeleportPosition, Quaternion.Euler(0, intensity - 90, 0));
                                        Instantiate(teleportPrefab, transform.position, Quaternion.identity);
                                        Instantiate(teleportToEffect, transform.position, Quaternion.Euler(0, intensity + 90, 0));
                                    }
                                    else
                                    {
                                        teleportMisfireSound.Play();
                                    }
                                }
                                else
                                {
                                    spamProtectTimer = 0;
                                }
                            }
                        }
                        if (equipped != null && !vacuumDeath)
                        {
                            // Gadgets are used outside teleport+ mode; the tagger also works
                            // inside it.
                            if (!teleporting || equipped.type == "tagger")
                            {
                                if (cInput.GetButtonDown("UseGadget") && !cancelItems && GodControl.levelStatus == "playing")
                                {
                                    // On ending level 1, UseGadget only triggers the gate flash
                                    // and marks every slot as out of charge.
                                    if (GodControl.endingLevel == 1)
                                    {
                                        EndingGateControl.doFlash = true;
                                        inventoryFull = true;
                                    }
                                    else if (equipped.charge >= 100 || equipped.maxCharge == 0)
                                    {
                                        TutorialControl.CloseTutorial("pick up gadget");
                                        ok2 = false;
                                        bool blocked = false;
                                        // The tagger never sets ok2, so tagging costs no charge
                                        // here.
                                        if (equipped.type == "tagger")
                                        {
                                            int targetsTagged = 0;
                                            for (i = 0; i < GodControl.untaggedEnemies.Count; i++)
                                            {
                                                // While teleporting, tagging stops after 5 tags
                                                // since teleport+ began.
                                                if (teleTags < 5 || !teleporting)
                                                {
                                                    teleTarget = GodControl.untaggedEnemies[i];
                                                    tDir = new Vector2(transform.position.x - teleTarget.position.x, transform.position.z - teleTarget.position.z);
                                                    // Only untagged enemies within 2 units horizontally
                                                    // can be tagged.
                                                    if (tDir.magnitude < 2)
                                                    {
                                                        blocked = false;
                                                        // blocked is set true, which allows the tag, when
                                                        // the layer-8 linecast from the head reaches
                                                        // nothing, or when its first hit is tagged Laser.
                                                        if (!Physics.Linecast(headLocation.position, teleTarget.position, out hit, 256))
                                                        {
                                                            blocked = true;
                                                        }
                                                        else if (hit.collider.tag == "Laser")
                                                        {
                                                            blocked = true;
                                                        }

                                                        if (blocked)
                                                        {
                                                            targetsTagged++;
                                                            if (teleporting)
                                                            {
                                                                teleTags++;
                                                                UnlockControl.UnlockOperation("ODDITY: Teleport Festival");
                                                            }
                                                            nextLine = (LineConnectorControl)((GameObject)Instantiate(tagLinePrefab, headLocation.position, Quaternion.identity)).GetComponent(typeof(LineConnectorControl));
                                                            nextLine.targetOffset = teleTarget.position - headLocation.position;
                                                            nextLine.targetOffset.y = 1 - headLocation.position.y;
                                                            nextLine.transform1 = headLocation;
                                                            nextLine.transform2 = teleTarget;
                                                            // The enemy moves from the untagged to the tagged
                                                            // list; stepping i back keeps the next enemy from
                                                            // being skipped.
                                                            GodControl.untaggedEnemies.RemoveAt(i);
                                                            GodControl.taggedEnemies.Add(teleTarget);
                                                            i--;
                                                        }
                                                    }
                                                }
                                            }
                                            // No tag made: the slot shows no charge and the
                                            // misfire sound plays.
                                            if (targetsTagged == 0)
                                            {
                                                InterfaceControl.inventorySlots[selectedGadget].noCharge = true;
                                                taggerMisfireSound.Play();
                                            }
                                            else
                                            {
                                                taggerTagSound.Play();
                                            }
                                        }
                                        else if (equipped.type == "invisible")
                                        {
                                            // Still invisibility: movement stops and the timer
                                            // does not run until UseGadget is pressed again after
                                            // the spam delay.
                                            Instantiate(invisiblePoofPrefab, transform.position, Quaternion.Euler(-90, 0, 0));
                                            invisibility = 1;
                                            spamProtectTimer = 0;
                                            invisibilityTimer = invisibleTime;
                                            invisibleActivateSound.Play();
                                            ok2 = true;
                                        }
                                        else if (equipped.type == "invisible+")
                                        {
                                            // Timed invisibility: movement stays allowed and the
                                            // timer runs down from invisibleTime.
                                            Instantiate(invisiblePoofPrefab, transform.position, Quaternion.Euler(-90, 0, 0));
                                            InterfaceControl.AddTimer("invisible");
                                            invisibility = 2;
                                            invisiblePlusActivateSound.Play();
                                            invisibleLoopSound.Play();
                                            invisibilityTimer = invisibleTime;
                                            ok2 = true;
                                        }
                                        else if (equipped.type == "sprint")
                                        {
                                            // Using sprint while already sprinting unlocks the
                                            // Sprint+ operation and restarts the timer.
                                            InterfaceControl.AddTimer("sprint");
                                            if (sprint != 0)
                                            {
                                                UnlockControl.UnlockOperation("MANDATORY: Sprint+");
                                            }
                                            sprint = 1;
                                            sprintActivateSound.Play();
                                            sprintTimer = sprintTime;
                                            ok2 = true;
                                        }
                                        else if (equipped.type == "sprint+")
                                        {
                                            InterfaceControl.AddTimer("sprint");
                                            if (sprint != 0)
                                            {
                                                UnlockControl.UnlockOperation("MANDATORY: Sprint+");
                                            }
                                            // sprint+ forces the player to crouch but keeps full
                                            // speed.
                                            sprint = 2;
                                            sprintPlusActivateSound.Play();
                                            sprintTimer = sprintTime;
                                            ok2 = true;
                                        }
                                        else if (equipped.type == "teleport")
                                        {
                                            // Uses the target chosen by the aim code near the end
                                            // of the previous Update. It pays its own charge here
                                            // because ok2 stays false.
                                            if (canTeleport)
                                            {
                                                if (LevelControl.gameType == "challenge" || LevelControl.gameType == "single")
                                                {
                                                    if (!ChallengeControl.selectedChallenge.infiniteCharge)
                                                    {
                                                        equipped.charge -= 100;
                                                    }
                                                }
                                                else
                                                {
                                                    equipped.charge -= 100;
                                                }
                                                teleportBlinkSound.Play();
                                                GodControl.StealTile(teleportTile);
                                                GodControl.StealTile(teleportTile);
                                                Instantiate(teleportPrefab, transform.position, Quaternion.identity);
                                                intensity = Mathf.Atan2(teleportTile.y + 0.5f - transform.position.z, -(teleportTile.x + 0.5f - transform.position.x)) * 180f / Mathf.PI;
                                                Instantiate(teleportFromEffect, transform.position, Quaternion.Euler(0, intensity - 90, 0));
                                                // The player jumps to the centre of the target tile.
                                                // The art position is synced so the graphic does not
                                                // slide across.
                                                transform.position = new Vector3(teleportTile.x + 0.5f, transform.position.y, teleportTile.y + 0.5f);
                                                characterArtPosition = transform.position;
                                                Instantiate(teleportPrefab, transform.position, Quaternion.identity);
                                                Instantiate(teleportToEffect, transform.position, Quaternion.Euler(0, intensity + 90, 0));
                                            }
                                            else
                                            {
                                                // A refused target costs nothing, marks the slot as
                                                // out of charge, and shows a blocked marker over the
                                                // tile.
                                                teleportMisfireSound.Play();
                                                InterfaceControl.inventorySlots[selectedGadget].noCharge = true;
                                                Instantiate(teleportBlockedPrefab, new Vector3(teleportTile.x + 0.5f, 0.5f, teleportTile.y + 0.5f), Quaternion.Euler(-90, 0, 0));
                                            }
                                        }
                                        else if (equipped.type == "teleport+")
                                        {
                                            // Enters teleport+ mode: the collider is raised, the
                                            // start is recorded, and the tag and bomb counters
                                            // restart.
                                            teleporting = true;
                                            teleportPlusActivateSound.Play();
                                            teleportLoopSound.Play();
                                            teleTags = 0;
                                            teleBombs = 0;
                                            myCollider.center = new Vector3(myCollider.center.x, 8, myCollider.center.z);
                                            ok2 = true;
                                            TeleportFlashControl.flashAlpha = 1;
                                            startTeleportPosition = transform.position;
                                        }
                                        else if (equipped.type == "dig" || equipped.type == "dig+")
                                        {
                                            // The dig is settled over the next physics steps by
                                            // OnCollisionStay and FixedUpdate, which also pay its
                                            // charge.
                                            digging = 2;
                                            if (equipped.type == "dig+")
                                            {
                                                digPlus = true;
                                            }
                                            else
                                            {
                                                digPlus = false;
                                            }
                                            newPermawallsStolen = 0;
                                        }
                                        else if (equipped.type == "hologram")
                                        {
                                            godScript.MakeHologram(new Vector2(transform.position.x,transform.position.z));
                                            ok2 = true;
                                        }
                                        else if (equipped.type == "blocks" || equipped.type == "blocks+")
                                        {
                                            // blocks and blocks+ both call PlaceBlock with an
                                            // empty type on the current tile; a failed placement
                                            // costs nothing.
                                            if (godScript.PlaceBlock(new Vector2(Mathf.Floor(transform.position.x), Mathf.Floor(transform.position.z)), ""))
                                            {
                                                ok2 = true;
                                                blockSpawnSound.Play();
                                            }
                                            else
                                            {
                                                blockMisfireSound.Play();
                                            }
                                        }
                                        else if (equipped.type == "stun")
                                        {
                                            // Sets a trap at height 1 and registers it in
                                            // GodControl.traps. Inside the boss oven on ending
                                            // level 2 it moves the boss to stage 4.
                                            GameObject newTrap = (GameObject)Instantiate(trapPrefab, new Vector3(transform.position.x, 1f, transform.position.z), Quaternion.identity);
                                            stunDeploySound.Play();
                                            GodControl.traps.Add(newTrap.transform);
                                            if (GodControl.endingLevel == 2 && BossControl.playerInsideOven)
                                            {
                                                BossControl.currentStage = 4;
                                            }
                                            ok2 = true;
                                        }
                                        else if (equipped.type == "quickcharge+")
                                        {
                                            // Fills every other chargeable gadget that is not
                                            // already full. If nothing needed filling, ok2 stays
                                            // false and no charge is spent.
                                            ok2 = false;
                                            for (i = 0; i < inventory.Count; i++)
                                            {
                                                if (inventory[i].maxCharge > 0 && inventory[i].type != "quickcharge+" && inventory[i].charge != inventory[i].maxCharge)
                                                {
                                                    inventory[i].charge = inventory[i].maxCharge;
                                                    ok2 = true;
                                                }
                                            }
                                        }

                                        // Gadgets that succeeded pay 100 charge, except in
                                        // infinite-charge challenges.
                                        if (ok2)
                                        {
                                            if (LevelControl.gameType == "challenge" || LevelControl.gameType == "single")
                                            {
                                                if (!ChallengeControl.selectedChallenge.infiniteCharge)
                                                {
                                                    equipped.charge -= 100;
                                                }
                                            }
                                            else
                                            {
                                                equipped.charge -= 100;
                                            }
                                        }
                                        else if (equipped.type != "dig" && equipped.type != "dig+" && equipped.type != "teleport" && equipped.type != "tagger")
                                        {
                                            InterfaceControl.inventorySlots[selectedGadget].noCharge = true;
                                        }
                                    }
                                    else
                                    {
                                        // Not enough charge: the slot shows it and the recharging
                                        // tutorial is offered.
                                        InterfaceControl.inventorySlots[selectedGadget].noCharge = true;
                                        TutorialControl.ShowTutorial("recharging", headLocation);
                                    }
                                }
                            }
                        }
                        if (inventoryFull)
                        {
                            inventoryFull = false;
                            for (i = 0; i < InterfaceControl.inventorySlots.Count; i++)
                            {
                                InterfaceControl.inventorySlots[i].noCharge = true;
                            }
                            TutorialControl.ShowTutorial("use gadget", headLocation);
                        }
                    }
                }
                // While invisible, each renderer gets a random alpha of
                // Random.value^(timer/invisibleTime)*0.3+0.25, which stays between 0.25 and 0.55.
                // As the timer runs down the exponent shrinks and alpha settles near 0.55; for
                // example, at half time a roll of 0.25 gives 0.4.
                if (invisibility != 0)
                {
                    float invisAlpha = invisibilityTimer / invisibleTime;
                    // Alpha rerolls are skipped while time is stopped, so a paused game does not
                    // flicker.
                    if (Time.timeScale != 0)
                    {
                        for (i = 0; i < renderers.Length; i++)
                        {
                            renderers[i].material = invisibleMaterial;
                            float oldAlpha = Mathf.Pow(Random.value, invisAlpha) * 0.3f + 0.25f;
                            Color color = renderers[i].material.color;
                            color.a = oldAlpha;
                            renderers[i].material.color = color;
                        }
                    }
                    // Only timed invisibility counts down; still invisibility waits for its timer
                    // to be zeroed by UseGadget.
                    if (invisibility == 2)
                    {
                        invisibilityTimer -= Time.deltaTime;
                    }
                    if (invisibilityTimer <= 0)
                    {
                        Instantiate(invisiblePoofPrefab, transform.position, Quaternion.Euler(-90, 0, 0));
                        invisibility = 0;
                        invisibleLoopSound.Stop();
                        invisibleDeactivateSound.Play();
                        for (i = 0; i < renderers.Length; i++)
                        {
                            renderers[i].material = standardMaterial;
                        }
                    }
                }
                // sprint+ keeps forcing the crouch each frame.
                if (sprint != 0 && health > 0 && spawned)
                {
                    if (sprint == 2)
                    {
                        crouching = true;
                    }
                    if (sprint == 2 || !crouching)
                    {
                        if (invisibility != 1)
                        {
                            sprintTimer -= Time.deltaTime;
                        }
                        // Sprint particles scale with speed: 0 at rest, 20 at speed 2, and capped
                        // at 40 from speed 4.
                        sprintEffect.emissionRate = Mathf.Lerp(0, 40, rigidbody.velocity.magnitude / 4f);
                    }
                    else
                    {
                        if (invisibility != 1)
                        {
                            sprintTimer -= Time.deltaTime / 2.5f;
                        }
                        sprintEffect.emissionRate = 0;
                    }
                    if (sprintTimer <= 0)
                    {
                        sprint = 0;
                        sprintDeactivateSound.Play();
                    }
                }
                else
                {
                    sprintEffect.emissionRate = 0;
                }
                // Challenges with alwaysSprint refill the sprint every frame, so it never runs
                // out.
                if (LevelControl.gameType == "challenge" || LevelControl.gameType == "single")
                {
                    if (ChallengeControl.selectedChallenge.alwaysSprint)
                    {
                        sprint = 1;
                        sprintTimer = sprintTime;
                    }
                }
                // Aim for the normal teleport, computed after the use code, so the next frame's
                // UseGadget reads this frame's target.
                teleportX.renderer.enabled = false;
                if (equipped != null && equipped.type == "teleport")
                {
                    newAngle = -cameraScript.goalRot * Mathf.PI / 180;
                    newAngle += Mathf.Atan2(cInput.GetAxisRaw("Vertical"), cInput.GetAxisRaw("Horizontal"));
                    if (Mathf.Abs(Mathf.Round(newAngle / Mathf.PI * 8) * Mathf.PI / 8 - Mathf.Round(newAngle / Mathf.PI * 2) * Mathf.PI / 2) < 0.28559935f)
                    {
                        newAngle = Mathf.Round(newAngle / Mathf.PI * 2) * Mathf.PI / 2;
                    }
                    // Unlike movement, stick magnitude is not scaled up here, so partial input
                    // shortens the jump. Example: input 0.5 with teleportDistance 4 travels 2.
                    float speed = Mathf.Sqrt(cInput.GetAxisRaw("Horizontal") * cInput.GetAxisRaw("Horizontal") + cInput.GetAxisRaw("Vertical") * cInput.GetAxisRaw("Vertical"));
                    if (speed > 1)
                    {
                        speed = 1;
                    }
                    teleportTile = new Vector2();
                    canTeleport = false;
                    if (speed > 0)
                    {
                        teleportTile.x = transform.position.x;
                        teleportTile.y = transform.position.z;
                        teleportTile.x += Mathf.Cos(newAngle) * speed * teleportDistance;
                        teleportTile.y += Mathf.Sin(newAngle) * speed * teleportDistance;
                        if (teleportTile.x < 0)
                        {
                            teleportTile.x = 0;
                        }
                        if (teleportTile.x >= GodControl.levelWidth)
                        {
                            teleportTile.x = GodControl.levelWidth - 1f;
                        }
                        if (teleportTile.y < 0)
                        {
                            teleportTile.y = 0;
                        }
                        if (teleportTile.y >= GodControl.levelHeight)
                        {
                            teleportTile.y = GodControl.levelHeight - 1f;
                        }
                        // While the target tile is "outside", it steps back one unit at a time
                        // toward the player.
                        while (GodControl.map[(int)Mathf.Floor(teleportTile.x), (int)Mathf.Floor(teleportTile.y)] == "outside")
                        {
                            teleportTile.x -= Mathf.Cos(newAngle);
                            teleportTile.y -= Mathf.Sin(newAngle);
                        }
                        // Example: at (3.2, 5.7) aiming along +x with full input and distance 4,
                        // the point is (7.2, 5.7) and the tile is (7, 5).
                        teleportTile.x = Mathf.Floor(teleportTile.x);
                        teleportTile.y = Mathf.Floor(teleportTile.y);
                        teleportX.transform.position = Vector3.Lerp(teleportX.transform.position, new Vector3(teleportTile.x + 0.5f, 0.01f, teleportTile.y + 0.5f), 15 * Time.deltaTime);
                        // Permawall targets are refused. Gadget tiles need 100 charge or a free
                        // slot, and inventory, scanner and multiplier tiles need the objective
                        // complete and the burglary goal met.
                        if (GodControl.map[(int)teleportTile.x, (int)teleportTile.y] != "permawall")
                        {
                            if (GodControl.map[(int)teleportTile.x, (int)teleportTile.y] == "gadget")
                            {
                                if (equipped.charge >= 100 || inventory.Count < inventorySlots)
                                {
                                    canTeleport = true;
                                }
                            }
                            else if (GodControl.map[(int)teleportTile.x, (int)teleportTile.y] == "inventory" || GodControl.map[(int)teleportTile.x, (int)teleportTile.y] == "scanner" || GodControl.map[(int)teleportTile.x, (int)teleportTile.y] == "multiplier")
                            {
                                if (GodControl.objectiveComplete && !(GodControl.stolenObstacles < GodControl.totalObstacles * godScript.burglaryGoal))
                                {
                                    canTeleport = true;
                                }
                            }
                            else
                            {
                                canTeleport = true;
                            }
                        }
                    }
                    else
                    {
                        // Without input there is no target; canTeleport stays false, so using the
                        // gadget misfires at the player's own spot.
                        teleportTile.x = transform.position.x - 0.5f;
                        teleportTile.y = transform.position.z - 0.5f;
                    }
                }
                if (health > maxHealth)
                {
                    health = maxHealth;
                }
                // Any drop since last frame is damage. It is softened by armor, and health is
                // pushed back up by the absorbed part.
                if (oldHealth > health)
                {
                    if (!bossDamage)
                    {
                        // Comparing whole hundredths means tiny losses within the same hundredth
                        // do not clear noDamageClear; 0.505 to 0.501 both floor to 50.
                        if (Mathf.Floor(oldHealth * 100) > Mathf.Floor(health * 100))
                        {
                            noDamageClear = false;
                        }
                    }
                    else
                    {
                        bossDamage = false;
                    }
                    // With n armors, resist is 1+n and the part absorbed is 1-3/(2+resist): 0 with
                    // no armor, 25% with one, 40% with two, 50% with three. Example: losing 0.2
                    // with one armor leaves a net loss of 0.15.
                    float resist = 1;
                    for (i = 0; i < inventory.Count; i++)
                    {
                        if (inventory[i].type == "armor")
                        {
                            resist += 1;
                        }
                    }
                    float damage = oldHealth - health;
                    health += damage * (1 - 3f / (2 + resist));
                    // The music receives twice the net loss, and an intensity raised by 100 times
                    // the loss per second, capped at 1.
                    MusicControl.ReportIntensity((oldHealth - health) * 2f, Mathf.Min(MusicControl.intensity + (oldHealth - health) * 100f * Time.deltaTime, 1f));
                }
                oldHealth = health;
                if (health <= 0)
                {
                    ok2 = true;
                    // Health cannot reach zero after victory; it is held at 0.01 instead.
                    if (GodControl.levelStatus == "victory")
                    {
                        health = 0.01f;
                        ok2 = false;
                    }
                    // The first freebie in inventory order saves the player, and the loop stops
                    // after removing it.
                    for (i = 0; i < inventory.Count; i++)
                    {
                        if (inventory[i].type == "freebie" || inventory[i].type == "freebie+")
                        {
                            ok2 = false;
                            freebieActivateSound.Play();
                            if (inventory[i].type == "freebie")
                            {
                                // A freebie revives at 0.25 health, or at a challenge's lower
                                // starting health, and leaves the player still-invisible until
                                // UseGadget is pressed.
                                health = 0.25f;
                                if (LevelControl.gameType == "challenge" && ChallengeControl.selectedChallenge.startingHealth < 0.25f)
                                {
                                    health = ChallengeControl.selectedChallenge.startingHealth;
                                }
                                invisibilityTimer = invisibleTime;
                                invisibility = 1;
                                freebieInvisible = true;
                                invisibleLoopSound.Play();
                                Instantiate(invisiblePoofPrefab, transform.position, Quaternion.Euler(-90, 0, 0));
                                TutorialControl.ShowTutorial("freebie", headLocation);
                            }
                            else
                            {
                                // A freebie+ revives at half of startingHealth rounded up to
                                // hundredths, for example 0.75 gives 0.38, and enters a freebie
                                // teleport tied to a line from the start point.
                                health = Mathf.Ceil(startingHealth * 100f / 2f) / 100f;
                                teleportLoopSound.Play();
                                teleporting = true;
                                freebieTeleport = true;
                                teleTags = 0;
                                myCollider.center = new Vector3(myCollider.center.x, 8, myCollider.center.z);
                                TeleportFlashControl.flashAlpha = 1;
                                startTeleportPosition = transform.position;
                                nextLine = (LineConnectorControl)((GameObject)Instantiate(tagLinePrefab, headLocation.position, Quaternion.identity)).GetComponent(typeof(LineConnectorControl));
                                nextLine.targetOffset = startTeleportPosition - headLocation.position;
                                nextLine.transform1 = headLocation;
                            }
                            inventory.RemoveAt(i);
                            rigidbody.velocity = Vector3.zero;
                            spamProtectTimer = 0;
                            break;
                        }
                    }
                    // With no freebie, the player dies: at once normally, or after 3 seconds
                    // during a vacuum death, with the effect at the boss.
                    if (ok2)
                    {
                        if (GodControl.levelStatus == "playing")
                        {
                            if (!vacuumDeath)
                            {
                                Instantiate(deathEffect, new Vector3(transform.position.x, 0, transform.position.z), Quaternion.Euler(-90f, 0f, 0f));
                                GodControl.levelStatus = "defeat";
                                dead = true;
                            }
                            else
                            {
                                vacuumDeathTimer += Time.deltaTime;
                                if (vacuumDeathTimer > 3f)
                                {
                                    Instantiate(deathEffect, new Vector3(GodControl.cBoss.transform.position.x, 2f, GodControl.cBoss.transform.position.z), Quaternion.Euler(-90f, 0f, 0f));
                                    GodControl.levelStatus = "defeat";
                                    dead = true;
                                    CameraControl.shake += 10;

                                }
                            }

                        }
                        bleedingOut = false;
                        for (i = 0; i < renderers.Length; i++)
                        {
                            renderers[i].enabled = false;
                        }
                        for (i = 0; i < lights.Length; i++)
                        {
                            lights[i].enabled = false;
                        }
                    }

                    // Screen position 4 units above the player, with y flipped for GUI
                    // coordinates.
                    iconPosition = Camera.main.WorldToScreenPoint(transform.position + new Vector3(0, 4, 0));
                    iconPosition.y = Screen.height - iconPosition.y;
                }
                // The springs computed in FixedUpdate are added into positions here each frame.
                characterArtPosition += characterArtVelocity * Time.deltaTime;
                brownianOffset += brownianVelocity * Time.deltaTime;
                //hero overhaul--------------------------------------------------------
                if (spawned)
                {
                    if (!vacuumDeath)
                    {
                        // The graphic sits at the trailing art position plus the wobble offset.
                        heroGraphic.position = new Vector3(characterArtPosition.x + brownianOffset.x, heroGraphic.position.y, heroGraphic.position.z);
                        heroGraphic.position = new Vector3(heroGraphic.position.x, heroGraphic.position.y, characterArtPosition.z + brownianOffset.y);
                    }
                    else
                    {
                        // During a vacuum death the graphic is pulled toward
                        // BossControl.vacuumTarget and turned so its up matches vacuumEndVector.
                        // While BossControl.eatingStun is set it instead animates upright.
                        if (BossControl.eatingStun)
                        {
                            heroGraphic.animation.enabled = true;
                            heroGraphic.rotation = Quaternion.identity;
                        }
                        else
                        {
                            heroGraphic.animation.enabled = false;
                            rigidbody.velocity = Vector3.zero;
                            heroGraphic.position = Vector3.Lerp(heroGraphic.position, BossControl.vacuumTarget, 4f * Time.deltaTime);
                            Quaternion diffRot = Quaternion.identity;
                            diffRot *= Quaternion.FromToRotation(Vector3.up, BossControl.vacuumEndVector);

                            heroGraphic.rotation = Quaternion.Slerp(heroGraphic.rotation, diffRot, 4f * Time.deltaTime);
                            if ((heroGraphic.position - BossControl.vacuumTarget).magnitude < 0.1f)
                            {
                                // Within 0.1 units of the target, health drops far below zero, so
                                // the death code above runs on the following frame.
                                health -= 666f;
                            }
                        }
                    }

                }
                float rollX = characterArtVelocity.x + brownianVelocity.x;
                float rollZ = characterArtVelocity.z + brownianVelocity.y;
                // The roll axis lies perpendicular to the combined art and wobble velocity.
                newAngle = Mathf.Atan2(rollZ, rollX) - Mathf.PI / 2f;
                float velocityMagnitude = Mathf.Sqrt(rollX * rollX + rollZ * rollZ);
                // Rotates the ball by velocity times rollMult times 0.6*pi degrees per second
                // about that axis.
                rollyBall.Rotate(new Vector3(Mathf.Cos(newAngle), 0, Mathf.Sin(newAngle)), velocityMagnitude * rollMult * 0.6f * Mathf.PI * Time.deltaTime, Space.World);

                // Leans the armature by four times the gap between body and art, minus the wobble,
                // so the graphic tips in the direction it is catching up.
                rollX = (transform.position - characterArtPosition).x * 4f - brownianOffset.x * brownianTilt;
                rollZ = (transform.position - characterArtPosition).z * 4f - brownianOffset.y * brownianTilt;
                if (spawned && !vacuumDeath)
                    armature.rotation = Quaternion.Slerp(armature.rotation, Quaternion.Euler(rollZ * tiltMult, 0, -rollX * tiltMult), tiltSmooth * Time.deltaTime);
            }
            currentItemHint = "";
            RaycastHit hitInfo = new RaycastHit();
            groundHeight = 0;
            // Four rays from height 1, spread 0.1 units around the player, look 2 units down on
            // mask 32768 (layer 15). The highest hit becomes the ground, or 0 when none hit.
            for (i = 0; i < 4; i++)
            {
                Vector3 offSet = Vector3.zero;
                offSet.x = new [] { -0.1f, -0.1f, 0.1f, 0.1f }[i];
                offSet.z = new [] { -0.1f, 0.1f, -0.1f, 0.1f }[i];
                if (Physics.Raycast(new Vector3(transform.position.x, 1, transform.position.z) + offSet, -Vector3.up, out hitInfo, 2, 32768))
                {
                    if (hitInfo.point.y > groundHeight)
                    {
                        groundHeight = hitInfo.point.y;
                    }
                }
            }
            // Gravity of 8 units per second squared; landing or being lifted by higher ground
            // snaps yPosition to the ground and zeroes rise.
            rise -= 8 * Time.deltaTime;
            yPosition += rise * Time.deltaTime;
            if (yPosition < groundHeight)
            {
                yPosition = groundHeight;
                rise = 0;
            }
            // Height is applied only with the platform at 0 and outside a vacuum death, where
            // other code positions the graphic.
            if (ElevatorControl.platformPosition == 0 && !vacuumDeath)
            {
                heroGraphic.position = new Vector3(heroGraphic.position.x, yPosition, heroGraphic.position.z);
            }
            //--------------------------------------------------------------------
        }
        // Clears the consumed-press flag at the end of every frame, so it affects only the frame
        // in which it was set.
        cancelItems = false;
    }

    /// <summary>
    /// Collects touched tiles for the eat and dig windows during each physics contact.
    /// </summary>
    public void OnCollisionStay(Collision collisionInfo)
    {
        Vector3 averageHit = new Vector3();
        Vector2 diff = new Vector2();
        bool obstacle = false;
        // Obstacles are objects on layer 8, or children of objects on layer 8.
        if (collisionInfo.gameObject.layer == 8)
        {
            obstacle = true;
        }
        else if (collisionInfo.transform.parent != null)
        {
            if (collisionInfo.transform.parent.gameObject.layer == 8)
            {
                obstacle = true;
            }
        }
        averageHit = Vector3.zero;
        // Eating by contact, only outside teleport+.
        if (stealing > 0)
        {
            if (obstacle && !teleporting)
            {
                float contacts = 0;
                RaycastHit hit = new RaycastHit();
                Collider ignore = null;
                // The object directly above is excluded here, because Update's sweep already
                // claims it separately.
                if (rigidbody.SweepTest(Vector3.up, out hit, 1f))
                {
                    ignore = hit.collider;
                }
                foreach (ContactPoint contact in collisionInfo.contacts)
                {
                    // Contacts count unless they are placed blocks without a tap, permawalls, or
                    // the object above.
                    if (contact.otherCollider.tag != "PlacedBlock" || tappingEat)
                    {
                        if (contact.otherCollider.tag != "Permawall")
                        {
                            if (contact.otherCollider != ignore)
                            {
                                averageHit += contact.point;
                                contacts += 1;
                            }
                        }
                    }
                }
                if (contacts > 0)
                {
                    averageHit /= contacts;
                    diff = new Vector2(averageHit.x - transform.position.x, averageHit.z - transform.position.z);
                    // The average contact is pushed outward by its own offset from the player,
                    // reaching into the touched tile. Example: player at (5.5, 5.5) and average
                    // contact at (5.9, 5.5) give (6.3, 5.5), which is tile (6, 5).
                    grabTiles.Add(new Vector2(Mathf.Floor(averageHit.x + diff.x), Mathf.Floor(averageHit.z + diff.y)));
                    // A non-zero count skips the cast fallback when the window ends.
                    newObstaclesStolen++;
                }
            }
        }
        averageHit = Vector3.zero;
        // Digging by contact uses the average of all contacts, pushed outward the same way as for
        // eating.
        if (digging > 0)
        {
            if (obstacle)
            {
                foreach (ContactPoint contact in collisionInfo.contacts)
                {
                    averageHit += contact.point;
                }
                averageHit /= collisionInfo.contacts.Length;
                diff = new Vector2(averageHit.x - transform.position.x, averageHit.z - transform.position.z);
                // A result of 1 means a wall was removed. Its food (doubled for dig+) is credited
                // here, while the charge is paid in FixedUpdate.
                if (GodControl.StealPermawall(new Vector2(Mathf.Floor(averageHit.x + diff.x), Mathf.Floor(averageHit.z + diff.y))) == 1)
                {
                    newPermawallsStolen++;
                    digSound.Play();
                    bool ok = true;
                    if (LevelControl.gameType == "challenge" && ChallengeControl.selectedChallenge.infiniteCharge)
                    {
                        ok = false;
                    }
                    if (ok)
                    {
                        if (digPlus)
                        {
                            GodControl.stolenObstacles += 2;
                            GodControl.totalFood += 2;
                        }
                        else
                        {
                            GodControl.stolenObstacles++;
                            GodControl.totalFood++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// In the game scene, when GodControl.scanlineAlpha is above 0.01 and cheat mode is on, draws a
    /// 100 pixel button column at the right edge. Each button adds an unlocked gadget if a slot is
    /// free.
    /// </summary>
    public void OnGUI()
    {
        if (Application.loadedLevelName == "game")
        {
            int i = 0;
            if (GodControl.scanlineAlpha > 0.01f)
            {
                if (cheatMode){
                    GUI.depth = 0;
                    string unlock = null;
                    GUILayout.BeginArea(new Rect(Screen.width - 100, 0, 100, Screen.height));
                    for (i = 0; i < godScript.unlockedItems.Length; i++){
                        unlock = godScript.unlockedItems[i];
                        // Entries ending in "+" also get a button for their base type, made by
                        // dropping the last character.
                        if (unlock.Substring(unlock.Length - 1, 1) == "+"){
                            if (GUILayout.Button(unlock.Substring(0, unlock.Length - 1))){
                                if (inventory.Count < inventorySlots){
                                    inventory.Add(new Gadget(unlock.Substring(0, unlock.Length - 1)));
                                }
                            }
                        }
                        if (GUILayout.Button(unlock)){
                            if (inventory.Count < inventorySlots){
                                inventory.Add(new Gadget(unlock));
                            }
                        }
                    }
                    GUILayout.EndArea();
                }
            }
        }
        else
        {
            // Outside the game scene only a cheat-mode notice is drawn.
            if (cheatMode)
            {
                GUI.Label(new Rect(0, 0, Screen.width, Screen.height), "Cheat mode active");
            }
        }
    }
}
