/*
 * Runs one gameplay screen: Awake builds the background, HUD, buttons, player, punch panel and
 * labels once, and Update then drives a menu state and a game state, but only while the fade
 * overlay is fully transparent. In the game state a marker tween runs back and forth across the
 * punch panel. A click stops it; if the marker is inside a randomly placed punch sector, the
 * player punches the front enemy, the hit count rises and another enemy is queued, and otherwise a
 * miss plays and the marker restarts after a delay. Enemies walk in from off-screen right, with a
 * boss after every nine zombies, and m_enemies keeps them in spawn order. A first-time tutorial
 * freezes play as the marker heads left, waits for a tap and then stores a flag. The end of a
 * level shows a continue dialog or an end dialog; ContinueLevel clears the enemies and counts
 * down, and SetMenuState rebuilds the player and resets the counters.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameBoard : BaseBoard {
    /// <summary>
    /// Update acts only when this is MENU_STATE or GAME_STATE; StartGame switches it to GAME_STATE
    /// and SetMenuState switches it back to MENU_STATE.
    /// </summary>
    private GameBoardState m_state;

    private Text m_tapToStartText;

    private Text m_hitCountLabel;
    public Text m_coinsCountLabel;
    private Text m_bestResultCountLabel;
    private Image m_continueTimeImage;

    private Button m_buttonAmmo;
    private Button m_buttonCustomize;
    private Button m_buttonWeapon;

    private GameObject m_clickedBtnObj;

    private GameObject m_heroPrefab;
    private GameObject m_zombiePrefab; 
    private GameObject m_zombieBossPrefab;
    public GameObject m_bloodFxPrefab;
    private GameObject m_shootFxPrefab;
    private GameObject m_shellPrefab;

    public GameObject m_backObj;

    /// <summary>
    /// Awake finds this scene object by name; each SetMenuState destroys it and replaces it with a
    /// new instance of m_heroPrefab.
    /// </summary>
    private GameObject m_player;
    private GameObject m_punchPanel;
    private GameObject m_punchPanelBack;
    private GameObject m_punchSector;
    private GameObject m_marker;
    private GameObject m_tapToStart;
    private GameObject m_tutorialTap;

    /// <summary>
    /// Enemies that have been punched out move here from m_enemies after the hit delay, so they are
    /// no longer Enemy. SetMenuState destroys everything in this list, while ContinueLevel only
    /// empties it.
    /// </summary>
    private List<GameObject> m_objToClear = new List<GameObject>();

    /// <summary>
    /// Live enemies in spawn order. New spawns are appended, so index 0 is always the oldest one;
    /// it is returned by Enemy and is the only one that punches and the tutorial act on.
    /// </summary>
    public List<Character> m_enemies = new List<Character>();

    /// <summary>
    /// Goes 1, 2, 3, 4, 1… with each spawn and multiplies m_maxCharacterSortingIdx in
    /// SetNewSortingOrder. Up to four enemies on screen therefore draw in separate sorting bands
    /// above the player.
    /// </summary>
    private int m_spawnId = 0;

    private int m_hitCount = 0;
    /// <summary>
    /// Ordinary spawns left before a boss. Starting from 9, spawns one to nine are zombies, the
    /// tenth is a boss, and the counter then resets to 9.
    /// </summary>
    private int m_enemyCountToBoss = 9;
    private int m_coinsCollected;

    /// <summary>
    /// Seconds the marker takes to cross the full width of the punch panel back when the multiplier
    /// is 1; shorter runs take a proportional share of this time.
    /// </summary>
    private float m_moveMarkerTime = 0.7f;
    /// <summary>
    /// Scales every marker run. Each successful hit multiplies it by 0.95, so the marker gets
    /// faster, and it returns to 1 after a boss's final hit or on SetMenuState. After ten hits it
    /// is 0.95^10 ≈ 0.60, so a full crossing takes about 0.42 s instead of 0.7 s.
    /// </summary>
    private float m_moveMarkerTimeMult = 1f;
    private float m_moveMarkerTimeMultMax = 6f;
    /// <summary>
    /// Screen-space x distance from the player to an enemy's spawn point. GetCurrentAddForceCoeff
    /// uses it as the reference value that gives a ratio of 1.
    /// </summary>
    private float m_distToEnemyOnStart;
    
    /// <summary>
    /// World target that dropped coins fly to, taken from a dummy inside the coins HUD panel.
    /// </summary>
    private Vector3 m_posToFlyCoin = new Vector3();
    private Vector3 m_playerStartPos = new Vector3();
    /// <summary>
    /// The two ends of the marker's run. Each is the marker's own local position with x moved to
    /// the left or right edge of the punch panel back.
    /// </summary>
    private Vector3 m_leftMarkerPos = new Vector3();
    private Vector3 m_rightMarkerPos = new Vector3();
    private Vector3 m_punchPanelBackSize = new Vector3();
    public Vector3 m_zombiePosLimit = new Vector3();

    /// <summary>
    /// Set at the start of every leftward marker run while the tutorial is not done; UpdateTutorial
    /// consumes it to begin slowing time.
    /// </summary>
    private bool m_needStartSlowMode;
    private bool m_wasTutorial;
    /// <summary>
    /// Request flag for a single spawn. UpdateSpawnState spawns one enemy and clears it, so setting
    /// it twice before the next Update still gives only one enemy.
    /// </summary>
    private bool m_needSpawnEnemy;
    /// <summary>
    /// Blocks new clicks in UpdatePunchState from the start of a punch or miss until its delayed
    /// callback clears it. Outside code can also set it through OnPunchAction.
    /// </summary>
    private bool m_onPunchAction;
    /// <summary>
    /// These direction flags record which way the marker was heading. StopMarker uses them to
    /// cancel the right tween, and StartMoveMarker uses them to resume the same way after a stop.
    /// </summary>
    private bool m_isMarkerMoveRight;
    private bool m_isMarkerMoveLeft;
    /// <summary>
    /// Tells Update to start the pulsing tap-to-start label once, after the fade clears, while in
    /// menu state.
    /// </summary>
    private bool m_needStartTapToStartCG;
    /// <summary>
    /// Guards EndLevelAction so repeated calls show only one dialog; ContinueLevel and SetMenuState
    /// clear it.
    /// </summary>
    private bool m_endLevelActionStarted;
    /// <summary>
    /// While true, UpdatePunchState ignores clicks. It is set during the continue countdown and
    /// during the slow mode after a boss is finished.
    /// </summary>
    private bool m_continueLevelPause;
    
    /// <summary>
    /// Tween handles kept so their uniqueId can be used to cancel, pause or resume them later.
    /// </summary>
    private LTDescr m_moveMarkerRightTween;
    private LTDescr m_moveMarkerLeftTween;
    private LTDescr m_tapToStartLabelTween;
    private LTDescr m_missHitDelayTween;
    private LTDescr m_timeScaleTween;

    /// <summary>
    /// Highest sortingOrder found on any sprite below the player; SetNewSortingOrder uses it as the
    /// width of one sorting band per enemy.
    /// </summary>
    private int m_maxCharacterSortingIdx = 0;

    /// <summary>
    /// The build order matters. InitPunchPanel must run before SetMarkerOnStart, which reads the
    /// panel back's size, and InitPlayerCharacter fixes m_playerStartPos before any enemy spawns at
    /// that height.
    /// </summary>
    void Awake() {
        m_type = BoardType.GAME_BOARD;

        CheckNeedTutorial();

        Init();
        InitBack();
        LoadPrefabsOnStart();

        InitHud();
        InitButtons();

        InitPlayerCharacter();
        InitPunchPanel();
        InitTextLabels();
        SetMarkerOnStart();

        // The first marker run goes right, starting from the left end where SetMarkerOnStart
        // placed the marker.
        m_isMarkerMoveRight = true;

        Globals.gGameApp.Board = this;
        // Starts fully faded and fades in. Update does nothing until the fade CanvasGroup alpha is
        // exactly 0.
        SetFadeAlpha(1f);
        Globals.gGameApp.StartFadeToAlpha(0f);
    }

    /// <summary>
    /// Any stored value other than "yes", including an absent flag, means the tutorial has not been
    /// seen.
    /// </summary>
    private void CheckNeedTutorial() {
        string s = Globals.gGameApp.User.GetFlagByName("was_tutorial");
        if(s == "yes") {
            m_wasTutorial = true;
        } else {
            m_wasTutorial = false;
        }
    }

    private void LoadPrefabsOnStart() {
        m_heroPrefab = Resources.Load("prefabs/characters/main_hero") as GameObject;
        m_zombiePrefab = Resources.Load("prefabs/characters/zombie") as GameObject;
        m_zombieBossPrefab = Resources.Load("prefabs/characters/boss") as GameObject;
        m_bloodFxPrefab = Resources.Load("prefabs/fx/blood_fx") as GameObject;
        m_shootFxPrefab = Resources.Load("prefabs/shoot_fx") as GameObject;
        m_shellPrefab = Resources.Load("prefabs/shell") as GameObject;
    }

    private void InitBack() {
        // The background is parented to the background layer as the first sibling, so it is drawn
        // behind that layer's other children, and then scaled by gLowResScale.
        m_backObj = (GameObject)Instantiate(Resources.Load("prefabs/backgrounds/back_1"));
        m_backObj.transform.SetParent(m_backgroundLayer.transform);
        m_backObj.transform.SetAsFirstSibling();
        m_backObj.transform.localScale = new Vector3(1f, 1f, 1f);
        m_backObj.transform.localPosition = new Vector3(0f, 0f, 0f);

        Vector3 scale = m_backObj.transform.localScale;
        scale.x *= Globals.gLowResScale; scale.y *= Globals.gLowResScale; scale.z *= Globals.gLowResScale;
        m_backObj.transform.localScale = scale;

        // Read after scaling, so the world position reflects the final size of the background.
        m_zombiePosLimit = m_backObj.transform.Find("zombie_pos_limit").position;
    }

    /// <summary>
    /// Both HUD panels are inset 20 scaled units from the top corners, for example x = −(width/2 −
    /// size.x/2 − 20·scale). With width 1080, scale 1 and a panel 300 wide, the coins panel centre
    /// is at x = −540 + 150 + 20 = −370. The size is multiplied by the scale to match the scaled
    /// transform.
    /// </summary>
    private void InitHud() {
        GameObject coinsBack = (GameObject)Instantiate(Resources.Load("prefabs/hud/coins_back"));
        coinsBack.transform.SetParent(m_interfaceLayer.transform);
        coinsBack.transform.localScale = new Vector3(1f * Globals.gLowResScale, 1f * Globals.gLowResScale, 1f);
        Vector3 coinsBackSize = coinsBack.GetComponent<RectTransform>().sizeDelta;
        coinsBackSize *= Globals.gLowResScale;
        coinsBack.transform.localPosition = new Vector3(-Globals.gGameWidth / 2f + coinsBackSize.x / 2f + 20f * Globals.gLowResScale,
                                                         Globals.gGameHeight / 2f - coinsBackSize.y / 2f - 20f * Globals.gLowResScale, 10f);

        // Read after localPosition is set, so the fly target matches the panel's final placement.
        m_posToFlyCoin = coinsBack.transform.Find("pos_to_fly_dummy").position;
        m_posToFlyCoin.z = 10f; // z == 0 conflict with background

        m_coinsCountLabel = coinsBack.transform.Find("coins_count_label").gameObject.GetComponent<Text>();
        m_coinsCountLabel.text = Globals.gGameApp.User.Coins.ToString();
        m_coinsCountLabel.color = new Color(195f / 255f, 195f / 255f, 195f / 255f);


        GameObject bestResultBack = (GameObject)Instantiate(Resources.Load("prefabs/hud/best_result_back"));
        bestResultBack.transform.SetParent(m_interfaceLayer.transform);
        bestResultBack.transform.localScale = new Vector3(1f * Globals.gLowResScale, 1f * Globals.gLowResScale, 1f);
        Vector3 bestResultBackSize = bestResultBack.GetComponent<RectTransform>().sizeDelta;
        bestResultBackSize *= Globals.gLowResScale;
        bestResultBack.transform.localPosition = new Vector3(Globals.gGameWidth / 2f - bestResultBackSize.x / 2f -20f * Globals.gLowResScale,
                                                             Globals.gGameHeight / 2f - bestResultBackSize.y / 2f - 20f * Globals.gLowResScale, 10f);

        m_bestResultCountLabel = bestResultBack.transform.Find("best_result_count_label").gameObject.GetComponent<Text>();
        m_bestResultCountLabel.text = Globals.gGameApp.User.GetIntFlagByName("best_result").ToString();
        m_bestResultCountLabel.color = new Color(195f / 255f, 195f / 255f, 195f / 255f);
    }

    /// <summary>
    /// The three buttons sit at one quarter, one half and three quarters of the screen width, 110
    /// scaled units above the bottom edge, and each click calls ButtonPress. For the ammo button, x
    /// = −W/2 + W/4 = −W/4.
    /// </summary>
    private void InitButtons() {
        Color textColor = new Color(224f / 255f, 224f / 255f, 224f / 255f);
        Color outlineColor = new Color(125f / 255f, 53f / 255f, 21f / 255f);

        m_buttonAmmo = m_interfaceLayer.transform.Find("button_ammo").gameObject.GetComponent<Button>();
        m_buttonAmmo.onClick.AddListener(ButtonPress);
        CommonFunctions.SetDisableButtonColor(m_buttonAmmo);
        m_buttonAmmo.transform.localPosition = new Vector3(-Globals.gGameWidth / 2f + Globals.gGameWidth / 4f, -Globals.gGameHeight / 2f + 110f * Globals.gLowResScale, 10f);
        m_buttonAmmo.transform.localScale *= Globals.gLowResScale;
        CommonFunctions.SetButtonTextLabel(m_buttonAmmo.gameObject, 7, textColor, outlineColor, 42);

        m_buttonCustomize = m_interfaceLayer.transform.Find("button_customize").gameObject.GetComponent<Button>();
        m_buttonCustomize.onClick.AddListener(ButtonPress);
        CommonFunctions.SetDisableButtonColor(m_buttonCustomize);
        m_buttonCustomize.transform.localPosition = new Vector3(0f, -Globals.gGameHeight / 2f + 110f * Globals.gLowResScale, 10f);
        m_buttonCustomize.transform.localScale *= Globals.gLowResScale;
        CommonFunctions.SetButtonTextLabel(m_buttonCustomize.gameObject, 7, textColor, outlineColor, 42);

        m_buttonWeapon = m_interfaceLayer.transform.Find("button_weapon").gameObject.GetComponent<Button>();
        m_buttonWeapon.onClick.AddListener(ButtonPress);
        CommonFunctions.SetDisableButtonColor(m_buttonWeapon);
        m_buttonWeapon.transform.localPosition = new Vector3(Globals.gGameWidth / 2f - Globals.gGameWidth / 4f, -Globals.gGameHeight / 2f + 110f * Globals.gLowResScale, 10f);
        m_buttonWeapon.transform.localScale *= Globals.gLowResScale;
        CommonFunctions.SetButtonTextLabel(m_buttonWeapon.gameObject, 7, textColor, outlineColor, 42);
    }

    private void InitPlayerCharacter() {
        m_player = GameObject.Find("player_character");
        m_player.GetComponent<Character>().InitColliders(m_player.transform);
        m_player.GetComponent<Character>().IsEnemy = false;
        m_player.GetComponent<Character>().m_board = this;
        m_playerStartPos = m_player.transform.localPosition;

        // Scans every sprite below the player for the highest sortingOrder. Each child is checked
        // here and then walked again through InitMaxSortingIdx; the root's own sprite is not
        // checked.
        foreach (Transform tr in m_player.transform) {
            SpriteRenderer sr = tr.gameObject.GetComponent<SpriteRenderer>();
            if(sr) {
                if(sr.sortingOrder > m_maxCharacterSortingIdx) {
                    m_maxCharacterSortingIdx = sr.sortingOrder;
                }
            }
            InitMaxSortingIdx(tr);
        }

        // An enemy spawns at screen x = width + 200·scale, so this is its starting screen distance
        // from the player. For example, width 1080, scale 1 and a player at screen x 300 give 980.
        Vector3 playerScreenPos = Camera.main.WorldToScreenPoint(m_player.transform.position);
        m_distToEnemyOnStart = Globals.gGameWidth + 200f * Globals.gLowResScale - playerScreenPos.x;
    }

    /// <summary>
    /// Depth-first walk that raises m_maxCharacterSortingIdx to the largest sortingOrder on trans
    /// and on all of its descendants.
    /// </summary>
    private void InitMaxSortingIdx(Transform trans) {
        SpriteRenderer sr = trans.gameObject.GetComponent<SpriteRenderer>();
        if(sr) {
            if(sr.sortingOrder > m_maxCharacterSortingIdx) {
                m_maxCharacterSortingIdx = sr.sortingOrder;
            }
        }
        foreach(Transform tr in trans) {
            InitMaxSortingIdx(tr);
        }
    }

    /// <summary>
    /// Places the punch panel near the top, at y = H/2 − panelHeight/2·scale − 170·scale. It also
    /// positions the scene's two platform objects. The panel stays hidden until StartGame activates
    /// it.
    /// </summary>
    private void InitPunchPanel() {
        m_punchPanel = (GameObject)Instantiate(Resources.Load("prefabs/punch_panel"));
        m_punchPanel.transform.SetParent(m_interfaceLayer.transform);
        m_punchPanel.transform.localScale = new Vector3(1f, 1f, 1f);
        m_punchPanel.transform.localScale *= Globals.gLowResScale;

        m_punchPanelBack = m_punchPanel.transform.Find("punch_panel").gameObject;
        m_marker = m_punchPanelBack.transform.Find("marker").gameObject;
        m_punchSector = m_punchPanelBack.transform.Find("punch_sector").gameObject;

        Vector3 punchPanelSize = m_punchPanel.GetComponent<RectTransform>().sizeDelta;
        // Kept as the unscaled sizeDelta. The marker ends, the sector's random range and every
        // marker run time are computed from it.
        m_punchPanelBackSize = m_punchPanelBack.GetComponent<RectTransform>().sizeDelta;

        Vector3 pos = new Vector3(0f, Globals.gGameHeight / 2f - punchPanelSize.y / 2f * Globals.gLowResScale - 170f * Globals.gLowResScale, 10f);
        m_punchPanel.transform.localPosition = pos;

        GameObject platform = GameObject.Find("platform");
        platform.transform.localPosition = new Vector3(0f, -354f * Globals.gLowResScale, 10f);
        platform.transform.localScale *= Globals.gLowResScale;

        GameObject platform_1 = GameObject.Find("platform_1");
        platform_1.transform.localPosition = new Vector3(-Globals.gGameWidth / 2f, 0f, 10f);
        platform_1.transform.localScale *= Globals.gLowResScale;

        m_punchPanel.SetActive(false);
    }

    /// <summary>
    /// For example, a back at x 0 and 600 wide gives marker ends at −300 and 300, and the marker
    /// starts at −300.
    /// </summary>
    private void SetMarkerOnStart() {
        Vector3 markerBackPos = m_punchPanelBack.transform.localPosition;
        Vector3 markerPos = m_marker.transform.localPosition;
        m_leftMarkerPos = markerPos;
        m_leftMarkerPos.x = markerBackPos.x - m_punchPanelBackSize.x / 2f;
        m_rightMarkerPos = markerPos;
        m_rightMarkerPos.x = markerBackPos.x + m_punchPanelBackSize.x / 2f;
        m_marker.transform.localPosition = m_leftMarkerPos;
    }

    /// <summary>
    /// The hit count label stays hidden until StartGame and the continue image until ContinueLevel.
    /// The tap-to-start text starts at alpha 0, so Update can fade it in once the screen fade ends.
    /// </summary>
    private void InitTextLabels() {
        m_hitCountLabel = GameObject.Find("hit_count_label").transform.Find("text").gameObject.GetComponent<Text>();
        m_hitCountLabel.text = m_hitCount.ToString();
        m_hitCountLabel.transform.parent.localPosition = new Vector3(0f, Globals.gGameHeight / 2f - 100f * Globals.gLowResScale, 10f);
        m_hitCountLabel.transform.parent.localScale *= Globals.gLowResScale;
        m_hitCountLabel.transform.parent.gameObject.SetActive(false);

        m_continueTimeImage = GameObject.Find("continue_time_label").GetComponent<Image>();
        // Index 2 is the first of the three countdown sprites that ContinueLevel steps through.
        m_continueTimeImage.sprite = Globals.gTimeDigits[2];
        m_continueTimeImage.transform.localPosition = new Vector3(0, 200f * Globals.gLowResScale, 10f);
        m_continueTimeImage.transform.localScale *= Globals.gLowResScale;
        m_continueTimeImage.gameObject.SetActive(false);

        m_tapToStart = (GameObject)Instantiate(Resources.Load("prefabs/tap_to_start"));
        m_tapToStart.transform.SetParent(m_interfaceLayer.transform);
        m_tapToStart.transform.localScale = new Vector3(1f * Globals.gLowResScale, 1f * Globals.gLowResScale, 1f);
        m_tapToStart.transform.localPosition = new Vector3(0f, Globals.gGameHeight / 4f, 10f);
        string gameText = Globals.gGameApp.GetGameText(1);
        m_tapToStartText = m_tapToStart.transform.Find("text").gameObject.GetComponent<Text>();
        m_tapToStartText.text = gameText;
        m_tapToStartText.color = new Color(224f / 255f, 224f / 255f, 224f / 255f);
        m_tapToStartText.GetComponent<CanvasGroup>().alpha = 0f;
        m_needStartTapToStartCG = true;   
    }

    private void ButtonPress() {

    }

    /// <summary>
    /// Resumes play after the continue dialog. The player's bones are reset, the punch panel fades
    /// back in, and all live enemies and their health bars are destroyed. m_hitCount and
    /// m_enemyCountToBoss are kept, so the run carries on.
    /// </summary>
    public void ContinueLevel() {
        Globals.gWasContinueLevel = true;

        m_player.GetComponent<Character>().MoveBonesOnStartPos();

        CanvasGroup punchPanelCG = m_punchPanel.GetComponent<CanvasGroup>();
        LeanTween.alphaCanvas(punchPanelCG, 1f, 0.5f);

        for (int i = 0; i < m_enemies.Count; i++) {
            if (m_enemies[i].HealthBar) {
                Destroy(m_enemies[i].HealthBar);
            }
            Destroy(m_enemies[i].gameObject);
        }
        m_enemies.Clear();
        // Only empties the list; the objects in it are not destroyed here.
        m_objToClear.Clear();

        // Blocks input and clears the end-of-level and punch guards, so the next end of level and
        // the next punch can run again.
        m_continueLevelPause = true;
        m_endLevelActionStarted = false;
        m_onPunchAction = false;

        m_continueTimeImage.gameObject.SetActive(true);
        m_continueTimeImage.sprite = Globals.gTimeDigits[2];
        // A 3-second countdown from 3 to 0: sprite index 2 shows until the value reaches 2, index
        // 1 until it reaches 1, then index 0. On completion, one enemy is queued, input reopens
        // and the sector slides to a new spot, which restarts the marker.
        LeanTween.value(3f, 0f, 3f).setOnUpdate((float value) => {
            if(value <= 2f) {
                m_continueTimeImage.sprite = Globals.gTimeDigits[1];
            }
            if(value <= 1f) {
                m_continueTimeImage.sprite = Globals.gTimeDigits[0];
            }
        }).setOnComplete(() => {
            m_continueTimeImage.gameObject.SetActive(false);
            m_needSpawnEnemy = true;
            m_continueLevelPause = false;
            MovePunchSector(true);
        });
    }

    /// <summary>
    /// Full reset back to the menu. gWasContinueLevel is cleared here, so the next run may offer a
    /// continue again.
    /// </summary>
    public void SetMenuState() {
        Globals.gWasContinueLevel = false;

        m_state = GameBoardState.MENU_STATE;

        Destroy(m_player);
        for (int i = 0; i < m_enemies.Count; i++) {
            if (m_enemies[i].HealthBar) {
                Destroy(m_enemies[i].HealthBar);
            }
            Destroy(m_enemies[i].gameObject);
        }
        for (int i = 0; i < m_objToClear.Count; i++) {
            Destroy(m_objToClear[i]);
        }
        m_enemies.Clear();
        m_objToClear.Clear();
        m_hitCount = 0;
        m_moveMarkerTimeMult = 1f;
        m_hitCountLabel.text = m_hitCount.ToString();
        m_hitCountLabel.transform.parent.gameObject.SetActive(false);

        m_enemyCountToBoss = 9;
        
        // Recreates the player at its start position as the first child of the character layer,
        // under the name the scene object had.
        m_player = Instantiate(m_heroPrefab);
        m_player.name = "player_character";
        m_player.transform.SetParent(m_characterLayer.transform);
        m_player.transform.SetAsFirstSibling();
        m_player.transform.localPosition = m_playerStartPos;
        m_player.GetComponent<Character>().IsEnemy = false;
        m_player.GetComponent<Character>().m_board = this;
        m_player.GetComponent<Character>().InitColliders(m_player.transform);

        m_onPunchAction = false;

        m_needStartTapToStartCG = true;

        m_endLevelActionStarted = false;

        // StartGame faded the tap-to-start container to 0 and EndLevelAction faded the punch
        // panel. Both alphas are restored here, and the panel is hidden until the next StartGame.
        CanvasGroup tapToStartCG = m_tapToStart.GetComponent<CanvasGroup>();
        tapToStartCG.alpha = 1f;

        CanvasGroup punchPanelCG = m_punchPanel.GetComponent<CanvasGroup>();
        punchPanelCG.alpha = 1f;
        m_punchPanel.SetActive(false);

        ShowHudButtons();

        m_bestResultCountLabel.text = Globals.gGameApp.User.GetIntFlagByName("best_result").ToString();

        m_coinsCollected = 0;

        // Restores the default coin drop probability for the new run.
        Globals.gDropCoinProb = Globals.gDefaultDropCoinProb;
    }

    private void SpawnEnemy() {
        // Keeps the spawn id in the range 1 to 4.
        ++m_spawnId;
        if(m_spawnId > 4) {
            m_spawnId = 1;
        }

        bool boss = false;
        GameObject enemy = null;
        // A boss spawns when the counter has reached 0; otherwise an ordinary zombie spawns.
        if (m_enemyCountToBoss == 0) {
            enemy = Instantiate(m_zombieBossPrefab);
            boss = true;
        } else {
            enemy = Instantiate(m_zombiePrefab);
        }
        enemy.transform.SetParent(m_characterLayer.transform);
        // Shifts the sorting order of every sprite. For example, with a maximum of 20 and spawn id
        // 3, each sprite moves up by 60, above enemies with ids 1 and 2 and above the player.
        SetNewSortingOrder(enemy);
        enemy.GetComponent<Animator>().SetTrigger("walk");

        Character enemyScript = enemy.GetComponent<Character>();
        enemyScript.m_board = this;
        enemyScript.InitColliders(enemyScript.transform);
        enemyScript.Boss = boss;
        enemyScript.IsEnemy = true;
        m_enemies.Add(enemyScript);

        // The enemy starts just off the right edge, at screen x = width + 200·scale, and walks to
        // screen x = width/2 − 200·scale. Both points are converted to world space, with y set to
        // the player's start y and z set to 10.
        Vector3 startMovePos = new Vector3(Globals.gGameWidth + 200f * Globals.gLowResScale, 160f);
        startMovePos = Camera.main.ScreenToWorldPoint(startMovePos);
        startMovePos.y = m_playerStartPos.y;
        startMovePos.z = 10f;
        enemy.transform.position = startMovePos;
        Vector3 endMove = new Vector3(Globals.gGameWidth / 2f - 200f * Globals.gLowResScale, 160f);
        endMove = Camera.main.ScreenToWorldPoint(endMove);
        endMove.y = m_playerStartPos.y;
        endMove.z = 10f;

        // The walk lasts 1.5 + 1.5·t seconds. An ordinary zombie has t = 0.6, giving 2.4 s. For a
        // boss, t = 0.6·5 = 3.0, plus 8% = 3.24, giving 1.5 + 4.86 = 6.36 s.
        float time = 0.6f;
        if (enemyScript.Boss) {
            enemyScript.InitBossHealthBar();
            time *= 5;
            time += time * 0.08f;
        }
        // On arrival the stored tween handle is cleared, and if the Character's NeedHit is set, it
        // plays its shoot sound and its hit animation.
        LTDescr moveToHeroTween = LeanTween.move(enemy, endMove, 1.5f + 1.5f * time).setOnComplete(() => {
            Character characterScript = enemy.GetComponent<Character>();
            characterScript.MoveToHeroTweenDescr = null;
            if (characterScript.NeedHit) {
                enemy.GetComponent<Character>().OnHitAnim = true;
                enemy.GetComponent<Character>().PlayShootSound();
                enemy.GetComponent<Animator>().SetTrigger("hit");
            }
        });
        // Stored so the tutorial can pause and later resume this walk.
        enemyScript.MoveToHeroTweenDescr = moveToHeroTween;

        // Counts down towards the next boss; after the boss spawn the counter resets to 9.
        if (m_enemyCountToBoss > 0) {
            m_enemyCountToBoss--;
        } else {
            m_enemyCountToBoss = 9;
        }
    }

    /// <summary>
    /// Adds the band offset to the sprite on obj and, recursively, to the sprites on all of its
    /// descendants.
    /// </summary>
    private void SetNewSortingOrder(GameObject obj) {
        SpriteRenderer sr = obj.GetComponent<SpriteRenderer>();
        if (sr) {
            int newSortingOrder = sr.sortingOrder;
            newSortingOrder += m_maxCharacterSortingIdx * m_spawnId;
            sr.sortingOrder = newSortingOrder;
        }

        foreach (Transform trans in obj.transform) {
            SetNewSortingOrder(trans.gameObject);
        }
    }

    /// <summary>
    /// Run time is proportional to the remaining distance: distance·0.7·mult / backWidth. With a
    /// back 600 wide, the marker at −100 and the end at 300, the 400-unit run takes about 0.47 s at
    /// multiplier 1. Each run starts the opposite one on completion, so the marker shuttles until
    /// StopMarker cancels it.
    /// </summary>
    private void StartMoveMarkerRight() {
        m_isMarkerMoveRight = true;
        m_isMarkerMoveLeft = false;
        Vector3 startPos = m_marker.transform.localPosition;
        Vector3 endPos = m_rightMarkerPos;
        float distance = (endPos - startPos).magnitude;
        float time = distance * m_moveMarkerTime * m_moveMarkerTimeMult / m_punchPanelBackSize.x;
        m_moveMarkerRightTween = LeanTween.moveLocalX(m_marker, m_rightMarkerPos.x, time).setOnComplete(() => {
            StartMoveMarkerLeft();
        });
    }

    private void StartMoveMarkerLeft() {
        // While the tutorial is not done, every leftward run requests slow mode. UpdateTutorial
        // acts on the request only while an enemy exists.
        if(!m_wasTutorial) {
            m_needStartSlowMode = true;
        }
         
        m_isMarkerMoveRight = false;
        m_isMarkerMoveLeft = true;
        Vector3 startPos = m_marker.transform.localPosition;
        Vector3 endPos = m_leftMarkerPos;
        float distance = (endPos - startPos).magnitude;
        float time = distance * m_moveMarkerTime * m_moveMarkerTimeMult / m_punchPanelBackSize.x;
        m_moveMarkerLeftTween = LeanTween.moveLocalX(m_marker, m_leftMarkerPos.x, time).setOnComplete(() => {
            StartMoveMarkerRight();
        });
    }

    public override void Update() {
        base.Update();

        CanvasGroup fadeCG = Globals.gGameApp.Fade.gameObject.GetComponent<CanvasGroup>();
        // All board logic waits until the fade alpha is exactly 0.
        if (fadeCG.alpha == 0f) {
            if (m_state == GameBoardState.MENU_STATE) {
                if (m_needStartTapToStartCG) {
                    m_needStartTapToStartCG = false;
                    ShowTapToStartLabel();
                }
                // In the menu, a click starts the game unless it lands on one of the HUD buttons.
                if (Input.GetMouseButtonDown(0) && !IsClickedOnButton()) {
                    StartGame();
                }
            }
            else if (m_state == GameBoardState.GAME_STATE) {
                // Runs tutorial, punch and spawn in that order. A spawn requested by a hit is
                // therefore created in the same frame, appended behind the enemy just hit, which
                // stays Enemy until its 0.5 s callback removes it.
                UpdateTutorial();       
                UpdatePunchState();
                UpdateSpawnState();
            }
        }
    }

    /// <summary>
    /// Tests the click against each button's rectangle: its screen-space centre plus or minus half
    /// its sizeDelta. The bounds are strict, so a click exactly on an edge does not count as a
    /// button click.
    /// </summary>
    private bool IsClickedOnButton() {
        Vector3 clickPos = Input.mousePosition;

        Vector3 buttonPos = Camera.main.WorldToScreenPoint(m_buttonAmmo.transform.position);
        Vector2 buttonSize = m_buttonAmmo.gameObject.GetComponent<RectTransform>().sizeDelta;
        if (clickPos.x > buttonPos.x - buttonSize.x / 2f && clickPos.x < buttonPos.x + buttonSize.x / 2f &&
                clickPos.y > buttonPos.y - buttonSize.y / 2f && clickPos.y < buttonPos.y + buttonSize.y / 2f) {
            return true;
        }

        buttonPos = Camera.main.WorldToScreenPoint(m_buttonCustomize.transform.position);
        buttonSize = m_buttonCustomize.gameObject.GetComponent<RectTransform>().sizeDelta;
        if (clickPos.x > buttonPos.x - buttonSize.x / 2f && clickPos.x < buttonPos.x + buttonSize.x / 2f &&
                clickPos.y > buttonPos.y - buttonSize.y / 2f && clickPos.y < buttonPos.y + buttonSize.y / 2f) {
            return true;
        }

        buttonPos = Camera.main.WorldToScreenPoint(m_buttonWeapon.transform.position);
        buttonSize = m_buttonWeapon.gameObject.GetComponent<RectTransform>().sizeDelta;
        if (clickPos.x > buttonPos.x - buttonSize.x / 2f && clickPos.x < buttonPos.x + buttonSize.x / 2f &&
                clickPos.y > buttonPos.y - buttonSize.y / 2f && clickPos.y < buttonPos.y + buttonSize.y / 2f) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The label fades in over 1 s and then out over 1 s, repeating. The handle is replaced on each
    /// half, so StartGame can cancel whichever half is running.
    /// </summary>
    private void ShowTapToStartLabel() {
        CanvasGroup tapToStartTextCG = m_tapToStartText.GetComponent<CanvasGroup>();
        m_tapToStartLabelTween = LeanTween.alphaCanvas(tapToStartTextCG, 1f, 1f).setOnComplete(() => {
            HideTapToStartLabel();
        });
    }

    private void HideTapToStartLabel() {
        CanvasGroup tapToStartTextCG = m_tapToStartText.GetComponent<CanvasGroup>();
        m_tapToStartLabelTween = LeanTween.alphaCanvas(tapToStartTextCG, 0f, 1f).setOnComplete(() => {
            ShowTapToStartLabel();
        });
    }

    /// <summary>
    /// Update always calls ShowTapToStartLabel before it can call StartGame, so
    /// m_tapToStartLabelTween is set by the time it is cancelled here.
    /// </summary>
    private void StartGame() {
        m_state = GameBoardState.GAME_STATE;

        // The play counter drops by one per game but never goes below 0.
        Globals.gPlayCountToForceAds -= 1;
        if (Globals.gPlayCountToForceAds < 0) {
            Globals.gPlayCountToForceAds = 0;
        }
        m_needSpawnEnemy = true;
        m_hitCountLabel.transform.parent.gameObject.SetActive(true);
        m_punchPanel.SetActive(true);
        // Places the sector without a tween, which also starts the marker immediately.
        MovePunchSector(false);

        LeanTween.cancel(m_tapToStartLabelTween.uniqueId);
        CanvasGroup tapToStartTextCG = m_tapToStartText.GetComponent<CanvasGroup>();
        LeanTween.alphaCanvas(tapToStartTextCG, 0f, 0.2f);

        CanvasGroup tapToStartCG = m_tapToStart.GetComponent<CanvasGroup>();
        LeanTween.alphaCanvas(tapToStartCG, 0f, 0.2f);

        HideHudButtons();
    }

    /// <summary>
    /// Slides all three buttons to just below the bottom edge, y = −H/2 − scaledHeight/2 −
    /// 20·scale; their x positions stay the same.
    /// </summary>
    private void HideHudButtons() {
        Vector3 buttonPos = m_buttonAmmo.transform.localPosition;
        Vector3 buttonSize = m_buttonAmmo.GetComponent<RectTransform>().sizeDelta;
        buttonSize *= Globals.gLowResScale;
        buttonPos.y = -Globals.gGameHeight / 2f - buttonSize.y / 2f - 20f * Globals.gLowResScale;
        LeanTween.moveLocalY(m_buttonAmmo.gameObject, buttonPos.y, 0.5f);
        LeanTween.moveLocalY(m_buttonCustomize.gameObject, buttonPos.y, 0.5f);
        LeanTween.moveLocalY(m_buttonWeapon.gameObject, buttonPos.y, 0.5f);
    }

    /// <summary>
    /// Slides the buttons back to the height InitButtons gave them, 110 scaled units above the
    /// bottom edge.
    /// </summary>
    private void ShowHudButtons() {
        Vector3 buttonPos = m_buttonAmmo.transform.localPosition;
        Vector3 buttonSize = m_buttonAmmo.GetComponent<RectTransform>().sizeDelta;
        buttonSize *= Globals.gLowResScale;
        buttonPos.y = -Globals.gGameHeight / 2f + 110f * Globals.gLowResScale;
        LeanTween.moveLocalY(m_buttonAmmo.gameObject, buttonPos.y, 0.5f);
        LeanTween.moveLocalY(m_buttonCustomize.gameObject, buttonPos.y, 0.5f);
        LeanTween.moveLocalY(m_buttonWeapon.gameObject, buttonPos.y, 0.5f);
    }

    /// <summary>
    /// Runs only until the tutorial flag is set, and only while an enemy exists.
    /// </summary>
    private void UpdateTutorial() {
        if (m_wasTutorial) { return; }
        if (!Enemy) { return; }

        // The slow-down lasts as long as the marker's current-speed travel time from the sector's
        // position to its own. Time scale is tweened from its current value towards 0. At 0.05 or
        // below, the tween is cancelled, time is frozen and StartTutorial sets up the pause.
        if(m_needStartSlowMode) {
            Vector3 markerPos = m_marker.transform.localPosition;
            m_needStartSlowMode = false;
            Vector3 startPos = m_punchSector.transform.localPosition;
            Vector3 endPos = markerPos;
            float distance = (endPos - startPos).magnitude;
            float time = distance * m_moveMarkerTime * m_moveMarkerTimeMult / m_punchPanelBackSize.x;
            m_timeScaleTween = LeanTween.value(Time.timeScale, 0f, time).setOnUpdate((float timeScale) => {
                Time.timeScale = timeScale;

                if (timeScale <= 0.05f) {
                    LeanTween.cancel(m_timeScaleTween.uniqueId);
                    Time.timeScale = 0f;

                    StartTutorial();
                }
            });
        }

        // A click while the tap prompt exists resumes both animators, the enemy walk and the
        // leftward marker run. It then fades out and destroys the prompt and saves "was_tutorial"
        // so later sessions skip the tutorial. Because m_wasTutorial becomes true here,
        // UpdatePunchState handles the same click as a punch in this frame.
        if(!m_needStartSlowMode && m_tutorialTap != null && Input.GetMouseButtonDown(0)) {
            m_player.GetComponent<Animator>().speed = 1f;
            Enemy.GetComponent<Animator>().speed = 1f;
            LTDescr moveToEnemyTween = Enemy.GetComponent<Character>().MoveToHeroTweenDescr;
            LeanTween.resume(moveToEnemyTween.uniqueId);
            if(m_moveMarkerLeftTween != null) {
                LeanTween.resume(m_moveMarkerLeftTween.uniqueId);
            }
            
            m_tutorialTap.GetComponent<Animator>().enabled = false;
            CanvasGroup tutTapCG = m_tutorialTap.GetComponent<CanvasGroup>();
            LeanTween.alphaCanvas(tutTapCG, 0f, 0.2f).setOnComplete(() => {
                Destroy(m_tutorialTap);
                m_tutorialTap = null;
            });

            Globals.gGameApp.User.SetFlagByName("was_tutorial", "yes");
            m_wasTutorial = true;
        }
    }

    /// <summary>
    /// Freezes the player and enemy animators and pauses the enemy walk and the leftward marker
    /// run. It then puts time scale back to 1, so UI tweens run normally while gameplay stays
    /// paused, and shows the tap prompt at the centre.
    /// </summary>
    private void StartTutorial() {
        m_player.GetComponent<Animator>().speed = 0f;
        Enemy.GetComponent<Animator>().speed = 0f;
        LTDescr moveToEnemyTween = Enemy.GetComponent<Character>().MoveToHeroTweenDescr;
        LeanTween.pause(moveToEnemyTween.uniqueId);
        if (m_moveMarkerLeftTween != null) {
            LeanTween.pause(m_moveMarkerLeftTween.uniqueId);
        }
        Time.timeScale = 1f;

        m_tutorialTap = (GameObject)Instantiate(Resources.Load("prefabs/tutorial_tap"));
        m_tutorialTap.transform.SetParent(m_interfaceLayer.transform);
        m_tutorialTap.transform.localPosition = new Vector3(0f, 0f, 0f);
        m_tutorialTap.transform.localScale = new Vector3(1f * Globals.gLowResScale, 1f * Globals.gLowResScale, 1f);
        m_tutorialTap.transform.Find("text").gameObject.GetComponent<Text>().text = Globals.gGameApp.GetGameText(6);
        m_tutorialTap.transform.Find("text").gameObject.GetComponent<Text>().color = new Color(224f / 255f, 224f / 255f, 224f / 255f);
    }

    private void UpdateSpawnState() {
        if(m_needSpawnEnemy) {
            m_needSpawnEnemy = false;
            SpawnEnemy();
        }
    }

    private void UpdatePunchState() {
        if (m_continueLevelPause) {
            return;
        }

        // Clicks are ignored until the tutorial has been completed.
        if (!m_wasTutorial) { return; }

        // Each click makes one attempt, and only when no punch or miss is in progress and an enemy
        // is present.
        if(Input.GetMouseButtonDown(0) && !m_onPunchAction) {
            if(Enemy == null) {
                return;
            }
            m_onPunchAction = true;
            StopMarker();
            if(IsMarkerInPunchSector()) {
                // An ordinary enemy scores on every hit; a boss scores only when its Health is 1
                // or less at the moment of the click.
                if(!Enemy.Boss || (Enemy.Boss && Enemy.Health <= 1)) {
                    m_hitCount++;
                }

                m_hitCountLabel.text = m_hitCount.ToString();

                // Each hit shortens marker runs by 5%.
                m_moveMarkerTimeMult *= 0.95f;
                if(m_moveMarkerTimeMult > m_moveMarkerTimeMultMax) {
                    m_moveMarkerTimeMult = m_moveMarkerTimeMultMax;
                }

                m_player.GetComponent<Character>().MakePunch(false);

                // For an ordinary enemy the next one is queued at once. For a boss at Health 1 or
                // less, spawning waits instead: the speed multiplier resets and StartSlowMode
                // starts after 0.5 s and queues the spawn when it finishes.
                if (!Enemy.Boss || (Enemy.Boss && Enemy.Health <= 1)) {
                    m_needSpawnEnemy = true;
                    if (Enemy.Boss && Enemy.Health <= 1) {
                        m_needSpawnEnemy = false;
                        m_moveMarkerTimeMult = 1f;
                        LeanTween.delayedCall(0.5f, () => {
                            StartSlowMode();
                        });
                    }
                }

                // After 0.5 s the front enemy is removed from m_enemies if it is not a boss or its
                // Health has reached 0: it is flagged NeedRemove and moved to m_objToClear. A boss
                // that is still alive stays in front. In both cases input reopens and the sector
                // jumps, which restarts the marker.
                LeanTween.delayedCall(0.5f, () => {
                    if (!Enemy.Boss || (Enemy.Boss && Enemy.Health <= 0)) {
                        Enemy.NeedRemove = true;
                        m_objToClear.Add(Enemy.gameObject);
                        m_enemies.Remove(Enemy);
                        m_onPunchAction = false;
                        MovePunchSector(true);
                    } else {
                        m_onPunchAction = false;
                        MovePunchSector(true);
                    }
                });
            } else {
                // On a miss, the player throws a punch flagged as a miss and the miss action
                // follows 0.2 s later. After 1 s input reopens and the marker resumes in its
                // previous direction from where it stopped; the handle is kept so StopMarker can
                // cancel this restart.
                m_missHitDelayTween = LeanTween.delayedCall(1f, () => {
                    m_onPunchAction = false;
                    StartMoveMarker();
                });

                m_player.GetComponent<Character>().MakePunch(true);
                LeanTween.delayedCall(0.2f, () => {
                    m_player.GetComponent<Character>().MakeMissAction();
                });
            }

        }
    }

    /// <summary>
    /// Blocks input, drops time scale to 0.6 and tweens it towards 0.1 over 1 s. It then restores
    /// the scale to 1, queues the next enemy and reopens input.
    /// </summary>
    private void StartSlowMode() {
        m_continueLevelPause = true;
        Time.timeScale = 0.6f;
        m_timeScaleTween = LeanTween.value(Time.timeScale, 0.1f, 1f).setOnUpdate((float timeScale) => {
            Time.timeScale = timeScale;
        }).setOnComplete(() =>{
            LeanTween.cancel(m_timeScaleTween.uniqueId);
            Time.timeScale = 1f;

            m_needSpawnEnemy = true;
            m_continueLevelPause = false;
        });
    }

    /// <summary>
    /// Ratio of the enemy's current screen distance from the player to the spawn distance: 1 at the
    /// spawn point, smaller as the enemy approaches. For example, 490 now against 980 at start
    /// gives 0.5. An enemy must be present.
    /// </summary>
    public float GetCurrentAddForceCoeff() {
        Vector3 playerPos = Camera.main.WorldToScreenPoint(m_player.transform.position);
        Vector3 enemyPos = Camera.main.WorldToScreenPoint(Enemy.transform.position);
        float dist = enemyPos.x - playerPos.x;
        return dist / m_distToEnemyOnStart;
    }

    /// <summary>
    /// The muzzle flash is placed on the gun's dummy by going through screen coordinates, then set
    /// to local z −10 on the interface layer, and destroyed after 2 s.
    /// </summary>
    public void AddShootFX(Transform characterTrans) {
        GameObject shotFxObj = Instantiate(m_shootFxPrefab);
        shotFxObj.transform.SetParent(m_interfaceLayer.transform);
        shotFxObj.transform.localScale = new Vector3(1f, 1f, 1f);
        GameObject gunShootFxDummy = characterTrans.Find("PIVOT_MAIN").Find("PIVOT_BODY").Find("gun").Find("shoot_fx_dummy").gameObject;
        Vector3 pos = Camera.main.WorldToScreenPoint(gunShootFxDummy.transform.position);
        pos.z = -10f;
        shotFxObj.transform.position = Camera.main.ScreenToWorldPoint(pos);
        Vector3 locPos = shotFxObj.transform.localPosition;
        locPos.z = -10f;
        shotFxObj.transform.localPosition = locPos;

        LeanTween.delayedCall(2f, () => {
            Destroy(shotFxObj);
        });

        // The shell casing appears at the gun's shell dummy and is made to ignore the colliders of
        // the player and of the current enemy.
        GameObject shellObj = Instantiate(m_shellPrefab);
        shellObj.transform.SetParent(m_characterLayer.transform);
        shellObj.transform.localScale = new Vector3(1f, 1f, 1f);

        m_player.GetComponent<Character>().DisableCollisionWithGO(shellObj);
        Enemy.GetComponent<Character>().DisableCollisionWithGO(shellObj);
        Transform pivotSleeve = characterTrans.Find("PIVOT_MAIN").Find("PIVOT_BODY").Find("gun").Find("shell_pos_dummy");
        shellObj.transform.position = pivotSleeve.position;
        Rigidbody2D rb = shellObj.GetComponent<Rigidbody2D>();
        if(rb) {
            // The impulse points left, with an upward component between 0.5 and 1, and is
            // multiplied by a random factor; a small spin is also applied.
            Vector3 force = new Vector3(-1f, Random.Range(0.5f, 1f));
            float forceCoeff = Globals.gRand.Next(4, 8);
            rb.AddForce(force * forceCoeff, ForceMode2D.Impulse);
            rb.AddTorque(-1f, ForceMode2D.Impulse);
        } else {
            CommonFunctions.myassert(false);
        }

        // Shells remain for 5 s before fading out.
        LeanTween.delayedCall(5f, () => {
            HideShell(shellObj);
        });
    }

    /// <summary>
    /// Fades the sprite alpha from 1 to 0 over 0.2 s and then destroys the shell. A shell with no
    /// SpriteRenderer is left as it is.
    /// </summary>
    private void HideShell(GameObject shellObj) {
        SpriteRenderer sr = shellObj.GetComponent<SpriteRenderer>();
        if (sr) {
            LeanTween.value(1f, 0f, 0.2f).setOnUpdate((float alpha) => {
                Color color = sr.color;
                color.a = alpha;
                sr.color = color;
            }).setOnComplete(() => {
                Destroy(shellObj);
            });
        }
    }

    /// <summary>
    /// The dialog starts below the bottom edge and slides to the centre after a 0.5 s delay with
    /// easeOutBack. Its timer starts only once the slide has finished.
    /// </summary>
    public void StartContinueLevelDialog() {
        GameObject dialObj = StartDialog("continue_level_dialog", false, 0.1f, true, true);
        ContinueLevelDialog dlg = dialObj.GetComponent<ContinueLevelDialog>();
        dlg.Init();
        Vector3 size = dlg.GetComponent<RectTransform>().sizeDelta;
        size *= Globals.gLowResScale;
        Vector3 startPos = new Vector3(0f, -Globals.gGameHeight / 2f - size.y / 2f - 50f * Globals.gLowResScale, 10f);
        dlg.transform.localPosition = startPos;
        LeanTween.moveLocalY(dlg.gameObject, 0f, 0.5f).setDelay(0.5f).setEase(LeanTweenType.easeOutBack).setOnComplete(() => {
            dlg.NeedStartTimer = true;
        });
    }

    /// <summary>
    /// Same slide-in as the continue dialog, initialised with this run's hit count and the coins
    /// collected since the last menu.
    /// </summary>
    public void StartEndLevelDialog() {
        GameObject dialObj = StartDialog("end_level_dialog", false, 0.1f, true, true);
        EndLevelDialog dlg = dialObj.GetComponent<EndLevelDialog>();
        dlg.Init(m_hitCount, m_coinsCollected);
        Vector3 size = dlg.GetComponent<RectTransform>().sizeDelta;
        size *= Globals.gLowResScale;
        Vector3 startPos = new Vector3(0f, -Globals.gGameHeight / 2f - size.y / 2f - 50f * Globals.gLowResScale, 10f);
        dlg.transform.localPosition = startPos;
        LeanTween.moveLocalY(dlg.gameObject, 0f, 0.5f).setDelay(0.5f).setEase(LeanTweenType.easeOutBack);
    }

    /// <summary>
    /// Runs once per level: it marks every enemy as finished and fades out the punch panel. The
    /// continue dialog appears only if a rewarded ad can be shown and no continue has been used
    /// since the last menu, so a run gets at most one continue.
    /// </summary>
    public void EndLevelAction() {
        if (m_endLevelActionStarted) {
            return;
        }
        m_endLevelActionStarted = true;

        for(int i = 0; i < m_enemies.Count; i++) {
            m_enemies[i].GamePlayFinished = true;
        }

        CanvasGroup punchPanelCG = m_punchPanel.GetComponent<CanvasGroup>();
        LeanTween.alphaCanvas(punchPanelCG, 0f, 0.5f);

        if(CommonFunctions.IsRewardedAdCanBeShown() && !Globals.gWasContinueLevel) {
            StartContinueLevelDialog();
        } else {
            StartEndLevelDialog();
        }
    }

    /// <summary>
    /// Delays EndLevelAction by 1.5 s; because of its guard, repeated calls still lead to a single
    /// dialog.
    /// </summary>
    public void ShowEndLevelButtons() {
        LeanTween.delayedCall(1.5f, () => {
            EndLevelAction();
        });
    }

    /// <summary>
    /// Cancels a pending miss restart and the marker's current run, so the marker stays where it
    /// is. The direction flags are untouched, so the next StartMoveMarker continues the same way.
    /// </summary>
    public void StopMarker() {
        if(m_missHitDelayTween != null) {
            LeanTween.cancel(m_missHitDelayTween.uniqueId);
            m_missHitDelayTween = null;
        }
        if(m_isMarkerMoveRight && m_moveMarkerRightTween != null) {
            LeanTween.cancel(m_moveMarkerRightTween.uniqueId);
        }
        else if(m_isMarkerMoveLeft && m_moveMarkerLeftTween != null) {
            LeanTween.cancel(m_moveMarkerLeftTween.uniqueId);
        }
    }

    /// <summary>
    /// Picks a random x that keeps the whole sector inside the back, between leftEdge + sector/2
    /// and rightEdge − sector/2. For example, a back at 0 that is 600 wide with an 80-wide sector
    /// gives −260 and 260, with the upper bound passed as 261. During the tutorial the sector is
    /// fixed at −260 + 10 = −250, so the marker reaches it on its leftward run.
    /// </summary>
    private void MovePunchSector(bool needTween) {
        Vector3 markerBackPos = m_punchPanelBack.transform.localPosition;
        Vector3 punchSectorSize = m_punchSector.GetComponent<RectTransform>().sizeDelta;
        float sectorPosX = Globals.gRand.Next((int)(markerBackPos.x - m_punchPanelBackSize.x / 2f + punchSectorSize.x / 2f), 
                                                (int)(markerBackPos.x + m_punchPanelBackSize.x / 2f - punchSectorSize.x / 2f) + 1);

        if(!m_wasTutorial) {
            sectorPosX = (int)(markerBackPos.x - m_punchPanelBackSize.x / 2f + punchSectorSize.x / 2f + 10f);
        }
        Vector3 punchSectorLocalPos = m_punchSector.transform.localPosition;
        punchSectorLocalPos.x = sectorPosX;
        if (needTween) {
            // With a tween, the sector slides over 0.1 s and the marker restarts only after it
            // arrives.
            LeanTween.moveLocalX(m_punchSector, punchSectorLocalPos.x, 0.1f).setOnComplete(() => {
                StartMoveMarker();
            });
        } else {
            m_punchSector.transform.localPosition = punchSectorLocalPos;
            StartMoveMarker();
        }
    }

    /// <summary>
    /// Resumes the marker in its recorded direction; if neither direction flag is set, nothing
    /// moves.
    /// </summary>
    private void StartMoveMarker() {
        if(m_isMarkerMoveRight) {
            StartMoveMarkerRight();
        } else if(m_isMarkerMoveLeft) {
            StartMoveMarkerLeft();
        }
    }

    private void ClearObjects() {
        for(int i = 0; i < m_objToClear.Count; i++) {
            Destroy(m_objToClear[i]);
        }
        m_objToClear.Clear();
    }

    /// <summary>
    /// Counts a hit with 2 units of tolerance on each side. A sector at 100 that is 80 wide accepts
    /// marker x strictly between 58 and 142.
    /// </summary>
    private bool IsMarkerInPunchSector() {
        Vector3 markerPos = m_marker.transform.localPosition;
        Vector3 punchSectorPos = m_punchSector.transform.localPosition;
        Vector3 punchSectorSize = m_punchSector.GetComponent<RectTransform>().sizeDelta;
        if (markerPos.x > punchSectorPos.x - punchSectorSize.x / 2f - 2f && markerPos.x < punchSectorPos.x + punchSectorSize.x / 2f + 2f) {
            return true;
        }
        return false;
    }

    public void RemoveObjFromBoard(GameObject obj) {
        Destroy(obj);
        m_objToClear.Remove(obj);
    }

    /// <summary>
    /// The coin is credited to the user and to this run's counter at once, before the animation.
    /// The coin object then flies along a curve to the HUD target in 1 s, fades out and is
    /// destroyed.
    /// </summary>
    public void DropCoin(Vector3 pos) {
        GameObject dropCoinsObj = (GameObject)Instantiate(Resources.Load("prefabs/drop_coins"));
        dropCoinsObj.transform.SetParent(m_interfaceLayer.transform);
        dropCoinsObj.transform.localScale = new Vector3(1f * Globals.gLowResScale, 1f * Globals.gLowResScale, 1f);
        dropCoinsObj.transform.position = pos;
        CanvasGroup cg = dropCoinsObj.GetComponent<CanvasGroup>();
        LeanTween.alphaCanvas(cg, 1f, 0.2f);

        Globals.gGameApp.User.Coins += 1;
        m_coinsCollected += 1;
        m_coinsCountLabel.text = Globals.gGameApp.User.Coins.ToString();

        Vector3[] path = CommonFunctions.CalcBezierPath(dropCoinsObj.transform.position, m_posToFlyCoin, (int)(400f * Globals.gLowResScale), -1);
        LeanTween.move(dropCoinsObj, path, 1f).setEase(LeanTweenType.easeInOutQuint).setOnComplete(() => {
            LeanTween.alphaCanvas(cg, 0f, 0.2f).setOnComplete(() => {
                Destroy(dropCoinsObj);
            });
        });
    }

    /// <summary>
    /// Returns the list itself, so changes made by callers affect this board's list.
    /// </summary>
    public List<GameObject> ObjectsToClear { get { return m_objToClear; } }
    /// <summary>
    /// The oldest live enemy, or null when none are left.
    /// </summary>
    public Character Enemy {
        get {
            if(m_enemies.Count > 0) {
                return m_enemies[0];
            } else {
                return null;
            }
        }
    }

    public bool OnPunchAction { set { m_onPunchAction = value; } }
    public GameObject Player { get { return m_player; } }
}
