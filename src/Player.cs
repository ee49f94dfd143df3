/*
 * Drives the grid-bound player each frame: mouse clicks that are not over UI are sent to the play
 * manager to break or inspect tiles, and W/A/S/D either ask to move one tile or, while isAttack is
 * set and a weapon is held, use that weapon. Move asks playmanager.Go_Tile for permission, updates
 * the integer x and y and the transform on success, and drains the flashlight battery. A web
 * passed to Stop takes hold only after the current move ends, and is released after five counted
 * presses that turn the player left or right. Other classes tune behaviour through Pick_Upgrade,
 * Weapon, Use_Flash and the properties.
 */
using System;
using TMPro;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using Random = UnityEngine.Random;

public class Player : Mover
{
    // 캐릭터 정보
    [SerializeField] private float attackPower;
    /// <summary>
    /// Serialized starting luck values; Mover_Awake copies them into itemLuck and monsterLuck,
    /// which the properties then read and overwrite.
    /// </summary>
    [SerializeField] private float ItemDropLuck;
    [SerializeField] private float MonsterDropLuck;
    
    //라이트 설정
    [SerializeField] private Light2D myLight;
    
    /// <summary>
    /// Set only by Pick_Upgrade and passed to Break_Tile, so it stays zero until an upgrade is
    /// picked.
    /// </summary>
    private int breakRange;
    
    [SerializeField] private GameObject leftHand;
    [SerializeField] private GameObject rightHand;
    [SerializeField] private TextMeshProUGUI sayTmp;
    
    private SpriteRenderer leftHandRender;
    private SpriteRenderer rightHandRender;
    
    private int keyDownCount;
    private int moveCount;
    private int stopClearMoveCount;
    string inputKey;
    
    private float craftRange;
    private float luckyValue;
    private float flashBattery;
    private float itemLuck;
    private float monsterLuck;
    
    private bool useFlash;
    private bool useWeapon;
    private bool isStop;
    private bool stopSignal;
    private bool noBreak;
    private bool noCheck;
    private bool nowEat;

    private GameObject web;
    
    private string nowWeaponName;
    
    public override void Mover_Awake()
    {
        isAttack = false;
        noBreak = false;
        noCheck = false;
        
        isStop = false;
        stopSignal = false;
        nowEat = true;
        keyDownCount = 0;
        moveCount = 0;
        stopClearMoveCount = 0;
        flashBattery = 0;
        // Runtime copies are kept so the ItemLuck and MonsterLuck setters change these rather than
        // the serialized fields.
        itemLuck = ItemDropLuck;
        monsterLuck = MonsterDropLuck;

        leftHandRender = leftHand.GetComponent<SpriteRenderer>();
        rightHandRender = rightHand.GetComponent<SpriteRenderer>();
    }

    public override void Mover_OnEnable()
    {
        // Re-enabling clears attack mode and any web, but stopClearMoveCount and the web reference
        // are left as they were.
        isAttack = false;
        isStop = false;
        stopSignal = false;
    }

    public override void Mover_Start()
    {
        playmanager.Pick_Upgrade("close");
    }

    public override void Mover_Update()
    {
        // Tile clicks are ignored for the whole attack turn.
        if (!isAttack) Block_Touch();
        Key_Input();
    }

    // Player 키 입력 구분
    private void Key_Input()
    {
        // In attack mode keys only fire the held weapon, and with no weapon equipped presses do
        // nothing here. inputKey records the direction for the weapon use, and A and D also turn
        // the sprite and swap the visible hand.
        if (isAttack)
        {
            if (useWeapon)
            {
                if (Input.GetKeyDown(KeyCode.W))
                {
                    inputKey = "W";
                    playmanager.Use_Item(nowWeaponName);
                }else if(Input.GetKeyDown(KeyCode.A))
                {
                    inputKey = "A";
                    render.flipX = true;
                    leftHandRender.enabled = true;
                    rightHandRender.enabled = false;
                
                    playmanager.Use_Item(nowWeaponName);
                }else if(Input.GetKeyDown(KeyCode.S))
                {
                    inputKey = "S";
                    
                    playmanager.Use_Item(nowWeaponName);
                }else if(Input.GetKeyDown(KeyCode.D))
                {
                    inputKey = "D";
                    render.flipX = false;
                    leftHandRender.enabled = false;
                    rightHandRender.enabled = true;

                    playmanager.Use_Item(nowWeaponName);
                }
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.W))
            {
                Move("W");
            }else if(Input.GetKeyDown(KeyCode.A))
            {
                Move("A");
            }else if(Input.GetKeyDown(KeyCode.S))
            {
                Move("S");
            }else if(Input.GetKeyDown(KeyCode.D))
            {
                Move("D");
            }else if (Input.GetKeyDown(KeyCode.Space))
            {
                playmanager.Use_Item("select");
            }
        }
    }

    public override void Move(string key)
    {
        bool isMove = false;
        if (key == "W")
        {
            keyDownCount++;
            if (!isStop)
            {
                // The z coordinate is truncated from the transform, and the "player" tag and
                // gameObject let Go_Tile know who is asking.
                isMove = playmanager.Go_Tile(new Vector3Int(x, y + 1, (int)transform.position.z), "player", gameObject);
                if (isMove)
                {
                    y++;
                }
            }
        }else if(key == "A")
        {
            keyDownCount++;
            if (isStop)
            {
                if (!render.flipX)
                {
                    stopClearMoveCount++;
                    isMove = playmanager.Go_Tile(new Vector3Int(x, y, (int)transform.position.z), "player", gameObject);
                }
            }
            else
            {
                isMove = playmanager.Go_Tile(new Vector3Int(x - 1, y, (int)transform.position.z), "player", gameObject);
                if (isMove)
                {
                    if (!isStop)
                    {
                        x--;
                    }
                }
            }
            leftHandRender.enabled = true;
            rightHandRender.enabled = false;
            render.flipX = true;
        }else if(key == "S")
        {
            keyDownCount++;
            if (!isStop)
            {
                isMove = playmanager.Go_Tile(new Vector3Int(x, y - 1, (int)transform.position.z), "player", gameObject);
                if (isMove)
                {
                    if (!isStop)
                    {
                        y--;
                    }
                }
            }
        }else if(key == "D")
        {
            keyDownCount++;
            if (isStop)
            {
                if (render.flipX)
                {
                    stopClearMoveCount++;
                    isMove = playmanager.Go_Tile(new Vector3Int(x, y, (int)transform.position.z), "player", gameObject);
                }
            }
            else
            {
                isMove = playmanager.Go_Tile(new Vector3Int(x + 1, y, (int)transform.position.z), "player", gameObject);
                if (isMove)
                {
                    if (!isStop)
                    {
                        x++;
                    }
                }
            }
            leftHandRender.enabled = false;
            rightHandRender.enabled = true;
            render.flipX = false;
        }

        if (isMove)
        {
            if (!isStop)
            {
                moveCount++;
                // The transform snaps to the grid cell, for example x=3, y=5 and a successful D
                // gives x=4 and position (4, 5).
                rigid.transform.position = new Vector2(x, y);

                // Each real move with the light on costs 1.5 battery, clamped at zero: 2.0 becomes
                // 0.5, then -1.0 is clamped to 0, and the new value is reported to the manager.
                if (flashBattery > 0 && useFlash)
                {
                    flashBattery -= 1.5f;
                    if (flashBattery < 0)
                    {
                        flashBattery = 0;
                    }
                    playmanager.Item_Energe("flashlight", flashBattery);
                }
            }
        }else if (isAttack && !isStop && !useWeapon) // 몬스터에 의해 막혔을 때 공격
        {
            Attack(key).Forget();
        }

        // The fifth counted press frees the player and returns the web to the pool under the "web"
        // key.
        if (stopClearMoveCount >= 5)
        {
            stopClearMoveCount = 0;
            isStop = false;
            PoolManager.Instance.Return_Object(web, "web");
        }

        // A web signalled during this call only sets isStop here, after the position update, so
        // the move that ran into the web still lands.
        if (stopSignal)
        {
            stopSignal = false;
            isStop = true;
        }
    }

    /// <summary>
    /// Lunges half a tile toward the key for 0.4 seconds, snaps back to (x, y), then hands the turn
    /// over through TurnChange and leaves attack mode.
    /// </summary>
    private async UniTaskVoid Attack(string key)
    {
        if (key == "W")
        {
            rigid.transform.position = new Vector2(x, y + 0.5f);
        }else if (key == "A")
        {
            rigid.transform.position = new Vector2(x - 0.5f, y);
        }else if (key == "S")
        {
            rigid.transform.position = new Vector2(x, y - 0.5f);
        }else if (key == "D")
        {
            rigid.transform.position = new Vector2(x + 0.5f, y);
        }
        await UniTask.Delay(TimeSpan.FromSeconds(0.4f));
        rigid.transform.position = new Vector2(x, y);
        
        playmanager.TurnChange = true;
        isAttack = false;
    }

    private void Block_Touch()
    {
        // Clicks over UI elements never reach the tile map.
        bool uiClicked = EventSystem.current.IsPointerOverGameObject();
        if (!uiClicked)
        {
            if (!noBreak)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    // SetBreakCount is flagged after every left click, whatever Break_Tile did
                    // with it.
                    playmanager.Break_Tile(mousePos, breakRange, craftRange, true);

                    playmanager.SetBreakCount = true;
                }
            }

            // NoCheck blocks right-click inspection the way NoBreak blocks breaking.
            if (!noCheck)
            {
                if (Input.GetMouseButtonDown(1))
                {
                    Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    playmanager.Check_Tile(mousePos);
                }
            }
        }
    }

    /// <summary>
    /// Toggles the light, widening its outer radius from 1.75 to 2.75 when switched on, and tells
    /// the manager so it can show the flashlight as on or off.
    /// </summary>
    public void Use_Flash()
    {
        if (useFlash)
        {
            useFlash = false;
            myLight.pointLightOuterRadius = 1.75f;
            
            playmanager.Item_Disabled("flashlight");
        }
        else
        {
            useFlash = true;
            myLight.pointLightOuterRadius = 2.75f;
            playmanager.Item_Enabled("flashlight");
        }
    }

    /// <summary>
    /// Upgrade values replace the current ones rather than add to them.
    /// </summary>
    public void Pick_Upgrade(int br, float cr, float lv)
    {
        breakRange = br;
        craftRange = cr;
        luckyValue = lv;
    }

    //거미줄 걸렸을 때.
    public void Stop(GameObject obj)
    {
        stopSignal = true;
        web = obj;
    }

    /// <summary>
    /// nowHand decides whether attack-mode keys call Use_Item with name, or do nothing.
    /// </summary>
    public void Weapon(bool nowHand, string name)
    {
        useWeapon = nowHand;
        nowWeaponName = name;
    }

    public void Say(string getText)
    {
        sayTmp.text = getText;
    }

    /// <summary>
    /// Both hands always share one sprite, so the getter reads the left one.
    /// </summary>
    public Sprite Hand
    {
        get { return leftHandRender.sprite; }
        set
        {
            leftHandRender.sprite = value;
            rightHandRender.sprite = value;
        }
    }
    public float FlashBattery { get => flashBattery; set => flashBattery = value;  }
    public string InputKey { get => inputKey; set => inputKey = value; }
    public float AttackPower { get => attackPower; set => attackPower = value; }
    /// <summary>
    /// The getter adds luckyValue but the setter stores the raw value: itemLuck 0.2 with luckyValue
    /// 0.1 reads 0.3, and assigning 0.5 then reads 0.6.
    /// </summary>
    public float ItemLuck { get => itemLuck + luckyValue; set => itemLuck = value; }
    public float MonsterLuck { get => monsterLuck; set => monsterLuck = value;}
    public bool NoBreak { get => noBreak; set => noBreak = value;  }
    public bool NoCheck { get => noCheck; set => noCheck = value; }
    public bool NowEat { get => nowEat; set => nowEat = value; }
}
