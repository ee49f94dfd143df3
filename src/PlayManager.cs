/*
 * Runs one play scene of a grid mining game: each floor is built from a random tilemap prefab, and
 * the scene then handles the player's moves, breaking rock, enemy turns, the inventory, hearts and
 * pick upgrades until the depth reaches zero. Game_Ready rebuilds the object pool and starts the
 * Game_Start coroutine. Game_Start waits for the pool and for GameManager.GameStart, scans the
 * tilemap into the parallel lists tileLocation, inTile and outTile, hides bombs and writes
 * neighbour counts, then places the ladder, skull and stone. Player, Enemy and UI code call back
 * into Go_Tile, Break_Tile, Use_Item and Player_Inventory, which all read and change those lists
 * and the pooled object lists. Next_Map returns everything to the pool, destroys the tilemap,
 * lowers the depth, and either starts Game_Start again or loads the End scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using TMPro;

public class PlayManager : MonoBehaviour
{
    /// <summary>
    /// Cell states. ZERO to EIGHT cast to int equal a neighbour bomb count, so a count can be cast
    /// straight to GROUND. Every GROUND value's int is also an index into ground, so that array
    /// must follow this order.
    /// </summary>
    private enum GROUND { ZERO, ONE, TWO, THREE, FOUR, FIVE, SIX, SEVEN, EIGHT, BOMB, WEAK_WALL, HALF_WEAK_WALL, WALL, HALF_WALL }
    /// <summary>
    /// Only BOMB exists, and Game_Start always sets it, so every MODE.BOMB branch runs.
    /// </summary>
    private enum MODE { BOMB }
    #region Inspector
    [SerializeField] private Grid gameGrid;
    /// <summary>
    /// One prefab is picked at random per floor outside the tutorial. Its first child transform
    /// marks the player's spawn cell.
    /// </summary>
    [SerializeField] private Tilemap[] gameMap;
    /// <summary>
    /// Used instead of gameMap while the tutorial runs. The bomb, ladder and other cells set for
    /// the tutorial by fixed coordinates must exist in these maps.
    /// </summary>
    [SerializeField] private Tilemap[] tutorialMap;
    /// <summary>
    /// Indexed by (int)GROUND: a cell showing TWO uses ground[2], and a revealed bomb uses
    /// ground[(int)GROUND.BOMB].
    /// </summary>
    [SerializeField] private TileBase[] ground;
    /// <summary>
    /// Bombs placed outside the tutorial. Each needs its own Weak_Wall cell, so a map needs at
    /// least this many of them or the placement loop never ends.
    /// </summary>
    [SerializeField] private int bombCount;
    /// <summary>
    /// After this many counted breaks, enemies get a turn. A break is counted only after
    /// SetBreakCount has armed it.
    /// </summary>
    [SerializeField] private int moveBlockCount;
    /// <summary>
    /// Read at nowPickLevel + 1, so entry 0 is never used as a cost. For example, the upgrade from
    /// level 0 to level 1 costs upgradeAmetisCount[1].
    /// </summary>
    [SerializeField] private int[] upgradeAmetisCount;
    /// <summary>
    /// Indexed by efficiencyLevel and handed to Player.Pick_Upgrade, which later passes it back as
    /// Break_Tile's recursion budget.
    /// </summary>
    [SerializeField] private int[] breakRange;
    /// <summary>
    /// Base shake time and distance set by a direct click. Chain breaks add fractions of these.
    /// </summary>
    [SerializeField] private float shakeTimeInc;
    [SerializeField] private float shakeDistanceInc;
    /// <summary>
    /// Used by a bomb blast, and as the limit that chain breaks stop growing at.
    /// </summary>
    [SerializeField] private float shakeTimeMax;
    [SerializeField] private float shakeDistanceMax;
    /// <summary>
    /// Heart bar shake for a hit, which takes priority over dangerousHpShakeDistance while
    /// hpShakeTime lasts.
    /// </summary>
    [SerializeField] private float hitHpShakeDistance;
    [SerializeField] private float dangerousHpShakeDistance;
    /// <summary>
    /// Seconds per phase of the day animator. Three phases make one counted day.
    /// </summary>
    [SerializeField] private float oneDayValue;
    /// <summary>
    /// Pick energy needed at each pick level. It becomes pickEnergyBar.maxValue, and a full bar
    /// makes the upgrade button usable.
    /// </summary>
    [SerializeField] private float[] pickUpgradeValue;
    /// <summary>
    /// Indexed by nowPickLevel (the total number of upgrades), not by powerLevel.
    /// </summary>
    [SerializeField] private float[] power;
    /// <summary>
    /// Indexed by efficiencyLevel, like breakRange.
    /// </summary>
    [SerializeField] private float[] craftRange;
    /// <summary>
    /// Indexed by luckLevel and passed to Player.Pick_Upgrade.
    /// </summary>
    [SerializeField] private float[] luckyValue;
    [SerializeField] private GameObject[] gameObj;
    /// <summary>
    /// Inventory slots. In each one, child 1 holds the selection image and child 2 holds the item
    /// image.
    /// </summary>
    [SerializeField] private GameObject[] inventory;
    [SerializeField] private ParticleSystem breakEffect;
    [SerializeField] private LineRenderer attackLine;
    [SerializeField] private GameObject PickUpgradePanel;
    [SerializeField] private GameObject AmetisstonePanel;
    [SerializeField] private GameObject mapChangePanel;
    [SerializeField] private GameObject clickObject;
    [SerializeField] private GameObject abilityContent;
    [SerializeField] private GameObject diePanel;
    [SerializeField] private TutorialManager tutorialManager;
    [SerializeField] private TextMeshProUGUI floorText;
    [SerializeField] private TextMeshProUGUI upgradePickText;
    [SerializeField] private TextMeshProUGUI dayCountText;
    [SerializeField] private Camera UICam;
    [SerializeField] private Button durabilityButton;
    [SerializeField] private Button flashButton;
    [SerializeField] private Button pickButton;
    [SerializeField] private Sprite normalHeart;
    [SerializeField] private Sprite poisonHeart;
    [SerializeField] private Sprite[] pickLevelSprite;
    [SerializeField] private Image progressImage;
    [SerializeField] private Image[] playerHp;
    [SerializeField] private Slider durabilitySlider;
    [SerializeField] private Slider progressSlider;
    [SerializeField] private Slider levelSlider;
    [SerializeField] private Slider powerSlider;
    [SerializeField] private Slider efficiencySlider;
    [SerializeField] private Slider luckSlider;
    #endregion
    #region private
    private Tilemap spawnTilemap;
    /// <summary>
    /// tileLocation, inTile and outTile share one index for each map cell. inTile is what lies
    /// under the cell and outTile is what is shown.
    /// </summary>
    private List<Vector3Int> tileLocation;
    /// <summary>
    /// A bomb, a neighbour count or a wall. A breakable cell's count is copied into outTile when it
    /// is broken.
    /// </summary>
    private List<GROUND> inTile;
    /// <summary>
    /// The visible state, which decides whether a cell can be entered: any WALL, HALF_WALL,
    /// WEAK_WALL or HALF_WEAK_WALL value blocks it.
    /// </summary>
    private List<GROUND> outTile;
    private MODE gameMode;
    /// <summary>
    /// A request for an enemy turn. Update consumes it once per frame through Turn_Change.
    /// </summary>
    private bool turnChange;
    /// <summary>
    /// Set by Player_Hp when the last changed heart sits in the lowest third. Hp_Shake reads it.
    /// </summary>
    private bool dangerous;
    private bool poison;
    /// <summary>
    /// Whether the current floor places a skull. Next_Map sets it for the next floor, and revealing
    /// the skull clears it.
    /// </summary>
    private bool isSkull;
    /// <summary>
    /// Armed from outside through SetBreakCount. The next in-range Break_Tile consumes it while
    /// enemies exist.
    /// </summary>
    private bool setBreakCount;
    private bool nextMap;
    /// <summary>
    /// True only until the first floor fades in, which waits one extra second.
    /// </summary>
    private bool gameBegin;
    /// <summary>
    /// Enables the camera follow. Death clears it.
    /// </summary>
    private bool gameStart;
    private bool inHole;
    private bool isTutorial;
    /// <summary>
    /// Set from outside. Game_Start consumes it at the next floor start to switch the run out of
    /// tutorial mode.
    /// </summary>
    private bool tutorialEnd;
    private int nowBombCount;
    /// <summary>
    /// Total pick upgrades bought. It is the sum of powerLevel, efficiencyLevel and luckLevel, and
    /// it caps at pickLevelSprite.Length - 1.
    /// </summary>
    private int nowPickLevel;
    private int powerLevel;
    private int efficiencyLevel;
    private int luckLevel;
    /// <summary>
    /// The selected inventory slot. Player.Hand mirrors its sprite.
    /// </summary>
    private int selectIndex;
    private int depth; // 출발 후 여행자 현재 위치
    private int maxDepth; // 출발 전 여행자에게 전해진 목적지
    /// <summary>
    /// Not kept live. Player_Inventory "ametiscount" recounts it from slot sprites, so callers
    /// refresh it before reading it.
    /// </summary>
    private int ametisCount;
    /// <summary>
    /// Counted breaks since the last enemy turn. It resets to 0 when it reaches moveBlockCount.
    /// </summary>
    private int breakCount;
    private int nowDay;
    private float camShakeTime;
    private float hpShakeTime;
    private float camShakeDistance;
    /// <summary>
    /// The distance of the shake now running. A new shake starts only if a larger one is requested.
    /// </summary>
    private float beforeCamShakeDistance;
    private float hpShakeDistance;
    private float realTime;
    private GameObject cam;
    private GameObject spawnPlayer;
    private GameObject spawnLadder;
    private GameObject spawnSkull;
    private GameObject spawnAmetisstone;
    private List<GameObject> spawnEnemy;
    private List<GameObject> spawnItem;
    private List<GameObject> spawnObject;
    private Player playerScript;
    private Slider durabilityEnergyBar;
    private Slider flashEnergyBar;
    private Slider pickEnergyBar;
    private Image durabilityImage;
    private Image flashImage;
    private Image pickImage;
    private Image clickImage;
    private Image[] invenSelectImage;
    private Image[] invenItemImage;
    /// <summary>
    /// Carry a stolen item's name and sprite out of Player_Inventory "lose" to the bat that took
    /// it.
    /// </summary>
    private string temporaryString;
    private Sprite temporarySprite;
    private Animator progressAnim;
    /// <summary>
    /// Coroutine handles are kept so the same coroutine can be stopped later. poisonCor being
    /// non-null also means poison is active.
    /// </summary>
    IEnumerator camShakeCor;
    IEnumerator hpShakeCor;
    IEnumerator nextMapCor;
    IEnumerator gameReadyCor;
    IEnumerator poisonCor;
    IEnumerator drawCor;
    #endregion
    private void Awake()
    {
        tileLocation = new List<Vector3Int>();
        inTile = new List<GROUND>();
        outTile = new List<GROUND>();
        spawnEnemy = new List<GameObject>();
        spawnItem = new List<GameObject>();
        spawnObject = new List<GameObject>();
        setBreakCount = false;
        turnChange = false;
        nextMap = false;
        isSkull = true;
        gameBegin = true;
        isTutorial = Singleton<GameManager>.Instance.Tutorial;
        nowDay = 0;
        realTime = 0;
        breakCount = 0;
        nowPickLevel = 0;
        powerLevel = 0;
        // Each upgrade track spans the number of pick sprites less one, which is the highest
        // nowPickLevel.
        levelSlider.maxValue = pickLevelSprite.Length - 1;
        powerSlider.maxValue = pickLevelSprite.Length - 1;
        efficiencySlider.maxValue = pickLevelSprite.Length - 1;
        luckSlider.maxValue = pickLevelSprite.Length - 1;
        efficiencyLevel = 0;
        luckLevel = 0;
        selectIndex = 0;
        beforeCamShakeDistance = 0;
        // depth counts down from maxDepth toward 0, and the progress bar shows the distance
        // covered, maxDepth - depth.
        maxDepth = 1000;
        depth = maxDepth;
        dayCountText.text = 0.ToString();
        progressSlider.maxValue = maxDepth;
        progressSlider.value = maxDepth - depth;
        nowBombCount = bombCount;
        progressAnim = progressImage.GetComponent<Animator>();
        cam = GameObject.FindWithTag("MainCamera");
        // Each ability button holds its energy slider at child 0 and its icon at child 1.
        durabilityEnergyBar = durabilityButton.transform.GetChild(0).GetComponent<Slider>();
        flashEnergyBar = flashButton.transform.GetChild(0).GetComponent<Slider>();
        pickEnergyBar = pickButton.transform.GetChild(0).GetComponent<Slider>();
        durabilityImage = durabilityButton.transform.GetChild(1).GetComponent<Image>();
        flashImage = flashButton.transform.GetChild(1).GetComponent<Image>();
        pickImage = pickButton.transform.GetChild(1).GetComponent<Image>();
        clickImage = clickObject.GetComponent<Image>();
        invenSelectImage = new Image[inventory.Length];
        invenItemImage = new Image[inventory.Length];
        for (int i = 0; i < inventory.Length; i++)
        {
            invenSelectImage[i] = inventory[i].transform.GetChild(1).GetComponent<Image>();
            invenItemImage[i] = inventory[i].transform.GetChild(2).GetComponent<Image>();
        }
    }
    /// <summary>
    /// Start runs after Awake has set nowPickLevel to 0, so the pick bar starts with the level 0
    /// requirement.
    /// </summary>
    private void Start()
    {
        floorText.text = depth.ToString() + "m";
        pickEnergyBar.maxValue = pickUpgradeValue[nowPickLevel];
        Game_Ready();
    }
    private void Update()
    {
        // While an item is dragged, its image follows the cursor in UI camera space, flattened to
        // z = 0.
        if (clickImage.enabled)
        {
            Vector3 mouseWorldPos = UICam.ScreenToWorldPoint(Input.mousePosition);
            mouseWorldPos.z = 0;
            clickObject.transform.position = mouseWorldPos;
        }
        // The player stands exactly on an item's cell and picks it up. The loop stops after one
        // item because "drop" removes it from spawnItem through Return_Object. With a full bag
        // nothing is stored and the item stays listed.
        for (int i = 0; i < spawnItem.Count; i++)
        {
            if (spawnPlayer.transform.position == spawnItem[i].transform.position)
            {
                Player_Inventory(spawnItem[i], "drop", 1);
                Player_Inventory(null, "select", selectIndex);
                break;
            }
        }
        // Damage drains hearts from the last toward the first, so an empty first heart means all
        // hearts are empty. The check repeats every frame while this holds.
        if (playerHp[0].fillAmount <= 0)
        {
            if (isTutorial)
            {
                // In the tutorial the player cannot die. One heart is refilled instead.
                Player_Hp(1);
            }
            else
            {
                Image panelImage = mapChangePanel.GetComponent<Image>();
                Color panelColor = panelImage.color;
                panelColor.a = 0.7f;
                panelImage.color = panelColor;
                diePanel.SetActive(true);
                gameStart = false;
            }
        }
        if (turnChange)
        {
            turnChange = false;
            Turn_Change();
        }
        // Every oneDayValue seconds the animator moves morning to afternoon to night and back to
        // morning. Only night to morning adds a day. If the animator is in none of those states
        // when the timer fires, that tick is lost.
        realTime += Time.deltaTime;
        if (realTime > oneDayValue)
        {
            realTime = 0;
            if (progressAnim.GetCurrentAnimatorStateInfo(0).IsName("progress_morning"))
            {
                progressAnim.SetBool("morning", false);
                progressAnim.SetBool("afternoon", true);
            }
            else if (progressAnim.GetCurrentAnimatorStateInfo(0).IsName("progress_afternoon"))
            {
                progressAnim.SetBool("afternoon", false);
                progressAnim.SetBool("night", true);
            }
            else if (progressAnim.GetCurrentAnimatorStateInfo(0).IsName("progress_night"))
            {
                progressAnim.SetBool("night", false);
                progressAnim.SetBool("morning", true);
                nowDay++;
                dayCountText.text = nowDay.ToString();
            }
        }
    }
    private void LateUpdate()
    {
        if (gameStart)
        {
            // The camera keeps its own z and closes 1% of the gap to the player each frame, so the
            // follow speed depends on frame rate.
            Vector3 targetPos = new Vector3(spawnPlayer.transform.position.x, spawnPlayer.transform.position.y, cam.transform.position.z);
            cam.transform.position = Vector3.Lerp(cam.transform.position, targetPos, 0.01f);
        }
    }
    private void Game_Ready()
    {
        // Clears and refills the pool and registers this manager with it before the floor
        // coroutine waits on PoolManager.Generate.
        Singleton<PoolManager>.Instance.Delete_Object();
        Singleton<PoolManager>.Instance.Generate_Object();
        Singleton<PoolManager>.Instance.Playmanager = this;
        gameReadyCor = Game_Start();
        StartCoroutine(gameReadyCor);
    }
    private IEnumerator Game_Start()
    {
        // Leaving the tutorial is handled here, at the start of the next floor. Tutorial_End
        // resets depth before floorText below is written.
        if (tutorialEnd)
        {
            tutorialEnd = false;
            isTutorial = false;
            Singleton<GameManager>.Instance.Tutorial = false;
            Tutorial_End();
        }
        // The pooled player, ladder, skull and stone can be fetched only once the pool reports it
        // has finished generating.
        while (!Singleton<PoolManager>.Instance.Generate)
        {
            yield return null;
        }
        spawnPlayer = Singleton<PoolManager>.Instance.Get_Object("player");
        playerScript = spawnPlayer.GetComponent<Player>();
        spawnLadder = Singleton<PoolManager>.Instance.Get_Object("ladder");
        spawnSkull = Singleton<PoolManager>.Instance.Get_Object("skull");
        spawnAmetisstone = Singleton<PoolManager>.Instance.Get_Object("ametisstone");
        floorText.text = depth.ToString() + "m";
        progressSlider.value = maxDepth - depth;
        gameMode = MODE.BOMB;
        if (gameMode == MODE.BOMB)
        {
            if (isTutorial)
            {
                spawnTilemap = Instantiate(tutorialMap[Random.Range(0, tutorialMap.Length)]);
            }
            else
            {
                spawnTilemap = Instantiate(gameMap[Random.Range(0, gameMap.Length)]);
            }
        }
        // Walks the whole cell bounds and records only cells that have a tile, so the three lists
        // cover the map and nothing else. Tiles are told apart by asset name. Any tile name not
        // listed counts as open ground.
        spawnTilemap.transform.parent = gameGrid.transform;
        BoundsInt bounds = spawnTilemap.cellBounds; // 그라운드 크기값
        tileLocation.Clear();
        inTile.Clear();
        outTile.Clear();
        for (int x = bounds.xMin; x < bounds.xMax; x++)
        {
            for (int y = bounds.yMin; y < bounds.yMax; y++)
            {
                Vector3Int place = new Vector3Int(x, y, 0);
                if (spawnTilemap.HasTile(place))
                {
                    if (spawnTilemap.GetTile(place).name == "Wall")
                    {
                        inTile.Add(GROUND.WALL);
                        outTile.Add(GROUND.WALL);
                    }
                    else if (spawnTilemap.GetTile(place).name == "Weak_Wall")
                    {
                        inTile.Add(GROUND.ZERO);
                        outTile.Add(GROUND.WEAK_WALL);
                    }
                    else if (spawnTilemap.GetTile(place).name == "Half_Weak_Wall")
                    {
                        inTile.Add(GROUND.ZERO);
                        outTile.Add(GROUND.HALF_WEAK_WALL);
                    }
                    else
                    {
                        inTile.Add(GROUND.ZERO);
                        outTile.Add(GROUND.ZERO);
                    }
                    tileLocation.Add(place);
                }
            }
        }

        if (gameMode == MODE.BOMB)
        {
            if (isTutorial)
            {
                // The tutorial uses one bomb in a fixed cell, which must exist in every tutorial
                // map or FindIndex returns -1.
                nowBombCount = 1;
                int fidx = tileLocation.FindIndex(delegate (Vector3Int a) { return a == new Vector3Int(-6, -1, 0); });
                inTile[fidx] = GROUND.BOMB;
            }
            else
            {
                nowBombCount = bombCount;
                // Random tries repeat until enough distinct weak-wall cells hold a bomb. Open
                // ground and solid walls never get one.
                while (nowBombCount > 0) // 폭탄 개수만큼 반복
                {
                    int randomNum = Random.Range(0, tileLocation.Count);
                    if (outTile[randomNum] == GROUND.WEAK_WALL && inTile[randomNum] != GROUND.BOMB)
                    {
                        inTile[randomNum] = GROUND.BOMB;
                        nowBombCount--;
                    }
                }
            }
            // Gives every non-bomb, non-wall cell its count of bomb neighbours among the eight
            // around it. Neighbours off the map are skipped by HasTile, so FindIndex always finds
            // them. For example, a cell with bombs to its left and upper-right gets TWO. Open
            // cells show the number tile at once, and weak-wall cells keep showing rock until
            // broken. Cells set to a number earlier in this loop are not mistaken for bombs,
            // because only BOMB is counted.
            for (int i = 0; i < tileLocation.Count; i++)
            {
                if (inTile[i] == GROUND.ZERO)
                {
                    int aroundBombCount = 0;
                    for (int h = -1; h <= 1; h++)
                    {
                        for (int v = -1; v <= 1; v++)
                        {
                            if (h != 0 || v != 0)
                            {
                                Vector3Int vecInt = Vector3Int.zero;
                                vecInt.x = tileLocation[i].x + h;
                                vecInt.y = tileLocation[i].y + v;
                                if (spawnTilemap.HasTile(vecInt))
                                {
                                    int hidx = tileLocation.FindIndex(delegate (Vector3Int a) { return a == vecInt; });
                                    if (inTile[hidx] == GROUND.BOMB)
                                    {
                                        aroundBombCount++;
                                    }
                                }
                            }
                        }
                    }
                    if (outTile[i] == GROUND.ZERO)
                    {
                        outTile[i] = (GROUND)aroundBombCount;
                        spawnTilemap.SetTile(tileLocation[i], ground[(int)outTile[i]]);
                    }
                    inTile[i] = (GROUND)aroundBombCount;
                }
            }
            bool isSetLadder = false;
            bool isSetSkull = false;
            bool isSetAmetisstone = false;
            // On a floor without a skull, the skull counts as already placed, so the loop below
            // only places the ladder and the stone, and one left from an earlier floor is hidden.
            if (!isSkull) isSetSkull = true;
            if (!isSkull) spawnSkull.SetActive(false);
            if (isTutorial)
            {
                int hidx = tileLocation.FindIndex(delegate (Vector3Int a) { return a == new Vector3Int(-18, -1, 0); });
                spawnLadder.transform.position = tileLocation[hidx];
                spawnLadder.SetActive(false);
                spawnSkull.SetActive(false);
                spawnAmetisstone.SetActive(false);
            }
            else
            {
                // The ladder, skull and stone go on random cells without a bomb or wall. The skull
                // must not share the ladder's cell, nor the stone the ladder's or the skull's.
                // Anything placed under a weak wall stays hidden until that rock is broken.
                while (!(isSetLadder && isSetSkull && isSetAmetisstone))
                {
                    int randomNum = Random.Range(0, tileLocation.Count);
                    if (inTile[randomNum] != GROUND.BOMB && outTile[randomNum] != GROUND.WALL && outTile[randomNum] != GROUND.HALF_WALL)
                    {
                        if (!isSetLadder)
                        {
                            isSetLadder = true;
                            spawnLadder.transform.position = tileLocation[randomNum];
                            if (outTile[randomNum] == GROUND.WEAK_WALL || outTile[randomNum] == GROUND.HALF_WEAK_WALL)
                            {
                                spawnLadder.SetActive(false);
                            }
                            else
                            {
                                spawnLadder.SetActive(true);
                            }
                        }
                        else if (!isSetSkull)
                        {
                            if (spawnLadder.transform.position != tileLocation[randomNum])
                            {
                                isSetSkull = true;
                                spawnSkull.transform.position = tileLocation[randomNum];
                                if (outTile[randomNum] == GROUND.WEAK_WALL || outTile[randomNum] == GROUND.HALF_WEAK_WALL)
                                {
                                    spawnSkull.SetActive(false);
                                }
                                else
                                {
                                    spawnSkull.SetActive(true);
                                }
                            }
                        }
                        else
                        {
                            if (!isSetAmetisstone)
                            {
                                // On a floor without a skull, the skull keeps its position from an
                                // earlier floor, so that cell is not excluded then.
                                if (spawnLadder.transform.position != tileLocation[randomNum] && (!isSkull || spawnSkull.transform.position != tileLocation[randomNum]))
                                {
                                    isSetAmetisstone = true;
                                    spawnAmetisstone.transform.position = tileLocation[randomNum];
                                    if (outTile[randomNum] == GROUND.WEAK_WALL || outTile[randomNum] == GROUND.HALF_WEAK_WALL)
                                    {
                                        spawnAmetisstone.SetActive(false);
                                    }
                                    else
                                    {
                                        spawnAmetisstone.SetActive(true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // The floor is fully built but stays hidden until the GameManager allows play to start.
        while (!Singleton<GameManager>.Instance.GameStart)
        {
            yield return null;
        }
        gameStart = true;
        Vector3Int spawnPos = Vector3Int.zero;
        // The spawn cell is the map prefab's first child, truncated to whole cell coordinates.
        spawnPos.x = (int)spawnTilemap.transform.GetChild(0).position.x;
        spawnPos.y = (int)spawnTilemap.transform.GetChild(0).position.y;
        spawnPlayer.transform.position = spawnPos;
        playerScript.enabled = true;
        playerScript.GetPosition = spawnPos;
        // Reapplies the current efficiency and luck levels to the newly enabled player on every
        // floor.
        playerScript.Pick_Upgrade(breakRange[efficiencyLevel], craftRange[efficiencyLevel], luckyValue[luckLevel]);
        spawnPlayer.SetActive(true);
        // A new heart shake coroutine starts on each floor, and Next_Map stops the previous one.
        hpShakeCor = Hp_Shake();
        StartCoroutine(hpShakeCor);
        if (isTutorial)
        {
            playerScript.IsAttack = true;
            playerScript.NoBreak = true;
            playerScript.NoCheck = true;
            playerScript.NowEat = false;
        }
        // Slot 0 is selected on every floor start.
        Player_Inventory(null, "select", 0);
        if (invenItemImage[selectIndex].gameObject.activeSelf)
        {
            playerScript.Hand = invenItemImage[selectIndex].sprite;
        }
        else
        {
            playerScript.Hand = null;
        }
        Image panelImage = mapChangePanel.GetComponent<Image>();
        Color panelColor = panelImage.color;
        WaitForSeconds ws = new WaitForSeconds(0.03f);
        // The cover panel fades by 0.01 alpha every 0.03 s, so a fully opaque panel takes about 3
        // s to clear, plus one second on the first floor.
        if (gameBegin)
        {
            gameBegin = false;
            yield return new WaitForSeconds(1);
        }
        while (panelColor.a > 0)
        {
            panelColor.a -= 0.01f;
            panelImage.color = panelColor;
            yield return ws;
        }
        if (isTutorial)
        {
            tutorialManager.Tutorial_Setting(playerScript, this);
        }
        // Drops any enemy turn requested while the floor was fading in.
        turnChange = false;
    }
    /// <summary>
    /// Decides whether a mover named "player" or "enemy" may step onto pos, and applies what
    /// stepping there causes. Cells outside the map and every wall state refuse everyone. A player
    /// is stopped by a live enemy (attacking it), by the skull and by the stone. An enemy is
    /// stopped by the player (attacking) or by another live enemy.
    /// </summary>
    public bool Go_Tile(Vector3Int pos, string name, GameObject getObj) // 타일 이동 가능여부 확인 함수
    {
        int idx = tileLocation.FindIndex(delegate (Vector3Int a) { return a == pos; });
        if (idx != -1)
        {
            if (outTile[idx] != GROUND.WALL && outTile[idx] != GROUND.WEAK_WALL && outTile[idx] != GROUND.HALF_WEAK_WALL && outTile[idx] != GROUND.HALF_WALL)
            {
                if (name == "player")
                {
                    if (gameMode == MODE.BOMB)
                    {
                        if (spawnEnemy.Count > 0)
                        {
                            foreach (GameObject obj in spawnEnemy)
                            {
                                Enemy enemyScript = obj.GetComponent<Enemy>();
                                if (pos == enemyScript.GetPosition && obj.activeSelf && !enemyScript.Die)
                                {
                                    // Bumping into a live enemy is the player's attack, and the
                                    // player does not move.
                                    playerScript.IsAttack = true;
                                    enemyScript.Attacked(playerScript.AttackPower);
                                    return false;
                                }
                            }
                        }
                        // The item is taken while the move still goes ahead, and the ametis count
                        // and durability bar are refreshed.
                        if (spawnItem.Count > 0) // 아이템 받기
                        {
                            foreach (GameObject obj in spawnItem)
                            {
                                Item itemScript = obj.GetComponent<Item>();
                                if (pos == itemScript.GetPosition)
                                {
                                    if (isTutorial)
                                    {
                                        tutorialManager.NowItem = itemScript.Name;
                                        tutorialManager.Tutorial_Signal("itemget");
                                    }
                                    Player_Inventory(obj, "drop", 1);
                                    Player_Inventory(null, "select", selectIndex);
                                    Player_Inventory(null, "ametiscount", 0);
                                    Item_Energe("ametis", ametisCount);
                                    break;
                                }
                            }
                        }
                        if (spawnObject.Count > 0)
                        {
                            // A web stops the player and is dropped from spawnObject. The break is
                            // needed because the list was just changed. A hole starts Next_Map
                            // through the hole branch, and the move still goes ahead.
                            foreach (GameObject obj in spawnObject)
                            {
                                if (obj.transform.position == pos)
                                {
                                    if (obj.GetComponent<Object>().Name == "web")
                                    {
                                        if (isTutorial)
                                        {
                                            tutorialManager.Tutorial_Signal("webstop");
                                        }
                                        playerScript.Stop(obj);
                                        spawnObject.Remove(obj);
                                        break;
                                    }
                                    else if (obj.GetComponent<Object>().Name == "hole")
                                    {
                                        inHole = true;
                                        nextMapCor = Next_Map();
                                        StartCoroutine(nextMapCor);
                                    }
                                }
                            }
                        }
                        // The skull drops an item on each of its four neighbours that is open
                        // ground, plus a nameplate on its own cell, then disappears. The player
                        // stays put.
                        if (pos == spawnSkull.transform.position && spawnSkull.activeSelf)
                        {
                            if (spawnSkull.activeSelf)
                            {
                                playerScript.IsAttack = true;
                                Vector3Int vec_up = new Vector3Int(pos.x, pos.y + 1, pos.z);
                                Vector3Int vec_down = new Vector3Int(pos.x, pos.y - 1, pos.z);
                                Vector3Int vec_right = new Vector3Int(pos.x + 1, pos.y, pos.z);
                                Vector3Int vec_left = new Vector3Int(pos.x - 1, pos.y, pos.z);
                                int hidx = tileLocation.FindIndex(delegate (Vector3Int a) { return a == vec_up; });
                                if (outTile[hidx] != GROUND.WALL && outTile[hidx] != GROUND.WEAK_WALL && outTile[hidx] != GROUND.HALF_WEAK_WALL && outTile[hidx] != GROUND.HALF_WALL)
                                {
                                    Item_Spawn(vec_up, null);
                                }
                                hidx = tileLocation.FindIndex(delegate (Vector3Int a) { return a == vec_down; });
                                if (outTile[hidx] != GROUND.WALL && outTile[hidx] != GROUND.WEAK_WALL && outTile[hidx] != GROUND.HALF_WEAK_WALL && outTile[hidx] != GROUND.HALF_WALL)
                                {
                                    Item_Spawn(vec_down, null);
                                }
                                hidx = tileLocation.FindIndex(delegate (Vector3Int a) { return a == vec_left; });
                                if (outTile[hidx] != GROUND.WALL && outTile[hidx] != GROUND.WEAK_WALL && outTile[hidx] != GROUND.HALF_WEAK_WALL && outTile[hidx] != GROUND.HALF_WALL)
                                {
                                    Item_Spawn(vec_left, null);
                                }
                                hidx = tileLocation.FindIndex(delegate (Vector3Int a) { return a == vec_right; });
                                if (outTile[hidx] != GROUND.WALL && outTile[hidx] != GROUND.WEAK_WALL && outTile[hidx] != GROUND.HALF_WEAK_WALL && outTile[hidx] != GROUND.HALF_WALL)
                                {
                                    Item_Spawn(vec_right, null);
                                }
                                Item_Spawn(pos, "nameplate");
                                spawnSkull.SetActive(false);
                                return false;
                            }
                        }
                        else if (pos == spawnAmetisstone.transform.position && spawnAmetisstone.activeSelf)
                        {
                            // Opens the stone's shop. Three new random abilities are shown only
                            // when none are already showing. The random loop needs at least three
                            // ability children to finish.
                            if (spawnAmetisstone.activeSelf)
                            {
                                int abilityCount = 3;
                                bool attackAbilityCheck = true;
                                playerScript.IsAttack = true;
                                AmetisstonePanel.SetActive(true);
                                for (int i = 0; i < abilityContent.transform.childCount; i++)
                                {
                                    if (abilityContent.transform.GetChild(i).gameObject.activeSelf)
                                    {
                                        attackAbilityCheck = false;
                                        break;
                                    }
                                }
                                while (abilityCount > 0 && attackAbilityCheck)
                                {
                                    int abilityIndex = Random.Range(0, abilityContent.transform.childCount);
                                    if (!abilityContent.transform.GetChild(abilityIndex).gameObject.activeSelf)
                                    {
                                        abilityContent.transform.GetChild(abilityIndex).gameObject.SetActive(true);
                                        abilityCount--;
                                    }
                                }
                                return false;
                            }
                        }
                        else if (pos == spawnLadder.transform.position)
                        {
                            if (isTutorial)
                            {
                                tutorialManager.Tutorial_Signal("exit");
                            }
                            turnChange = false;
                            nextMapCor = Next_Map();
                            StartCoroutine(nextMapCor);
                            return true;
                        }
                    }
                    // An ordinary step by the player gives enemies a turn on the next Update.
                    turnChange = true;
                }
                else if (name == "enemy")
                {
                    Enemy enemyScript = getObj.GetComponent<Enemy>();
                    // An enemy moving onto the player attacks instead of moving. A baby spider
                    // deals no damage, and only the bat and poison enemies add effects.
                    if (pos == playerScript.GetPosition)
                    {
                        if (enemyScript.Name != "babyspider")
                        {
                            getObj.GetComponent<Mover>().IsAttack = true;
                            Player_Hp(-enemyScript.AttackPower);
                        }
                        if (enemyScript.Name == "bat")
                        {
                            Bat batScript = getObj.GetComponent<Bat>();
                            // A bat steals only while it is not already carrying an item. The item
                            // taken is the first filled slot; with an empty bag it takes nothing.
                            if (batScript.ItemName == null)
                            {
                                temporarySprite = null;
                                Player_Inventory(null, "lose", 0);
                                batScript.Steal(temporarySprite, temporaryString);
                            }
                        }
                        else if (enemyScript.Name == "poisonspider" || enemyScript.Name == "poisonbat")
                        {
                            // Poison does not stack: a new poisoning is ignored while the current
                            // one runs.
                            if (poisonCor == null)
                            {
                                poisonCor = Player_Poison(0.1f, 5);
                                StartCoroutine(poisonCor);
                            }
                        }
                        return false;
                    }
                    else
                    {
                        if (spawnEnemy.Count > 0)
                        {
                            foreach (GameObject obj in spawnEnemy)
                            {
                                Enemy eScript = obj.GetComponent<Enemy>();
                                if (pos == eScript.GetPosition && obj.activeSelf && !eScript.Die)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
                // Reached by every allowed move except a ladder exit, which returns earlier.
                if (isTutorial)
                {
                    tutorialManager.Tutorial_Signal("move");
                }
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Breaks the weak rock at pos and spreads like a minesweeper flood fill. breakRange is the
    /// remaining recursion budget and craftRange is the largest distance from the player that may
    /// be broken. mouseClick tells a direct hit from a chain break. A cell with no bomb neighbours
    /// calls this again on its 3x3 block with breakRange - 1. For example, breakRange 3 opens the
    /// clicked cell, then up to two rings around it, and the third ring's calls get 0 and do
    /// nothing.
    /// </summary>
    public void Break_Tile(Vector3 pos, int breakRange, float craftRange, bool mouseClick) // 타일 파괴&아이템 생성 함수
    {
        if (breakRange > 0)
        {
            Vector3Int tpos = Vector3Int.zero;
            tpos.x = Mathf.RoundToInt(pos.x);
            tpos.y = Mathf.RoundToInt(pos.y);
            int idx = tileLocation.FindIndex(delegate (Vector3Int a) { return a == tpos; });
            if (idx != -1)
            {
                Vector2 distance = spawnPlayer.transform.position;
                distance.x -= tileLocation[idx].x;
                distance.y -= tileLocation[idx].y;
                // Straight-line distance in cells. With craftRange 1.5, diagonal neighbours (about
                // 1.41 away) can be broken but cells two away cannot.
                if (distance.magnitude <= craftRange)
                {
                    // Each arming counts one break only. For example, with moveBlockCount 3 the
                    // third counted break gives enemies a turn and restarts the count.
                    if (setBreakCount && spawnEnemy.Count > 0)
                    {
                        setBreakCount = false;
                        breakCount++;
                        if (breakCount >= moveBlockCount)
                        {
                            breakCount = 0;
                            turnChange = true;
                        }
                    }
                    // Only weak rock breaks. Solid walls and already open cells fall through with
                    // no effect, which also ends the recursion on them.
                    if (outTile[idx] == GROUND.WEAK_WALL || outTile[idx] == GROUND.HALF_WEAK_WALL)
                    {
                        if (isTutorial)
                        {
                            tutorialManager.Tutorial_Signal("break");
                        }
                        // Removes at most one ink mark left on this cell by the paint gun.
                        for (int i = 0; i < spawnItem.Count; i++)
                        {
                            GameObject obj = spawnItem[i];
                            if (obj.GetComponent<Object>().Name == "ink" && obj.transform.position == tpos)
                            {
                                obj.SetActive(false);
                                spawnItem.Remove(obj);
                                Singleton<PoolManager>.Instance.Return_Object(obj, "ink");
                                break;
                            }
                        }
                        // Revealing copies the hidden state to the visible one: a count tile, or
                        // the bomb tile for a bomb.
                        outTile[idx] = inTile[idx];
                        spawnTilemap.SetTile(tileLocation[idx], ground[(int)outTile[idx]]);
                        transform.position = pos;
                        breakEffect.Play();
                        // Breaking a cell turns the rock just above it into its half form. The
                        // half form still blocks movement.
                        Vector3Int tpos_up = tpos;
                        tpos_up.y = tpos_up.y + 1;
                        int hidx = tileLocation.FindIndex(delegate (Vector3Int a) { return a == tpos_up; });
                        if (hidx != -1)
                        {
                            if (outTile[hidx] == GROUND.WEAK_WALL)
                            {
                                outTile[hidx] = GROUND.HALF_WEAK_WALL;
                                spawnTilemap.SetTile(tileLocation[hidx], ground[(int)GROUND.HALF_WEAK_WALL]);
                            }
                            else if (outTile[hidx] == GROUND.WALL)
                            {
                                outTile[hidx] = GROUND.HALF_WALL;
                                spawnTilemap.SetTile(tileLocation[hidx], ground[(int)GROUND.HALF_WALL]);
                            }
                        }
                        bool isDie = false;
                        if (inTile[idx] == GROUND.BOMB)
                        {
                            if (isTutorial)
                            {
                                tutorialManager.Tutorial_Signal("bomb");
                            }
                            // A bomb costs 20 durability and sets the strongest shake. Durability
                            // at or below zero ends the run.
                            durabilitySlider.value -= 20;
                            camShakeDistance = shakeDistanceMax;
                            camShakeTime = shakeTimeMax;
                            if (durabilitySlider.value <= 0)
                            {
                                isDie = true;
                            }
                        }
                        else
                        {
                            if (mouseClick)
                            {
                                camShakeTime = shakeTimeInc;
                                camShakeDistance = shakeDistanceInc;
                                // Pick energy grows by 1 per direct break (10 in the tutorial)
                                // until it reaches the requirement for the current level. At the
                                // top level it stops growing.
                                if (pickEnergyBar.value < pickUpgradeValue[nowPickLevel] && nowPickLevel < pickLevelSprite.Length - 1)
                                {
                                    if (gameMode == MODE.BOMB)
                                    {
                                        if (isTutorial)
                                        {
                                            Item_Energe("pick", pickEnergyBar.value + 10);
                                        }
                                        else
                                        {
                                            Item_Energe("pick", pickEnergyBar.value + 1);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Chain breaks build the shake up in small steps and stop adding
                                // once the maximum is reached.
                                if (camShakeTime < shakeTimeMax) camShakeTime += shakeTimeInc / 40;
                                if (camShakeDistance < shakeDistanceMax) camShakeDistance += shakeDistanceInc / 4;
                            }
                        }
                        // A running shake is replaced only by a stronger one. Weaker requests only
                        // change the shared camShakeTime.
                        if (beforeCamShakeDistance < camShakeDistance)
                        {
                            if (camShakeCor != null) StopCoroutine(camShakeCor);
                            camShakeCor = Camera_Shake();
                            StartCoroutine(camShakeCor);
                        }
                        if (isDie)
                        {
                            Image panelImage = mapChangePanel.GetComponent<Image>();
                            Color panelColor = panelImage.color;
                            panelColor.a = 0.7f;
                            panelImage.color = panelColor;
                            diePanel.SetActive(true);
                            gameStart = false;
                        }
                        else
                        {
                            if (gameMode == MODE.BOMB)
                            {
                                // Each revealed non-bomb cell rolls separately for a monster and
                                // for an item against the player's luck values.
                                if (playerScript.MonsterLuck > Random.value && inTile[idx] != GROUND.BOMB)
                                {
                                    Monster_Spawn(tpos, null);
                                }
                                if (playerScript.ItemLuck > Random.value && inTile[idx] != GROUND.BOMB)
                                {
                                    Item_Spawn(tpos, null);
                                }
                                // Objects hidden under this rock appear once it breaks. The skull
                                // appears only on floors that still place one.
                                if (tileLocation[idx] == spawnLadder.transform.position)
                                {
                                    spawnLadder.SetActive(true);
                                }
                                else if (tileLocation[idx] == spawnSkull.transform.position && isSkull)
                                {
                                    isSkull = false;
                                    spawnSkull.SetActive(true);
                                }
                                else if (tileLocation[idx] == spawnAmetisstone.transform.position)
                                {
                                    spawnAmetisstone.SetActive(true);
                                }
                            }
                            // Only a cell with no bomb around it spreads. The 3x3 loop includes
                            // the cell itself, which is now open and is ignored by the recursive
                            // call.
                            if (inTile[idx] == GROUND.ZERO)
                            {
                                for (int h = -1; h <= 1; h++)
                                {
                                    for (int v = -1; v <= 1; v++)
                                    {
                                        Vector3Int vecInt = tpos;
                                        vecInt.x = vecInt.x + h;
                                        vecInt.y = vecInt.y + v;
                                        Break_Tile(vecInt, breakRange - 1, craftRange, false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// When the cursor is over weak rock while a paint gun is in hand, one paint gun is used and an
    /// "ink" item is left on that cell. The hand is recognised by comparing sprites with the pool's
    /// paint gun.
    /// </summary>
    public void Check_Tile(Vector3 pos)
    {
        Vector3Int tpos = Vector3Int.zero;
        tpos.x = Mathf.RoundToInt(pos.x);
        tpos.y = Mathf.RoundToInt(pos.y);
        int idx = tileLocation.FindIndex(delegate (Vector3Int a) { return a == tpos; });
        if (idx != -1)
        {
            if (outTile[idx] == GROUND.WEAK_WALL || outTile[idx] == GROUND.HALF_WEAK_WALL)
            {
                if (playerScript.Hand == Singleton<PoolManager>.Instance.Rental_Item("paintgun").GetComponent<SpriteRenderer>().sprite)
                {
                    tutorialManager.Tutorial_Signal("shootpaintgun");
                    Player_Inventory(Singleton<PoolManager>.Instance.Rental_Item("paintgun"), "drop", -1);
                    Player_Inventory(null, "select", selectIndex);
                    Item_Spawn(tpos, "ink");
                }
            }
        }
    }
    /// <summary>
    /// Only "ground" is handled: random cells are tried until one is open and free of any enemy,
    /// the player and any spawned object. The map must have such a cell or the loop never ends. Any
    /// other name returns Vector3Int.zero.
    /// </summary>
    public Vector3Int Get_Tile_Position(string tileName)
    {
        if (tileName == "ground")
        {
            while (true)
            {
                int i = Random.Range(0, tileLocation.Count);
                if (outTile[i] != GROUND.WALL && outTile[i] != GROUND.WEAK_WALL && outTile[i] != GROUND.HALF_WALL && outTile[i] != GROUND.HALF_WEAK_WALL)
                {
                    bool isEmpty = true;
                    for (int j = 0; j < spawnEnemy.Count; j++)
                    {
                        if (spawnEnemy[j].transform.position == tileLocation[i])
                        {
                            isEmpty = false;
                            break;
                        }
                    }
                    if (spawnPlayer.transform.position == tileLocation[i])
                    {
                        isEmpty = false;
                    }
                    if (isEmpty)
                    {
                        if (spawnObject.Count == 0)
                        {
                            return tileLocation[i];
                        }
                        // A cell is returned only once the last object has been checked without a
                        // match. A match breaks out and another random cell is tried.
                        for (int j = 0; j < spawnObject.Count; j++)
                        {
                            if (spawnObject[j].transform.position == tileLocation[i])
                            {
                                break;
                            }
                            else
                            {
                                if (j == spawnObject.Count - 1)
                                {
                                    return tileLocation[i];
                                }
                            }
                        }
                    }
                }
            }
        }
        return Vector3Int.zero;
    }
    /// <summary>
    /// Places a pooled enemy on an open cell that is not the player's. A null name asks the pool
    /// for a random enemy, and the tutorial always uses a spider. Spiders and poison spiders also
    /// leave a web on their cell.
    /// </summary>
    public void Monster_Spawn(Vector3Int pos, string monsterName)
    {
        int idx = tileLocation.FindIndex(delegate (Vector3Int a) { return a == pos; });
        if (idx != -1)
        {
            if (outTile[idx] != GROUND.HALF_WEAK_WALL && outTile[idx] != GROUND.HALF_WALL && outTile[idx] != GROUND.WEAK_WALL && outTile[idx] != GROUND.WALL && pos != spawnPlayer.transform.position)
            {
                if (isTutorial)
                {
                    tutorialManager.Tutorial_Signal("monsterspawn");
                }
                GameObject obj;
                string name;
                if (monsterName == null)
                {
                    name = Singleton<PoolManager>.Instance.Random_Spawn("enemy");
                }
                else
                {
                    name = monsterName;
                }
                if (isTutorial)
                {
                    name = "spider";
                }
                obj = Singleton<PoolManager>.Instance.Get_Object(name);
                obj.GetComponent<Object>().GetPosition = pos;
                spawnEnemy.Add(obj);
                if (name == "spider")
                {
                    Object_Spawn(pos, "web");
                }
                else if (name == "poisonspider")
                {
                    Object_Spawn(pos, "web");
                }
            }
        }
    }
    /// <summary>
    /// Places a pooled item on a map cell, except the stone's cell. A null name picks a random
    /// item, or in the tutorial the next item in a fixed cycle of battery, paintgun, ametis, knife,
    /// riceball and back to battery.
    /// </summary>
    public void Item_Spawn(Vector3Int pos, string itemName)
    {
        int idx = tileLocation.FindIndex(delegate (Vector3Int a) { return a == pos; });
        if (idx != -1)
        {
            if (pos != spawnAmetisstone.transform.position)
            {
                GameObject obj = null;
                string name = null;
                if (isTutorial)
                {
                    if (itemName == null)
                    {
                        name = tutorialManager.WhatItem;
                        if (name == "battery")
                        {
                            tutorialManager.NowItem = name;
                            tutorialManager.WhatItem = "paintgun";
                        }
                        else if (name == "paintgun")
                        {
                            tutorialManager.NowItem = name;
                            tutorialManager.WhatItem = "ametis";
                        }
                        else if (name == "ametis")
                        {
                            // The ten recursive calls pass an explicit name and so each places one
                            // ametis. With the one placed below, the tutorial drop is 11 ametis.
                            // The knife step gives 3 knives the same way.
                            for (int i = 0; i < 10; i++)
                            {
                                Item_Spawn(pos, name);
                            }
                            tutorialManager.NowItem = name;
                            tutorialManager.WhatItem = "knife";
                        }
                        else if (name == "knife")
                        {
                            for (int i = 0; i < 2; i++)
                            {
                                Item_Spawn(pos, name);
                            }
                            tutorialManager.NowItem = name;
                            tutorialManager.WhatItem = "riceball";
                        }
                        else if (name == "riceball")
                        {
                            tutorialManager.NowItem = name;
                            tutorialManager.WhatItem = "battery";
                        }
                    }
                    else
                    {
                        name = itemName;
                    }
                }
                else
                {
                    if (itemName == null)
                    {
                        name = Singleton<PoolManager>.Instance.Random_Spawn("item");
                    }
                    else
                    {
                        name = itemName;
                    }
                }
                if (name != null)
                {
                    obj = Singleton<PoolManager>.Instance.Get_Object(name);
                    obj.GetComponent<Object>().GetPosition = pos;
                    spawnItem.Add(obj);
                }
                // Only a nameplate is switched on here.
                if (name == "nameplate")
                {
                    obj.SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// Objects such as webs are placed by transform position, not through GetPosition, and never on
    /// the player's cell.
    /// </summary>
    public void Object_Spawn(Vector3Int pos, string objectName)
    {
        int idx = tileLocation.FindIndex(delegate (Vector3Int a) { return a == pos; });
        if (idx != -1)
        {
            if (pos != spawnPlayer.transform.position)
            {
                GameObject obj = Singleton<PoolManager>.Instance.Get_Object(objectName);
                obj.transform.position = pos;
                spawnObject.Add(obj);
            }
        }
    }
    /// <summary>
    /// Full opacity marks an ability button as usable and 0.3 marks it as unavailable. "ametis"
    /// refers to the durability button.
    /// </summary>
    public void Item_Enabled(string itemName)
    {
        Color color = new Color(1, 1, 1, 1);
        if (itemName == "flashlight")
        {
            flashImage.color = color;
        }
        else if (itemName == "pick")
        {
            pickImage.color = color;
        }
        else if (itemName == "ametis")
        {
            durabilityImage.color = color;
        }
    }
    public void Item_Disabled(string itemName)
    {
        Color color = new Color(1, 1, 1, 0.3f);
        if (itemName == "flashlight")
        {
            flashImage.color = color;
        }
        else if (itemName == "pick")
        {
            pickImage.color = color;
        }
        else if (itemName == "ametis")
        {
            durabilityImage.color = color;
        }
    }
    /// <summary>
    /// Recounts ametis first because several branches spend it. "select" is turned into the name of
    /// the item in the selected slot, but only a battery, knife, riceball or pill. Any other sprite
    /// leaves the name as "select", which matches no branch.
    /// </summary>
    public void Use_Item(string itemName)
    {
        Player_Inventory(null, "ametiscount", 0);
        if (itemName == "select")
        {
            if(invenItemImage[selectIndex].sprite == Singleton<PoolManager>.Instance.Rental_Item("battery").GetComponent<SpriteRenderer>().sprite)
            {
                itemName = "battery";
            }
            else if(invenItemImage[selectIndex].sprite == Singleton<PoolManager>.Instance.Rental_Item("knife").GetComponent<SpriteRenderer>().sprite)
            {
                itemName = "knife";
            }
            else if(invenItemImage[selectIndex].sprite == Singleton<PoolManager>.Instance.Rental_Item("riceball").GetComponent<SpriteRenderer>().sprite)
            {
                itemName = "riceball";
            }
            else if(invenItemImage[selectIndex].sprite == Singleton<PoolManager>.Instance.Rental_Item("pill").GetComponent<SpriteRenderer>().sprite)
            {
                itemName = "pill";
            }
        }
        if (itemName == "flashlight")
        {
            if (isTutorial)
            {
                tutorialManager.Tutorial_Signal("onflash");
            }
            playerScript.Use_Flash();
        }
        else if (itemName == "pick")
        {
            if (isTutorial)
            {
                if (tutorialManager.Upgrade)
                {
                    tutorialManager.Tutorial_Signal("pickbutton");
                }
            }
            // Opens the upgrade panel only below the top pick level, and in the tutorial only once
            // upgrading is allowed. The text shows ametis held against the next level's cost,
            // green when enough is held.
            if (nowPickLevel < pickLevelSprite.Length - 1 && ((isTutorial && tutorialManager.Upgrade) || !isTutorial))
            {
                tutorialManager.Tutorial_Signal("pickbutton");
                if (ametisCount >= upgradeAmetisCount[nowPickLevel + 1])
                {
                    upgradePickText.text = "<color=green>" + ametisCount.ToString() + "</color>" + "/" + upgradeAmetisCount[nowPickLevel + 1];
                }
                else
                {
                    upgradePickText.text = "<color=red>" + ametisCount.ToString() + "</color>" + "/" + upgradeAmetisCount[nowPickLevel + 1];
                }
                PickUpgradePanel.SetActive(true);
            }
        }
        else if (itemName == "battery")
        {
            if (isTutorial)
            {
                if (tutorialManager.UseBattery)
                {
                    tutorialManager.Tutorial_Signal("usebattery");
                    playerScript.FlashBattery = 100;
                    Item_Energe("flashlight", playerScript.FlashBattery);
                    Player_Inventory(Singleton<PoolManager>.Instance.Rental_Item(itemName), "drop", -1);
                }
            }
            else if (!isTutorial)
            {
                // Outside the tutorial a battery adds 10 charge, capped at 100. For example, 95
                // becomes 100.
                if (playerScript.FlashBattery + 10 > 100)
                {
                    playerScript.FlashBattery = 100;
                }
                else
                {
                    playerScript.FlashBattery += 10;
                }
                Item_Energe("flashlight", playerScript.FlashBattery);
                Player_Inventory(Singleton<PoolManager>.Instance.Rental_Item(itemName), "drop", -1);
            }
        }
        else if (itemName == "ametis")
        {
            // Restores 20 durability while it is below full. The cost is the durability bar's
            // maximum in ametis, one inventory slot each.
            if (durabilitySlider.value < durabilitySlider.maxValue && ((isTutorial && tutorialManager.Durability) || !isTutorial))
            {
                tutorialManager.Tutorial_Signal("durabilityrestore");
                ametisCount -= (int)durabilityEnergyBar.maxValue;
                durabilitySlider.value += 20f;
                Player_Inventory(Singleton<PoolManager>.Instance.Rental_Item(itemName), "drop", -(int)durabilityEnergyBar.maxValue);
                Item_Energe("ametis", ametisCount);
            }
        }
        else if (itemName == "knife")
        {
            // The knife works in two presses. The first press sets IsAttack and shows the weapon
            // if a knife is in hand. The second press, with IsAttack set, throws it along the
            // player's WASD facing.
            if (playerScript.IsAttack)
            {
                ThrowItem knife = Singleton<PoolManager>.Instance.Get_Object("knife").GetComponent<ThrowItem>();
                if (knife != null)
                {
                    int flyDistance = 0;
                    Vector3 playerPos = spawnPlayer.transform.position;
                    string dir = playerScript.InputKey;
                    // The knife moves one cell per step, up to FlyDistance. It hits the first live
                    // enemy it meets, lands on its last cell, or stops one cell short of rock. For
                    // example, with FlyDistance 3 thrown right from x = 0, it lands at x = 3, or
                    // at x = 1 if x = 2 is rock. A step off the map ends the flight.
                    for (; flyDistance < knife.FlyDistance; flyDistance++)
                    {
                        if (dir == "W")
                        {
                            playerPos.y += 1;
                        }
                        else if (dir == "A")
                        {
                            playerPos.x -= 1;
                        }
                        else if (dir == "S")
                        {
                            playerPos.y -= 1;
                        }
                        else if (dir == "D")
                        {
                            playerPos.x += 1;
                        }
                        int midx = tileLocation.FindIndex(delegate (Vector3Int a) { return a == playerPos; });
                        if (midx == -1)
                        {
                            break;
                        }
                        if (outTile[midx] != GROUND.HALF_WALL && outTile[midx] != GROUND.HALF_WEAK_WALL && outTile[midx] != GROUND.WALL && outTile[midx] != GROUND.WEAK_WALL)
                        {
                            for (int j = 0; j < spawnEnemy.Count; j++)
                            {
                                if (spawnEnemy[j].transform.position == playerPos && !spawnEnemy[j].GetComponent<Enemy>().Die)
                                {
                                    spawnEnemy[j].GetComponent<Enemy>().Attacked(knife.AttackPower);
                                    Player_Inventory(knife.gameObject, "drop", -1);
                                    knife.gameObject.SetActive(false);
                                    // Setting the counter to FlyDistance ends the outer loop after
                                    // this hit.
                                    flyDistance = knife.FlyDistance;
                                    break;
                                }
                            }
                            if (flyDistance == knife.FlyDistance - 1)
                            {
                                Vector3Int place = Vector3Int.zero;
                                place.x = (int)playerPos.x;
                                place.y = (int)playerPos.y;
                                place.z = (int)playerPos.z;
                                knife.gameObject.SetActive(true);
                                knife.GetPosition = place;
                                spawnItem.Add(knife.gameObject);
                                Player_Inventory(knife.gameObject, "drop", -1);
                                break;
                            }
                        }
                        else
                        {
                            // Steps back off the blocking cell so the knife lands in front of the
                            // rock.
                            if (dir == "W")
                            {
                                playerPos.y -= 1;
                            }
                            else if (dir == "A")
                            {
                                playerPos.x += 1;
                            }
                            else if (dir == "S")
                            {
                                playerPos.y += 1;
                            }
                            else if (dir == "D")
                            {
                                playerPos.x -= 1;
                            }
                            Vector3Int place = Vector3Int.zero;
                            place.x = (int)playerPos.x;
                            place.y = (int)playerPos.y;
                            place.z = (int)playerPos.z;
                            knife.gameObject.SetActive(true);
                            knife.GetPosition = place;
                            spawnItem.Add(knife.gameObject);
                            Player_Inventory(knife.gameObject, "drop", -1);
                            break;
                        }
                    }
                    // The attack line runs from the player to the knife's final cell for half a
                    // second.
                    List<Vector3> positions = new List<Vector3>();
                    positions.Add(spawnPlayer.transform.position);
                    positions.Add(playerPos);
                    drawCor = Draw_Line("attack", positions, 0.5f);
                    StartCoroutine(drawCor);
                }
                playerScript.IsAttack = false;
                playerScript.Weapon(false, null);
            }
            else
            {
                playerScript.IsAttack = true;
                if (playerScript.Hand == Singleton<PoolManager>.Instance.Rental_Item(itemName).GetComponent<SpriteRenderer>().sprite)
                {
                    playerScript.Weapon(true, itemName);
                }
            }
        }
        else if (itemName == "riceball")
        {
            // A riceball heals one heart when the last heart is not full and the player is allowed
            // to eat.
            if (playerHp[playerHp.Length - 1].fillAmount < 1 && playerScript.NowEat)
            {
                if (isTutorial)
                {
                    tutorialManager.Tutorial_Signal("eat");
                }
                Player_Hp(1);
                Player_Inventory(Singleton<PoolManager>.Instance.Rental_Item(itemName), "drop", -1);
            }
        }
        else if (itemName == "pill")
        {
            // A pill ends a running poison and restores the normal heart sprites, but only when
            // the last heart is not full.
            if (playerHp[playerHp.Length - 1].fillAmount < 1 && poisonCor != null)
            {
                StopCoroutine(poisonCor);
                poison = false;
                for (int i = 0; i < playerHp.Length; i++)
                {
                    playerHp[i].sprite = normalHeart;
                }
                Player_Inventory(Singleton<PoolManager>.Instance.Rental_Item(itemName), "drop", -1);
                poisonCor = null;
            }
        }
        if (invenItemImage[selectIndex].gameObject.activeSelf)
        {
            playerScript.Hand = invenItemImage[selectIndex].sprite;
        }
        else
        {
            playerScript.Hand = null;
        }
    }
    /// <summary>
    /// Each of the three upgrades costs the next level's ametis count and raises nowPickLevel and
    /// its own track by one. It then empties the pick energy bar and sets its new requirement.
    /// Deducting upgradeAmetisCount[nowPickLevel] after the increment takes the same amount that
    /// was checked. The level cap is kept by Use_Item, which opens the panel only below the top
    /// level.
    /// </summary>
    public void Pick_Upgrade(string ability) // 곡갱이 업그레이드
    {
        Player_Inventory(null, "ametiscount", 0);
        if (ability == "efficiency")
        {
            if (ametisCount >= upgradeAmetisCount[nowPickLevel + 1])
            {
                if (isTutorial)
                {
                    tutorialManager.Tutorial_Signal("pickupgrade");
                }
                pickButton.enabled = false;
                pickEnergyBar.value = 0;
                nowPickLevel++;
                levelSlider.value = nowPickLevel;
                pickImage.sprite = pickLevelSprite[nowPickLevel];
                efficiencyLevel++;
                efficiencySlider.value = efficiencyLevel;
                PickUpgradePanel.SetActive(false);
                pickEnergyBar.maxValue = pickUpgradeValue[nowPickLevel];
                playerScript.Pick_Upgrade(breakRange[efficiencyLevel], craftRange[efficiencyLevel], luckyValue[luckLevel]);
                Player_Inventory(Singleton<PoolManager>.Instance.Rental_Item("ametis"), "drop", -upgradeAmetisCount[nowPickLevel]);
                Item_Disabled("pick");
            }
        }
        else if (ability == "luck")
        {
            if (ametisCount >= upgradeAmetisCount[nowPickLevel + 1])
            {
                if (isTutorial)
                {
                    tutorialManager.Tutorial_Signal("pickupgrade");
                }
                pickButton.enabled = false;
                pickEnergyBar.value = 0;
                nowPickLevel++;
                levelSlider.value = nowPickLevel;
                pickImage.sprite = pickLevelSprite[nowPickLevel];
                luckLevel++;
                luckSlider.value = luckLevel;
                PickUpgradePanel.SetActive(false);
                pickEnergyBar.maxValue = pickUpgradeValue[nowPickLevel];
                playerScript.Pick_Upgrade(breakRange[efficiencyLevel], craftRange[efficiencyLevel], luckyValue[luckLevel]);
                Player_Inventory(Singleton<PoolManager>.Instance.Rental_Item("ametis"), "drop", -upgradeAmetisCount[nowPickLevel]);
                Item_Disabled("pick");
            }
        }
        else if (ability == "power")
        {
            if (ametisCount >= upgradeAmetisCount[nowPickLevel + 1])
            {
                if (isTutorial)
                {
                    tutorialManager.Tutorial_Signal("pickupgrade");
                }
                pickButton.enabled = false;
                pickEnergyBar.value = 0;
                nowPickLevel++;
                levelSlider.value = nowPickLevel;
                pickImage.sprite = pickLevelSprite[nowPickLevel];
                powerLevel++;
                powerSlider.value = powerLevel;
                PickUpgradePanel.SetActive(false);
                pickEnergyBar.maxValue = pickUpgradeValue[nowPickLevel];
                // Attack power follows the total pick level, so other upgrades do not raise it.
                playerScript.AttackPower = power[nowPickLevel];
                Player_Inventory(Singleton<PoolManager>.Instance.Rental_Item("ametis"), "drop", -upgradeAmetisCount[nowPickLevel]);
                Item_Disabled("pick");
            }
        }
        else if (ability == "close")
        {
            if (!isTutorial)
            {
                PickUpgradePanel.SetActive(false);
                // Closing outside the tutorial reapplies the current pick stats to the player.
                playerScript.Pick_Upgrade(breakRange[efficiencyLevel], craftRange[efficiencyLevel], luckyValue[luckLevel]);
            }
        }
        Player_Inventory(null, "select", selectIndex);
        Item_Energe("ametis", ametisCount);
    }
    /// <summary>
    /// ability holds a name and a cost separated by one space, so "heal1+ 3" buys heal1+ for 3
    /// ametis. A purchase hides the offered abilities, closes the panel and removes the stone, so
    /// each stone sells once. "close" keeps the stone, and because the offers are hidden, stepping
    /// on it again rolls a new set.
    /// </summary>
    public void Ametisstone_Upgrade(string ability)
    {
        string[] str = ability.Split(' ');
        ability = str[0];
        int cost = int.Parse(str[1]);
        Player_Inventory(null, "ametiscount", 0);
        if (ability == "itemluck+")
        {
            if (ametisCount >= cost)
            {
                playerScript.ItemLuck += 0.1f;
                Player_Inventory(Singleton<PoolManager>.Instance.Rental_Item("ametis"), "drop", -cost);
                for (int i = 0; i < abilityContent.transform.childCount; i++)
                {
                    abilityContent.transform.GetChild(i).gameObject.SetActive(false);
                }
                AmetisstonePanel.SetActive(false);
                spawnAmetisstone.SetActive(false);
            }
        }
        else if (ability == "heal1+")
        {
            if (ametisCount >= cost)
            {
                Player_Hp(1);
                Player_Inventory(Singleton<PoolManager>.Instance.Rental_Item("ametis"), "drop", -cost);
                for (int i = 0; i < abilityContent.transform.childCount; i++)
                {
                    abilityContent.transform.GetChild(i).gameObject.SetActive(false);
                }
                AmetisstonePanel.SetActive(false);
                spawnAmetisstone.SetActive(false);
            }
        }
        else if (ability == "flashbattery30+")
        {
            if (ametisCount >= cost)
            {
                // The slider clamps the added 30 to its maximum, and the clamped value is copied
                // into the player's battery.
                Item_Energe("flashlight", flashEnergyBar.value + 30);
                playerScript.FlashBattery = flashEnergyBar.value;
                Player_Inventory(Singleton<PoolManager>.Instance.Rental_Item("ametis"), "drop", -cost);
                for (int i = 0; i < abilityContent.transform.childCount; i++)
                {
                    abilityContent.transform.GetChild(i).gameObject.SetActive(false);
                }
                AmetisstonePanel.SetActive(false);
                spawnAmetisstone.SetActive(false);
            }
        }
        else if (ability == "healall+")
        {
            if (ametisCount >= cost)
            {
                Player_Hp(playerHp.Length);
                Player_Inventory(Singleton<PoolManager>.Instance.Rental_Item("ametis"), "drop", -cost);
                for (int i = 0; i < abilityContent.transform.childCount; i++)
                {
                    abilityContent.transform.GetChild(i).gameObject.SetActive(false);
                }
                AmetisstonePanel.SetActive(false);
                spawnAmetisstone.SetActive(false);
            }
        }
        else if (ability == "close")
        {
            for (int i = 0; i < abilityContent.transform.childCount; i++)
            {
                abilityContent.transform.GetChild(i).gameObject.SetActive(false);
            }
            AmetisstonePanel.SetActive(false);
        }
    }
    /// <summary>
    /// Sets an ability bar and switches its button from the clamped slider value. The pick and
    /// durability buttons work only when their bar is full. The flashlight stays usable while any
    /// charge is left.
    /// </summary>
    public void Item_Energe(string itemName, float value) // 남은 아이템 기력
    {
        if (itemName == "flashlight")
        {
            flashEnergyBar.value = value;
            if (value > 0)
            {
                flashButton.enabled = true;
            }
            else
            {
                // At zero charge the flashlight goes through Use_Item, which calls the player's
                // flash handler, and the button is dimmed.
                flashButton.enabled = false;
                Use_Item(itemName);
                Item_Disabled(itemName);
            }
        }
        else if (itemName == "pick")
        {
            pickEnergyBar.value = value;
            if (pickEnergyBar.value >= pickEnergyBar.maxValue)
            {
                pickButton.enabled = true;
                Item_Enabled(itemName);
            }
            else
            {
                pickButton.enabled = false;
                Item_Disabled(itemName);
            }
        }
        else if (itemName == "ametis")
        {
            durabilityEnergyBar.value = value;
            if (durabilityEnergyBar.value >= durabilityEnergyBar.maxValue)
            {
                durabilityButton.enabled = true;
                Item_Enabled(itemName);
            }
            else
            {
                durabilityButton.enabled = false;
                Item_Disabled(itemName);
            }
        }
    }
    /// <summary>
    /// Hearts are Images whose fillAmount runs from 0 to 1. Damage drains from the last heart
    /// backward and carries any remainder. For example, [1, 1, 0.5] hit by -1 becomes [1, 0.5, 0].
    /// Healing fills forward from the first heart that is not full, so [1, 0.5, 0] healed by 1
    /// becomes [1, 1, 0.5]. giveIndex records the heart where the change stopped.
    /// </summary>
    private void Player_Hp(float giveValue) // 체력 증감
    {
        int giveIndex = 0;
        if (giveValue < 0) // 받는 피해
        {
            for (int i = playerHp.Length - 1; i >= 0; i--)
            {
                if (playerHp[i].fillAmount > 0)
                {
                    if (playerHp[i].fillAmount + giveValue >= 0)
                    {
                        playerHp[i].fillAmount += giveValue;
                        giveIndex = i;
                        break;
                    }
                    else
                    {
                        giveValue = giveValue + playerHp[i].fillAmount;
                        playerHp[i].fillAmount = 0;
                    }
                }
            }
            // A hit shakes the heart bar for 0.6 s, which is six Hp_Shake ticks.
            hpShakeTime = 0.6f;
        }
        else if (giveValue > 0) // 받는 회복
        {
            giveIndex = playerHp.Length;
            for (int i = 0; i < playerHp.Length; i++)
            {
                if (playerHp[i].fillAmount < 1)
                {
                    if (playerHp[i].fillAmount + giveValue >= 1)
                    {
                        giveValue -= 1 - playerHp[i].fillAmount;
                        playerHp[i].fillAmount = 1;
                    }
                    else
                    {
                        playerHp[i].fillAmount += giveValue;
                        giveIndex = i;
                        break;
                    }
                }
            }
        }
        // Integer division: with 5 hearts the state is dangerous when the change stopped at heart
        // 0 or 1. Emptying every heart leaves giveIndex at 0, and so does a zero change. Filling
        // every heart leaves it at Length, which is not dangerous.
        if (giveIndex <= playerHp.Length / 3)
        {
            dangerous = true;
        }
        else
        {
            dangerous = false;
        }
    }
    /// <summary>
    /// Every 0.1 s the heart bar's grandparent alternates between a left offset and its rest
    /// position. A hit uses the hit distance while hpShakeTime lasts, otherwise low health or
    /// poison uses the danger distance. When none of these holds, the bar goes back to its rest
    /// position.
    /// </summary>
    private IEnumerator Hp_Shake()
    {
        bool left = true;
        float wsTime = 0.1f;
        WaitForSeconds ws = new WaitForSeconds(wsTime);
        GameObject hp = playerHp[0].transform.parent.parent.gameObject;
        Vector3 vec = hp.transform.localPosition;
        Vector3 resetVec = hp.transform.localPosition;
        while (true)
        {
            if (dangerous || poison || hpShakeTime > 0)
            {
                if (dangerous || poison)
                {
                    hpShakeDistance = dangerousHpShakeDistance;
                }
                if (hpShakeTime > 0)
                {
                    hpShakeDistance = hitHpShakeDistance;
                }
            }
            else
            {
                hpShakeDistance = 0;
                vec = resetVec;
                hp.transform.position = resetVec;
            }
            if (left)
            {
                vec.x -= hpShakeDistance;
                left = false;
            }
            else
            {
                vec.x += hpShakeDistance;
                left = true;
            }
            hp.transform.localPosition = vec;
            if (hpShakeTime > 0)
            {
                hpShakeTime -= wsTime;
            }
            yield return ws;
        }
    }
    /// <summary>
    /// Changes the inventory according to what. "drop" with a positive count stores obj's sprite in
    /// the first empty slot and returns the object to the pool. A negative count removes that many
    /// slots holding the sprite, trying the selected slot first each time. Other modes select a
    /// slot, clear every slot, recount ametis, or hand the first filled slot to a thief.
    /// </summary>
    public void Player_Inventory(GameObject obj, string what, int itemCount) // 인벤토리 변경
    {
        if (what == "drop")
        {
            if (obj != null)
            {
                Sprite itemSprite = obj.GetComponent<SpriteRenderer>().sprite;
                // Only one slot is filled whatever the positive count. With a full bag nothing is
                // stored and obj is left as it is.
                if (itemCount > 0)
                {
                    for (int i = 0; i < inventory.Length; i++)
                    {
                        if (!invenItemImage[i].gameObject.activeSelf)
                        {
                            invenItemImage[i].gameObject.SetActive(true);
                            invenItemImage[i].sprite = itemSprite;
                            Return_Object("item", obj);
                            obj.SetActive(false);
                            break;
                        }
                    }
                }
                // For example, -3 ametis with ametis selected clears the selected slot, then the
                // first two other ametis slots. Only the sprite of obj is used here, which is why
                // callers pass a pooled item from Rental_Item.
                while (itemCount < 0)
                {
                    if (invenItemImage[selectIndex].sprite == itemSprite)
                    {
                        invenItemImage[selectIndex].sprite = null;
                        invenItemImage[selectIndex].gameObject.SetActive(false);
                    }
                    else
                    {
                        for (int i = 0; i < inventory.Length; i++)
                        {
                            if (invenItemImage[i].sprite == itemSprite)
                            {
                                invenItemImage[i].sprite = null;
                                invenItemImage[i].gameObject.SetActive(false);
                                break;
                            }
                        }
                    }
                    itemCount++;
                }
                Player_Inventory(null, "ametiscount", 0);
                Item_Energe("ametis", ametisCount);
            }
        }
        else if (what == "select")
        {
            selectIndex = itemCount;
            if (invenItemImage[selectIndex].gameObject.activeSelf)
            {
                playerScript.Hand = invenItemImage[selectIndex].sprite;
            }
            else
            {
                playerScript.Hand = null;
            }
        }
        else if (what == "reset")
        {
            for (int i = 0; i < inventory.Length; i++)
            {
                invenItemImage[i].sprite = null;
                invenItemImage[i].gameObject.SetActive(false);
            }
        }
        else if(what == "ametiscount")
        {
            // Counts the slots whose sprite is the pool's ametis sprite. Each ametis takes one
            // slot.
            Sprite ametisSprite = Singleton<PoolManager>.Instance.Rental_Item("ametis").GetComponent<SpriteRenderer>().sprite;
            ametisCount = 0;
            for (int i = 0; i < invenItemImage.Length; i++)
            {
                if (invenItemImage[i].sprite == ametisSprite)
                {
                    ametisCount++;
                }
            }
        }
        else if (what == "lose")
        {
            // Takes the first filled slot by index, not the selected one, and clears the hand if
            // that slot was selected. With an empty bag the temporary fields keep their old
            // values.
            for (int i = 0; i < invenItemImage.Length; i++)
            {
                if (invenItemImage[i].gameObject.activeSelf)
                {
                    temporarySprite = invenItemImage[i].sprite;
                    temporaryString = Item_Name(temporarySprite);
                    invenItemImage[i].sprite = null;
                    invenItemImage[i].gameObject.SetActive(false);
                    if (i == selectIndex)
                    {
                        playerScript.Hand = null;
                    }
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Pressing a slot selects it and, if it holds an item, starts a drag showing that item's image
    /// at the cursor.
    /// </summary>
    public void Click_Down_Inventory(int inventoryIndex)
    {
        Player_Inventory(null, "select", inventoryIndex);
        Sprite itemSprite = invenItemImage[inventoryIndex].sprite;
        if (itemSprite != null)
        {
            if (isTutorial)
            {
                if (itemSprite == Singleton<PoolManager>.Instance.Rental_Item("battery").GetComponent<SpriteRenderer>().sprite)
                {
                    tutorialManager.NowItem = "battery";
                }
                else if (itemSprite == Singleton<PoolManager>.Instance.Rental_Item("knife").GetComponent<SpriteRenderer>().sprite)
                {
                    tutorialManager.NowItem = "knife";
                }
                tutorialManager.Tutorial_Signal("itemclick");
            }
            clickImage.enabled = true;
            clickImage.sprite = invenItemImage[inventoryIndex].sprite;
        }
    }
    /// <summary>
    /// -1 cancels a drag. Otherwise the selected slot's item moves to the target slot: it swaps
    /// with the target's item, or moves when the target is empty. The target then becomes selected.
    /// Dropping on the same slot changes nothing.
    /// </summary>
    public void Click_Up_Inventory(int inventoryIndex)
    {
        if (inventoryIndex == -1)
        {
            clickImage.enabled = false;
            clickImage.sprite = null;
            return;
        }
        if (isTutorial && inventoryIndex != selectIndex)
        {
            tutorialManager.Tutorial_Signal("invendrop");
        }
        Sprite itemSprite = invenItemImage[selectIndex].sprite;
        if (itemSprite != null)
        {
            if (invenItemImage[inventoryIndex].sprite == null)
            {
                invenItemImage[selectIndex].sprite = null;
                invenItemImage[selectIndex].gameObject.SetActive(false);
            }
            else
            {
                invenItemImage[selectIndex].sprite = invenItemImage[inventoryIndex].sprite;
            }
            invenItemImage[inventoryIndex].sprite = itemSprite;
            invenItemImage[inventoryIndex].gameObject.SetActive(true);
            Player_Inventory(null, "select", inventoryIndex);
            clickImage.enabled = false;
            clickImage.sprite = null;
        }
    }
    /// <summary>
    /// Drops one of the selected item onto an open cell within reach of the player. A squared
    /// distance under 2.5 allows the player's own cell and the eight around it, and excludes cells
    /// two away (squared distance 4). When the cursor is off the map, the drag image is left as it
    /// is.
    /// </summary>
    public void Click_Up_Ground()
    {
        Vector3Int pos = Vector3Int.zero;
        Vector3 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        pos.x = Mathf.RoundToInt(mouse.x);
        pos.y = Mathf.RoundToInt(mouse.y);
        int idx = tileLocation.FindIndex(delegate (Vector3Int a) { return a == pos; });
        if (idx != -1)
        {
            if (outTile[idx] != GROUND.HALF_WEAK_WALL && outTile[idx] != GROUND.HALF_WALL && outTile[idx] != GROUND.WEAK_WALL && outTile[idx] != GROUND.WALL)
            {
                if ((spawnPlayer.transform.position - tileLocation[idx]).sqrMagnitude < 2.5f)
                {
                    if (isTutorial)
                    {
                        tutorialManager.Tutorial_Signal("itemdrop");
                    }
                    string name = Item_Name(invenItemImage[selectIndex].sprite);
                    Player_Inventory(Singleton<PoolManager>.Instance.Rental_Item(name), "drop", -1);
                    clickImage.sprite = null;
                    clickImage.enabled = false;
                    Player_Inventory(null, "select", selectIndex);
                    Item_Spawn(pos, name);
                }
                else
                {
                    clickImage.sprite = null;
                    clickImage.enabled = false;
                }
            }
            else
            {
                clickImage.sprite = null;
                clickImage.enabled = false;
            }
        }
        Player_Inventory(null, "ametiscount", 0);
        Item_Energe("ametis", ametisCount);
    }
    /// <summary>
    /// Turns an inventory sprite back into its pool name by comparing it with each pooled item's
    /// sprite. A sprite that matches none gives "".
    /// </summary>
    private string Item_Name(Sprite itemSprite)
    {
        string name = "";
        if (itemSprite == Singleton<PoolManager>.Instance.Rental_Item("battery").GetComponent<SpriteRenderer>().sprite)
        {
            name = "battery";
        }
        else if (itemSprite == Singleton<PoolManager>.Instance.Rental_Item("knife").GetComponent<SpriteRenderer>().sprite)
        {
            name = "knife";
        }
        else if (itemSprite == Singleton<PoolManager>.Instance.Rental_Item("ametis").GetComponent<SpriteRenderer>().sprite)
        {
            name = "ametis";
        }
        else if (itemSprite == Singleton<PoolManager>.Instance.Rental_Item("paintgun").GetComponent<SpriteRenderer>().sprite)
        {
            name = "paintgun";
        }
        else if (itemSprite == Singleton<PoolManager>.Instance.Rental_Item("nameplate").GetComponent<SpriteRenderer>().sprite)
        {
            name = "nameplate";
        }
        else if (itemSprite == Singleton<PoolManager>.Instance.Rental_Item("riceball").GetComponent<SpriteRenderer>().sprite)
        {
            name = "riceball";
        }
        else if (itemSprite == Singleton<PoolManager>.Instance.Rental_Item("pill").GetComponent<SpriteRenderer>().sprite)
        {
            name = "pill";
        }
        return name;
    }
    private IEnumerator Draw_Line(string what, List<Vector3> positions, float time)
    {
        if (isTutorial)
        {
            tutorialManager.Tutorial_Signal("weaponattack");
        }
        attackLine.enabled = true;
        // Only "attack" sets points, and it expects exactly the two end points.
        if (what == "attack") // positions.Count == 2
        {
            attackLine.positionCount = positions.Count;
            for (int i = 0; i < positions.Count; i++)
            {
                attackLine.SetPosition(i, positions[i]);
            }
        }
        yield return new WaitForSeconds(time);
        attackLine.enabled = false;
    }
    /// <summary>
    /// Poison marks every heart and drains damage from the last non-empty heart once per second for
    /// time seconds, with the first tick at once. For example, 0.1 for 5 s removes half a heart.
    /// When a heart would drop below zero, later ticks move to the heart before it, and the
    /// overshoot is not carried over.
    /// </summary>
    private IEnumerator Player_Poison(float damage, float time)
    {
        int nowHeartIndex = 0;
        float wsTime = 1;
        WaitForSeconds ws = new WaitForSeconds(wsTime);
        for (int i = 0; i < playerHp.Length; i++)
        {
            playerHp[i].sprite = poisonHeart;
            if (playerHp[i].fillAmount > 0)
            {
                nowHeartIndex = i;
            }
        }
        poison = true;
        while (time > 0)
        {
            float value = playerHp[nowHeartIndex].fillAmount - damage;
            playerHp[nowHeartIndex].fillAmount -= damage;
            if (value < 0)
            {
                if (nowHeartIndex > 0)
                {
                    nowHeartIndex--;
                }
            }
            yield return ws;
            time -= wsTime;
        }
        poison = false;
        for (int i = 0; i < playerHp.Length; i++)
        {
            playerHp[i].sprite = normalHeart;
        }
        poisonCor = null;
    }
    /// <summary>
    /// Moves the camera left and right by the distance captured at start, every 0.1 s. camShakeTime
    /// drops by 0.2 per tick, so camShakeTime 1 gives 5 ticks, about half a second. The follow lerp
    /// in LateUpdate runs alongside and pulls the camera back.
    /// </summary>
    private IEnumerator Camera_Shake()
    {
        bool left = true;
        WaitForSeconds ws = new WaitForSeconds(0.1f);
        Vector3 vec = Vector3.zero;
        beforeCamShakeDistance = camShakeDistance;
        while (camShakeTime > 0)
        {
            vec = cam.transform.position;
            if (left)
            {
                vec.x -= beforeCamShakeDistance;
                left = false;
            }
            else
            {
                vec.x += beforeCamShakeDistance;
                left = true;
            }
            vec.z = cam.transform.position.z;
            cam.transform.position = vec;
            yield return ws;
            camShakeTime -= 0.2f;
        }
        camShakeTime = 0;
        beforeCamShakeDistance = 0;
        camShakeDistance = 0;
        camShakeCor = null;
    }
    /// <summary>
    /// Lets outside code end any shake at once and clear its state.
    /// </summary>
    public void Stop_Camera_shake()
    {
        if (camShakeCor != null) StopCoroutine(camShakeCor);
        camShakeTime = 0;
        camShakeDistance = 0;
        beforeCamShakeDistance = 0;
        camShakeCor = null;
    }
    /// <summary>
    /// Gives every active, living enemy one move.
    /// </summary>
    private void Turn_Change()
    {
        if (spawnEnemy.Count > 0)
        {
            foreach (GameObject obj in spawnEnemy)
            {
                Enemy enemyScript = obj.GetComponent<Enemy>();
                if (obj.activeSelf && !enemyScript.Die)
                {
                    enemyScript.Move(null);
                }
            }
        }
    }
    /// <summary>
    /// Fades the cover panel in by 0.01 every 0.01 s and disables player input. It then returns
    /// every enemy, item and object to the pool, destroys the floor's tilemap, and ends poison and
    /// the heart shake. Finally it lowers depth and either builds the next floor or loads the End
    /// scene.
    /// </summary>
    private IEnumerator Next_Map()
    {
        Image panelImage = mapChangePanel.GetComponent<Image>();
        Color panelColor = panelImage.color;
        WaitForSeconds ws = new WaitForSeconds(0.01f);
        playerScript.enabled = false;
        while (panelColor.a < 1)
        {
            panelColor.a += 0.01f;
            panelImage.color = panelColor;
            yield return ws;
        }
        for (int i = 0; i < spawnEnemy.Count; i++)
        {
            Singleton<PoolManager>.Instance.Return_Object(spawnEnemy[i], spawnEnemy[i].GetComponent<Object>().Name);
        }
        for (int i = 0; i < spawnItem.Count; i++)
        {
            Singleton<PoolManager>.Instance.Return_Object(spawnItem[i], spawnItem[i].GetComponent<Object>().Name);
        }
        for (int i = 0; i < spawnObject.Count; i++)
        {
            Singleton<PoolManager>.Instance.Return_Object(spawnObject[i], spawnObject[i].GetComponent<Object>().Name);
        }
        spawnTilemap.gameObject.SetActive(false);
        Destroy(spawnTilemap.gameObject);
        poison = false;
        // Set just before the depth check, so every exit that is not through a hole takes the
        // ladder branch.
        nextMap = true;
        if (poisonCor != null)
        {
            StopCoroutine(poisonCor);
            for (int i = 0; i < playerHp.Length; i++)
            {
                playerHp[i].sprite = normalHeart;
            }
        }
        if (hpShakeCor != null)
        {
            StopCoroutine(hpShakeCor);
        }
        poisonCor = null;
        hpShakeCor = null;
        hpShakeDistance = 0;
        spawnEnemy.Clear();
        spawnItem.Clear();
        spawnObject.Clear();
        spawnPlayer.SetActive(false);
        if (inHole)
        {
            inHole = false;
            // Random.Range(-100, 0) yields -100 to -1, so falling through a hole raises depth by 1
            // to 100.
            depth -= Random.Range(-100, 0);
        }
        else if (nextMap)
        {
            nextMap = false;
            // The ladder lowers depth by 10 to 50. The next floor gets a skull when this crosses a
            // multiple of 200, except from the starting depth. For example, 420 to 390 gives 390 /
            // 200 = 1, which is less than 420 / 200 = 2, so there is a skull.
            int decrease = Random.Range(10, 51);
            if ((depth - decrease) / 200 < depth / 200 && depth != maxDepth)
            {
                isSkull = true;
            }
            else
            {
                isSkull = false;
            }
            depth -= decrease;
            if (depth < 0)
            {
                depth = 0;
            }
        }
        // Depth clamped to 0 ends the run. Any depth left builds another floor.
        if (depth > 0)
        {
            gameReadyCor = Game_Start();
            StartCoroutine(gameReadyCor);
        }
        else
        {
            gameStart = false;
            Singleton<GameManager>.Instance.Ready_Loading();
            SceneManager.LoadSceneAsync("End");
        }
    }
    /// <summary>
    /// Removes obj from the list for its kind ("enemy", "item" or "object") and returns it to the
    /// pool under its Object name. Any other kind only returns it.
    /// </summary>
    public void Return_Object(string who, GameObject obj)
    {
        if (who == "enemy")
        {
            spawnEnemy.Remove(obj);
        }
        else if (who == "item")
        {
            spawnItem.Remove(obj);
        }
        else if (who == "object")
        {
            spawnObject.Remove(obj);
        }
        Singleton<PoolManager>.Instance.Return_Object(obj, obj.GetComponent<Object>().Name);
    }
    /// <summary>
    /// Passes a signal to the tutorial and sets IsAttack. Outside the tutorial it does nothing.
    /// </summary>
    public void Receive_Signal(string signal)
    {
        if (isTutorial)
        {
            playerScript.IsAttack = true;
            tutorialManager.Tutorial_Signal(signal);
        }
    }
    /// <summary>
    /// Resets the run to a fresh start: every upgrade level, ability bar and inventory slot, the
    /// hearts, durability, the day count and the depth. Setting the flashlight to zero goes through
    /// the empty-battery path of Item_Energe. Player_Hp(5) refills up to five hearts.
    /// </summary>
    public void Tutorial_End() // 튜토리얼을 끝냈을 시
    {
        nowPickLevel = 0;
        powerLevel = 0;
        efficiencyLevel = 0;
        luckLevel = 0;
        pickEnergyBar.maxValue = pickUpgradeValue[nowPickLevel];
        pickImage.sprite = pickLevelSprite[nowPickLevel];
        playerScript.AttackPower = power[nowPickLevel];
        playerScript.FlashBattery = 0;
        Item_Energe("flashlight", 0);
        Item_Energe("pick", 0);
        Item_Energe("ametis", 0);
        levelSlider.value = 0;
        powerSlider.value = 0;
        efficiencySlider.value = 0;
        luckSlider.value = 0;
        for (int i = 0; i < invenItemImage.Length; i++)
        {
            invenItemImage[i].sprite = null;
            invenItemImage[i].gameObject.SetActive(false);
        }
        playerScript.Hand = null;
        Player_Hp(5);
        durabilitySlider.value = durabilitySlider.maxValue;
        nowDay = 0;
        realTime = 0;
        dayCountText.text = nowDay.ToString();
        progressSlider.value = 0;
        depth = maxDepth;
        progressAnim.Rebind();
    }
    public void Restart() // 다시 도전하기 버튼
    {
        // Clearing Generate makes the next scene's Game_Start wait for a new pool generation.
        Singleton<PoolManager>.Instance.Generate = false;
        Singleton<GameManager>.Instance.Ready_Loading();
        SceneManager.LoadSceneAsync("Game");
    }
    public void Go_Main() // 메인화면으로 가는 버튼
    {
        Singleton<GameManager>.Instance.Ready_Loading();
        SceneManager.LoadSceneAsync("Start");
    }
    public bool TurnChange
    {
        get { return turnChange; }
        set { turnChange = value; }
    }
    /// <summary>
    /// The spawned player object. The setter replaces the reference Go_Tile, Break_Tile and the
    /// other methods use for positions.
    /// </summary>
    public GameObject player
    {
        get { return spawnPlayer; }
        set { spawnPlayer = value; }
    }
    /// <summary>
    /// Setting this true counts the next in-range break toward an enemy turn.
    /// </summary>
    public bool SetBreakCount
    {
        get { return setBreakCount; }
        set { setBreakCount = value; }
    }
    /// <summary>
    /// Setting this true leaves the tutorial at the next floor start.
    /// </summary>
    public bool TutorialEnd
    {
        get { return tutorialEnd; }
        set { tutorialEnd = value; }
    }
}
