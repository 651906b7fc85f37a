/*
 * Runs a spinning laser trap with one or two beams that sweep around the parent, stop at the first
 * thing a raycast hits, and hurt the player. Start rolls easy or hard mode and builds the beams
 * from a shared prefab. FixedUpdate builds up the spin speed, and Update turns the parent by that
 * speed and does the per-frame work: it sizes and textures each beam, places sparks, flares and
 * lights, applies damage and music intensity, and moves a hum sound along each beam. On ending
 * level 2 the trap first rises from below over seven seconds. A positive stunTimer freezes the
 * spin and collapses the beams.
 */
using UnityEngine;

[System.Serializable]
public class LaserControl : MonoBehaviour {
    /// <summary>
    /// superOscillator starts true, and Update flips it on every unpaused frame so the beam texture
    /// is mirrored on alternate frames.
    /// </summary>
    public LaserControl() {
        superOscillator = true;
    }
    public Transform hero;
    /// <summary>
    /// Added to spin on each physics step, signed by dir. superSpinAccel replaces it in super mode.
    /// </summary>
    public float spinAccel;
    public float hardSpinAccel;
    public float superSpinAccel;
    /// <summary>
    /// In super mode this chance, scaled by 1.2, is rolled on every physics step to reverse dir.
    /// Ordinary mode never reverses.
    /// </summary>
    public float changeDirChance;
    /// <summary>
    /// Multiplies spin after each acceleration step, which caps the speed. With spinAccel 10 and
    /// spinDamp 0.9 the fixed point s = (s + 10) * 0.9 gives 90 degrees per second.
    /// </summary>
    public float spinDamp;
    /// <summary>
    /// Beam range. It sets the raycast length and the beam length on a miss, and it scales the
    /// music intensity, the texture window and the hum clamp.
    /// </summary>
    public float maxDist;
    public float damagePerSecond;
    public bool easyMode;
    public Texture hardLaserTexture;
    public Texture easyLaserTexture;
    public Texture easyLaserLowTexture;
    public Texture superLaserTexture;
    /// <summary>
    /// sparks, flares, damageSounds, humSounds and deferredLights are indexed by beam slot (0 is
    /// the low beam, 1 the high beam), so each needs at least two entries.
    /// </summary>
    public ParticleSystem[] sparks;
    public LensFlare[] flares;
    public AudioSource[] damageSounds;
    public AudioSource[] humSounds;
    public Light[] deferredLights;
    public Color greenLightColor;
    public Color blueLightColor;
    public Color redLightColor;
    public bool superMode;
    /// <summary>
    /// Slot 0 is the low beam at height 0.5 and slot 1 the high beam at 1.5. In easy mode only slot
    /// easyBeam is filled and the other slot stays null.
    /// </summary>
    private Transform[] beams;
    private Renderer[] renderers;
    private float goalRot;
    /// <summary>
    /// Either +1 or -1: the sign of the spin acceleration.
    /// </summary>
    private int dir;
    /// <summary>
    /// Yaw speed in degrees per second, because Update adds spin * deltaTime to eulerAngles.y.
    /// </summary>
    private float spin;
    /// <summary>
    /// While this is above 0, no new player hit effect spawns. Update sets it to 0.1 s after a
    /// frame that spawned one.
    /// </summary>
    private float damageEffectTimer;
    private bool hasSuperFlashed;
    /// <summary>
    /// Either 0 or 1: the single beam slot that easy mode uses. Hard mode uses both slots.
    /// </summary>
    private int easyBeam;
    private bool setStartRotation;
    [HideInInspector]
    public float stunTimer;
    [System.NonSerialized]
    public static GameObject beamPrefab;
    [System.NonSerialized]
    public static GameObject playerDamageEffect;
    [System.NonSerialized]
    public static GameObject superEffect;
    /// <summary>
    /// Runs from 0 to 1 during the spawn rise. A value of 1 or more means the trap is live.
    /// </summary>
    private float bossSpawnTimer;
    private bool superOscillator;
    public virtual void Start() {
        int i;
        // Needs an object tagged Player to exist when Start runs.
        hero = GameObject.FindWithTag("Player").transform;
        easyBeam = UnityEngine.Random.Range(0, 2);
        if ((beamPrefab == null)) {
            beamPrefab = Resources.Load("Laser Beam") as GameObject;
            playerDamageEffect = Resources.Load("Bullet Hit Player Effect") as GameObject;
            superEffect = Resources.Load("Super Sphere") as GameObject;
        }
        if (LevelControl.cLevel.autoDifficulty) {
            // Random.value below difficulty keeps hard mode, so a difficulty of 0.3 gives a hard
            // laser about 30% of the time.
            if (!(Random.value >= LevelControl.cLevel.difficulty)) {
                easyMode = false;
            }
            else {
                easyMode = true;
            }
        }
        else {
            if (!(Random.value >= 0.5f)) {
                easyMode = false;
            }
            else {
                easyMode = true;
            }
        }
        // A locked hard laser overrides either roll and forces easy mode.
        if (!UnlockControl.IsTrapUnlocked("hard laser")) {
            easyMode = true;
        }
        spin = 0;
        beams = new Transform[2];
        renderers = new Renderer[2];
        if (!(Random.value >= 0.5f)) {
            dir = 1;
        }
        else {
            dir = -1;
        }
        // Sparks start silent. Update raises their rate only while a beam hits something within
        // 90% of its range.
        sparks[0].emissionRate = 0;
        sparks[1].emissionRate = 0;
        GameObject beam = null;
        float angle = 0;
        Vector3 angles = default(Vector3);
        int length = 0;
        Vector3 scale = default(Vector3);
        if (easyMode) {
            // The easy beam sits at 0.5 + easyBeam, so easyBeam 1 gives height 1.5 in slot 1 with
            // the normal easy texture, and easyBeam 0 gives height 0.5 with the low texture.
            beam = ((GameObject)(UnityEngine.Object.Instantiate(beamPrefab, (transform.position + new Vector3(0, 0.5f + 1 * easyBeam, 0)), Quaternion.identity)));
            beam.transform.parent = transform;
            angle = 0;
            angles = beam.transform.localEulerAngles;
            angles.y = angle;
            beam.transform.localEulerAngles = angles;
            length = 10;
            scale = beam.transform.localScale;
            scale.x = length;
            beam.transform.localScale = scale;
            beams[easyBeam] = beam.transform;
            renderers[easyBeam] = ((Renderer)beam.GetComponentInChildren(typeof(Renderer)));
            if (easyBeam == 0) {
                renderers[easyBeam].material.mainTexture = easyLaserLowTexture;
            }
            else {
                renderers[easyBeam].material.mainTexture = easyLaserTexture;
            }
        }
        if (!easyMode) {
            // Hard mode fills both slots. Both beams end with hardLaserTexture, because the
            // assignments at the end of this block replace the earlier one.
            beam = ((GameObject)(UnityEngine.Object.Instantiate(beamPrefab, (transform.position + new Vector3(0, 1.5f, 0)), Quaternion.identity)));
            beam.transform.parent = transform;
            angle = 0;
            angles = beam.transform.localEulerAngles;
            angles.y = angle;
            beam.transform.localEulerAngles = angles;
            length = 10;
            scale = beam.transform.localScale;
            scale.x = length;
            beam.transform.localScale = scale;
            beams[1] = beam.transform;
            renderers[1] = ((Renderer)beam.GetComponentInChildren(typeof(Renderer)));
            renderers[1].material.mainTexture = easyLaserTexture;
            beam = ((GameObject)(UnityEngine.Object.Instantiate(beamPrefab, (transform.position + new Vector3(0, 0.5f, 0)), Quaternion.identity)));
            beam.transform.parent = transform;
            angle = 0;
            angles = beam.transform.localEulerAngles;
            angles.y = angle;
            beam.transform.localEulerAngles = angles;
            length = 10;
            scale = beam.transform.localScale;
            scale.x = length;
            beam.transform.localScale = scale;
            beams[0] = beam.transform;
            renderers[0] = ((Renderer)beam.GetComponentInChildren(typeof(Renderer)));
            renderers[0].material.mainTexture = hardLaserTexture;
            renderers[1].material.mainTexture = hardLaserTexture;
        }
        // Ending level 2 starts the spawn rise with the renderers hidden until Update finishes it.
        // Any other level starts the trap live.
        if ((GodControl.endingLevel == 2)) {
            bossSpawnTimer = 0;
            if ((beams[0] != null)) {
                renderers[0].enabled = false;
            }
            if ((beams[1] != null)) {
                renderers[1].enabled = false;
            }
        }
        else {
            bossSpawnTimer = 1f;
        }
        // Lights and flares stay off, and damage sounds stay silent, until a beam hit turns them
        // on in Update.
        for (i = 0; i < deferredLights.Length; i++) {
            deferredLights[i].enabled = false;
        }
        for (i = 0; i < flares.Length; i++) {
            flares[i].enabled = false;
        }
        for (i = 0; i < damageSounds.Length; i++) {
            damageSounds[i].volume = 0;
        }
    }
    public virtual void FixedUpdate() {
        // Spin changes only while the trap is live, the player is not teleporting and the trap is
        // not stunned. Otherwise spin keeps its last value.
        if (((bossSpawnTimer >= 1f) && !(PlayerControl.teleporting)) && (stunTimer == 0)) {
            if (superMode) {
                spin += (dir * superSpinAccel);
                if (!(Random.value >= changeDirChance * 1.2f)) {
                    dir = -dir;
                }
            }
            else {
                spin += (dir * spinAccel);
            }
            // Damping runs after every acceleration step, in both modes.
            spin *= spinDamp;
        }
    }
    public virtual void Update() {
        int i;
        float spawnProgress;
        RaycastHit hit = default(RaycastHit);
        bool spawnedDamageEffect = false;
        bool reportedIntensity = false;
        Vector3 headPoint = default(Vector3);
        Vector3 hitOffset = default(Vector3);
        float textureScaleX = 0;
        float textureOffsetX = 0;
        float angle = 0;
        float length = 0;
        float height = 0;
        float width = 0;
        Vector3 angles = default(Vector3);
        Vector3 position = default(Vector3);
        Vector3 scale = default(Vector3);
        Vector2 beamDir = default(Vector2);
        Vector2 toHero = default(Vector2);
        float angleDiff = 0;
        float humDist = 0;
        Vector2 humOffset2D = default(Vector2);
        Vector3 humOffset = default(Vector3);
        // Runs once, on the first Update: it zeroes each beam's local yaw and gives the whole trap
        // a random heading.
        if (!(setStartRotation)) {
            setStartRotation = true;
            if ((beams[0] != null)) {
                angle = 0;
                angles = beams[0].localEulerAngles;
                angles.y = angle;
                beams[0].localEulerAngles = angles;
            }
            if ((beams[1] != null)) {
                angle = 0;
                angles = beams[1].localEulerAngles;
                angles.y = angle;
                beams[1].localEulerAngles = angles;
            }
            angle = UnityEngine.Random.Range(0f, 360f);
            angles = transform.eulerAngles;
            angles.y = angle;
            transform.eulerAngles = angles;
        }
        spawnProgress = 0;
        // The alpha build turns super mode off again on every frame.
        if (AlphaVersionControl.alphaVersion) {
            superMode = false;
        }
        // Live from 1 up: the frame the rise finishes leaves the timer at or just past 1, and the
        // live branch runs from the next frame.
        if (!(bossSpawnTimer < 1f)) {
            if (superMode) {
                // The super flash spawns once per trap, but the super texture is reassigned on
                // every frame that super mode is on.
                if (!(hasSuperFlashed)) {
                    hasSuperFlashed = true;
                    UnityEngine.Object.Instantiate(superEffect, (transform.position + Vector3.up), Quaternion.identity);
                }
                if ((renderers[0] != null)) {
                    renderers[0].material.mainTexture = superLaserTexture;
                }
                if ((renderers[1] != null)) {
                    renderers[1].material.mainTexture = superLaserTexture;
                }
            }
            if (!(damageEffectTimer <= 0)) {
                damageEffectTimer -= Time.deltaTime;
            }
            if (!(PlayerControl.teleporting)) {
                if (stunTimer == 0) {
                    // Rotates the whole trap, so both beams turn together.
                    angle = transform.eulerAngles.y + (spin * Time.deltaTime);
                    angles = transform.eulerAngles;
                    angles.y = angle;
                    transform.eulerAngles = angles;
                    hit = default(RaycastHit);
                    spawnedDamageEffect = false;
                    reportedIntensity = false;
                    if (!(GodControl.paused)) {
                        if (superOscillator) {
                            superOscillator = false;
                        }
                        else {
                            superOscillator = true;
                        }
                    }
                    i = 0;
                    // beams.Length is always 2. Both damage volumes are reset here, so a volume
                    // stays at 1 only on frames where that beam is hurting the player.
                    for (; i < beams.Length; i++) {
                        damageSounds[i].volume = 0;
                        if ((i == easyBeam) || !(easyMode)) {
                            // Music intensity is reported at most once per frame, by the first
                            // active beam that passes all the checks.
                            if (!(reportedIntensity) && PlayerControl.spawned) {
                                float headX = PlayerControl.headLocation.position.x;
                                float beamY = beams[i].position.y;
                                Vector3 headPosition = PlayerControl.headLocation.position;
                                // The head is projected to the beam's own height, so only
                                // horizontal distance and angle count.
                                headPoint = new Vector3(headX, beamY, headPosition.z);
                                if ((beams[i].position - headPoint).magnitude < maxDist) {
                                    // A dot product above 0.15 puts the head within about 81
                                    // degrees of the beam's axis, in front of the emitter.
                                    if (!(Vector3.Dot(beams[i].right, (headPoint - beams[i].position).normalized) <= 0.15f)) {
                                        // Only colliders on layer 8 can block the intensity
                                        // report.
                                        if (!(Physics.Linecast(beams[i].position, headPoint, (1 << 8)))) {
                                            reportedIntensity = true;
                                            // With maxDist 20 and the head 5 away, 0.4 * (1 -
                                            // 0.25) = 0.3 per second is reported, scaled by
                                            // deltaTime.
                                            MusicControl.ReportIntensity((0.4f * (1f - ((beams[i].position - headPoint).magnitude / maxDist))) * Time.deltaTime, 0.4f);
                                        }
                                    }
                                }
                            }
                            hit = default(RaycastHit);
                            // On a miss hit.distance stays 0, so the branch below needs a hit that
                            // is both nonzero and shorter than maxDist.
                            Physics.Raycast(beams[i].position, beams[i].right, out hit, maxDist);
                            if ((hit.distance < maxDist) && !(hit.distance == 0)) {
                                hitOffset = (hit.point - beams[i].position);
                                length = hit.distance;
                                scale = beams[i].localScale;
                                scale.x = length;
                                beams[i].localScale = scale;
                                // Sparks go to the hit point, turned to the trap's yaw minus 90
                                // degrees.
                                sparks[i].transform.position = hit.point;
                                sparks[i].transform.eulerAngles = new Vector3(0, transform.eulerAngles.y - 90, 0);
                                flares[i].enabled = true;
                                // The flare sits 0.05 back from the hit point, toward the beam's
                                // origin.
                                flares[i].transform.position = beams[i].position + (hitOffset.normalized * (hitOffset.magnitude - 0.05f));
                                if (VideoOptionsControl.maxLighting) {
                                    deferredLights[i].transform.position = beams[i].position + (hitOffset.normalized * (hitOffset.magnitude - 0.05f));
                                    deferredLights[i].enabled = true;
                                    if (!(GodControl.paused) && !(PlayerControl.teleporting)) {
                                        // Flickers the light at a random intensity from 0 to 3.5
                                        // and nudges it up to 0.05 on each unpaused frame.
                                        deferredLights[i].intensity = UnityEngine.Random.Range(0, 3.5f);
                                        deferredLights[i].transform.position = (deferredLights[i].transform.position + (UnityEngine.Random.insideUnitSphere * 0.05f));
                                    }
                                    // Super mode gives a white light. Otherwise the light is blue
                                    // for the low easy beam, green for the high easy beam and red
                                    // in hard mode.
                                    if (superMode) {
                                        deferredLights[i].color = Color.white;
                                    }
                                    else {
                                        if (easyMode) {
                                            if (easyBeam == 0) {
                                                deferredLights[i].color = blueLightColor;
                                            }
                                            else {
                                                deferredLights[i].color = greenLightColor;
                                            }
                                        }
                                        else {
                                            deferredLights[i].color = redLightColor;
                                        }
                                    }
                                }
                                else {
                                    deferredLights[i].enabled = false;
                                }
                                // A hit in the last 10% of range shortens the beam but makes no
                                // sparks and no damage. With maxDist 20, that is any hit past 18.
                                if (!(hit.distance >= (maxDist * 0.9f))) {
                                    sparks[i].emissionRate = 30;
                                    if ((hit.transform != null)) {
                                        if (hit.transform.tag == "Thief") {
                                            if (!(AlphaVersionControl.alphaVersion)) {
                                                ((ThiefControl)(hit.transform.GetComponent(typeof(ThiefControl)))).superMode = true;
                                            }
                                        }
                                        if (hit.transform.tag == "Player") {
                                            if (PlayerControl.spawned && (PlayerControl.invisibility == 0 && GodControl.levelStatus == "playing")) {
                                                // The low beam (slot 0) always hurts. The high beam
                                                // (slot 1) misses a crouching player.
                                                if (((i == 1 && !(PlayerControl.crouching))) || (i == 0)) {
                                                    if (!(PlayerControl.dead)) {
                                                        // At most one hit effect spawns per 0.1 s, however
                                                        // many frames keep hitting.
                                                        if (!(damageEffectTimer > 0)) {
                                                            UnityEngine.Object.Instantiate(playerDamageEffect, hit.point, Quaternion.LookRotation(-beams[i].right));
                                                            spawnedDamageEffect = true;
                                                        }
                                                        if (!(superMode)) {
                                                            // With damagePerSecond 10, ordinary mode takes 10
                                                            // health and adds 200 shake per second. Super mode
                                                            // doubles the damage to 20 and adds 300 shake.
                                                            PlayerControl.health -= (damagePerSecond * Time.deltaTime);
                                                            CameraControl.shake += ((damagePerSecond * 20) * Time.deltaTime);
                                                            damageSounds[i].volume = 1;
                                                        }
                                                        else {
                                                            PlayerControl.health -= ((damagePerSecond * 2) * Time.deltaTime);
                                                            CameraControl.shake += ((damagePerSecond * 30) * Time.deltaTime);
                                                            damageSounds[i].volume = 1;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else {
                                // A miss or an out-of-range hit draws the beam at full length with
                                // sparks, flare and light off.
                                length = maxDist;
                                scale = beams[i].localScale;
                                scale.x = length;
                                beams[i].localScale = scale;
                                sparks[i].emissionRate = 0;
                                flares[i].enabled = false;
                                deferredLights[i].enabled = false;
                            }
                            textureScaleX = 1f;
                            textureOffsetX = 0;
                            // Scale -1 with offset 1 mirrors the texture horizontally on alternate
                            // frames.
                            if (superOscillator) {
                                textureScaleX = -1f;
                                textureOffsetX = 1f;
                            }
                            // The texture window matches the beam length. With a length of 5 and
                            // maxDist 20, the scale is 0.25 and the offset 0.75, so only v from
                            // 0.75 to 1 shows and the texture is not squashed.
                            renderers[i].material.mainTextureScale = new Vector2(textureScaleX, beams[i].localScale.x / maxDist);
                            renderers[i].material.mainTextureOffset = new Vector2(textureOffsetX, 1 - (beams[i].localScale.x / maxDist));
                            // Jitter is skipped while time is stopped, so a paused frame stays
                            // still.
                            if (!(Time.timeScale == 0)) {
                                // Sets the world height to 0.5 + slot, plus or minus 0.02,
                                // replacing the height the beam had at Start.
                                height = (0.5f + i + UnityEngine.Random.Range(-0.02f, 0.02f));
                                position = beams[i].transform.position;
                                position.y = height;
                                beams[i].transform.position = position;
                                if (!(superMode)) {
                                    // Raising the random value to the power 1.5 favours thin
                                    // beams. A roll of 0.5 gives 0.005 + 0.015 * 0.354, about
                                    // 0.0103.
                                    width = (0.005f + (0.015f * UnityEngine.Mathf.Pow(UnityEngine.Random.value, 1.5f)));
                                    scale = renderers[i].transform.localScale;
                                    scale.x = width;
                                    renderers[i].transform.localScale = scale;
                                }
                                else {
                                    width = (0.011f + (0.015f * UnityEngine.Mathf.Pow(UnityEngine.Random.value, 1.5f)));
                                    scale = renderers[i].transform.localScale;
                                    scale.x = width;
                                    renderers[i].transform.localScale = scale;
                                }
                            }
                        }
                    }
                    // Arms the 0.1 s throttle only after the loop, so both beams share one timer.
                    if (spawnedDamageEffect) {
                        damageEffectTimer = 0.1f;
                    }
                }
                else {
                    // While stunned the beams shrink to zero length.
                    if (beams[0] != null) {
                        length = 0;
                        scale = beams[0].localScale;
                        scale.x = length;
                        beams[0].localScale = scale;
                    }
                    if (beams[1] != null) {
                        length = 0;
                        scale = beams[1].localScale;
                        scale.x = length;
                        beams[1].localScale = scale;
                    }
                    // Counts down and clamps at 0, which restarts the spin and the beams on the
                    // next frame.
                    stunTimer -= Time.deltaTime;
                    if (!(stunTimer > 0)) {
                        stunTimer = 0;
                    }
                }
            }
        }
        else {
            // Smoothstep rise from y = -2 to 0. At timer 0.5, progress 0.5 stays 0.5 after
            // smoothstep, giving y = -1.
            spawnProgress = (1f - bossSpawnTimer);
            spawnProgress = ((3 * spawnProgress * spawnProgress) - (2 * spawnProgress * spawnProgress * spawnProgress));
            height = (-2 * spawnProgress);
            position = transform.position;
            position.y = height;
            transform.position = position;
            // Dividing by 7 makes the rise take about seven seconds.
            bossSpawnTimer += Time.deltaTime / 7;
            if (!(bossSpawnTimer < 1f)) {
                if ((beams[0] != null)) {
                    renderers[0].enabled = true;
                }
                if ((beams[1] != null)) {
                    renderers[1].enabled = true;
                }
                height = 0;
                position = transform.position;
                position.y = height;
                transform.position = position;
                // A yaw of atan2(-dz, dx) would point the beams' right axis at the hero. Adding pi
                // turns it so the beams start pointing straight away from the hero.
                angle = (Mathf.Atan2((transform.position.z - hero.position.z), (hero.position.x - transform.position.x)) + Mathf.PI);
                angles = transform.eulerAngles;
                angles.y = ((angle * 180) / Mathf.PI);
                transform.eulerAngles = angles;
                // Clears any spin so the live phase starts from rest.
                spin = 0;
            }
        }
        // Runs on every frame, including the rise and stun frames, when no raycast ran and hit is
        // still the default.
        for (i = 0; i < beams.Length; i++) {
            if ((i == easyBeam) || !(easyMode)) {
                beamDir = new Vector2(beams[i].right.x, beams[i].right.z);
                toHero = new Vector2(hero.position.x - transform.position.x, hero.position.z - transform.position.z);
                angleDiff = (Mathf.Atan2(beamDir.y, beamDir.x) - Mathf.Atan2(toHero.y, toHero.x));
                // Projects the hero's offset onto the beam. A hero 10 away at 60 degrees off the
                // beam gives 10 * cos 60 = 5.
                humDist = (toHero.magnitude * Mathf.Cos(angleDiff));
                if (humDist < 0) {
                    humDist = 0;
                }
                // Clamps to the most recent raycast hit from this frame. Its distance is 0 when
                // that raycast missed or none ran, which keeps the hum at the trap's base.
                if (humDist > hit.distance) {
                    humDist = hit.distance;
                }
                if (humDist > maxDist) {
                    humDist = maxDist;
                }
                humOffset2D = new Vector2(beams[i].right.x, beams[i].right.z) * humDist;
                humOffset = new Vector3(humOffset2D.x, 0, humOffset2D.y);
                humSounds[i].transform.position = (transform.position + humOffset);
                // Marks the hum position in the editor's scene view.
                Debug.DrawRay((transform.position + humOffset), Vector3.up, Color.white);
            }
        }
    }
}
