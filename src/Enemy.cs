/*
 * Shared enemy base that splits health across several UI fill images and routes the Mover hooks to
 * Enemy_* virtuals that subclasses override. Attacked drains the bars; when the first bar is empty
 * it signals PlayManager and starts Enemy_Die. After the death animation, Enemy_Die can drop an
 * "ametis" item and return the object to PlayManager. Mover_OnEnable refills the bars and clears
 * isDie, so a reactivated enemy starts alive.
 */
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Enemy : Mover
{
    /// <summary>
    /// Health bars, each worth up to 1.0 of fill. Index 0 is the last to drain, so its emptiness
    /// means death.
    /// </summary>
    [SerializeField] protected Image[] hp;
    [SerializeField] private float percent;

    [SerializeField] private float visionDistance;
    [SerializeField] private float attackPower;
    [SerializeField] protected int restTime;
    protected Enemy enemyScript;
    private GameObject spawnPlayer;
    /// <summary>
    /// Turns left before the next rest; subclasses such as Bat count it down from restTime.
    /// </summary>
    protected int nowRestTime;

    protected bool nearPlayer;
    protected bool isDie;
    protected bool haveAmetis;
    protected bool isReturn;
    /// <summary>
    /// While true, Attacked ignores hits entirely, including the Enemy_Attacked callback.
    /// </summary>
    protected bool miss;

    public override void Mover_Awake() {
        enemyScript = gameObject.GetComponent<Enemy>();
        nowRestTime = 0;
        haveAmetis = true;
        isReturn = true;
        miss = false;
        Enemy_Awake();
    }

    public override void Mover_Start() {
        Enemy_Start();
    }

    public override void Mover_OnEnable() {
        isDie = false;
        render.sortingOrder = 2;
        anim.Rebind();
        // A negative amount takes the refill-all path of Hp_Recovery.
        Hp_Recovery(-1);
        Enemy_OnEnable();
    }

    public override void Mover_Update() {
        // isDie is set at the start of Enemy_Die, so per-frame logic and movement stop during the
        // death delay.
        if (!isDie)
            Enemy_Update();
    }

    public override void Mover_FixedUpdate() {
        if (!isDie)
            Enemy_FixedUpdate();
    }

    public override void Mover_OnCollisionEnter2D(Collision2D collision) {
        Enemy_OnCollisionEnter2D(collision);
    }

    public override void Mover_OnTriggerEnter2D(Collider2D collision) {
        Enemy_OnTriggerEnter2D(collision);
    }

    public override void Move(string key) {
        if (!isDie)
            Enemy_Move();
    }

    public override void Attacked(float power) {
        if (!miss) {
            // Damage drains active bars from the last toward index 0, carrying the remainder. With
            // three full bars and power 1.5, bar 2 empties and hides, leaving 0.5, then bar 1
            // drops to 0.5.
            for (int i = hp.Length - 1; i >= 0; i--) {
                if (hp[i].gameObject.activeSelf) {
                    if (power - hp[i].fillAmount >= 0f) {
                        power -= hp[i].fillAmount;
                        hp[i].fillAmount = 0f;
                        hp[i].gameObject.SetActive(false);
                    }
                    else {
                        hp[i].fillAmount -= power;
                        break;
                    }
                }
            }

            if (hp[0].fillAmount == 0f) {
                playmanager.Receive_Signal("monsterdie");
                Enemy_Die().Forget();
            }

            Enemy_Attacked();
        }
    }

    private async UniTaskVoid Enemy_Die() {

        isDie = true;
        anim.SetBool("attack", false);
        anim.SetBool("die", true);

        // The 0.8 s wait lets the die animation play before the sprite drops behind others and the
        // item and return calls run.
        await UniTask.Delay(TimeSpan.FromSeconds(0.8f));

        render.sortingOrder = 0;

        if (haveAmetis)
            playmanager.Item_Spawn(GetPosition, "ametis");

        if (isReturn)
            playmanager.Return_Object("enemy", gameObject);
    }

    public void Hp_Recovery(float much) {
        // Positive amounts fill from index 0 upward, spilling any overflow into the next bar. With
        // fills [1, 0.3] and much 0.5, bar 0 absorbs nothing and bar 1 reaches 0.8.
        if (much > 0f) {
            for (int i = 0; i < hp.Length; i++) {
                if ((1f - (hp[i].fillAmount + much)) >= 0f) {
                    hp[i].fillAmount += much;
                    hp[i].gameObject.SetActive(true);
                    break;
                }
                else {
                    much -= (1f - hp[i].fillAmount);
                    hp[i].fillAmount = 1f;
                    hp[i].gameObject.SetActive(true);
                }
            }
        }
        else {
            for (int i = 0; i < hp.Length; i++) {
                hp[i].fillAmount = 1f;
                hp[i].gameObject.SetActive(true);
            }
        }
    }


    // 프로퍼티

    // 몬스터 등장 시 확률
    public float Percent { get => percent; set => percent = value; } 

    // 처음 실행
    public virtual void Enemy_Awake() {

    }

    // 처음 실행
    public virtual void Enemy_Start() {

    }

    // 소환될 때 실행
    public virtual void Enemy_OnEnable() {

    }

    // 매 프레임마다 실행
    public virtual void Enemy_Update() {

    }

    // 고정 주기마다(로직처리) 실행
    public virtual void Enemy_FixedUpdate() {

    }

    // 물리작용 하는 오브젝트랑 충돌 시 실행
    // rigidbody 2D(Collision 2D)
    public virtual void Enemy_OnCollisionEnter2D(Collision2D collision) {

    }

    public virtual void Enemy_OnTriggerEnter2D(Collider2D collision) {

    }

    // 움직인다.
    public virtual void Enemy_Move() {
    }

    // 공격 받으면 실행
    public virtual void Enemy_Attacked() {

    }

    public float VisionDistance { get => visionDistance; set => visionDistance = value; }
    public bool Die { get => isDie; set => isDie = value; }
    public float AttackPower { get => attackPower; set => attackPower = value; }
    public bool NearPlayer { get => nearPlayer; set => nearPlayer = value; }
    public GameObject SpawnPlayer { get => spawnPlayer; set => spawnPlayer = value; }
}
