using UnityEngine;

/// <summary>
/// Base for objects that move on the grid; it caches its components and forwards Object hooks to
/// the Mover_ hooks.
/// </summary>
public class Mover : Object
{
    protected bool isAttack;
    protected bool isMove;

    protected SpriteRenderer render;
    protected Rigidbody2D rigid;
    protected Animator anim;

    protected PlayManager playmanager;

    public override void Object_Awake() {
        isAttack = false;
        isMove = false;

        // Components are fetched before Mover_Awake so subclasses can use them there.
        render = GetComponent<SpriteRenderer>();
        rigid = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();

        Mover_Awake();
    }

    public override void Object_OnEnable() {
        Mover_OnEnable();
    }

    public override void Object_Start() {
        Mover_Start();
    }

    // 매 프레임마다 실행하는 함수
    public override void Object_Update() {
        Mover_Update();
    }

    public override void Object_FixedUpdate() {
        Mover_FixedUpdate();
    }

    public override void Object_OnCollisionEnter2D(Collision2D collision) {
        Mover_OnCollisionEnter2D(collision);
    }

    public override void Object_OnTriggerEnter2D(Collider2D collision) {
        Mover_OnTriggerEnter2D(collision);
    }

    /** 함수 설명 : 기존 Awake 대신 사용할 가상 함수
     *
     *  @PARAM 없음
     *
     *  @RETURN 없음
     *
     */

    public virtual void Mover_Awake() {
        
    }
    /** 함수 설명 : 기존 Start 대신 사용할 가상 함수
     *
     *  @PARAM 없음
     *
     *  @RETURN 없음
     *
     */

    public virtual void Mover_Start() {

    }

    /** 함수 설명 : 기존 OnEnable 대신 사용할 가상 함수
     *
     *  @PARAM 없음
     *
     *  @RETURN 없음
     *
     */

    public virtual void Mover_OnEnable() {

    }

    /** 함수 설명 : 기존 Update 대신 사용할 가상 함수
     *
     *  @PARAM 없음
     *
     *  @RETURN 없음
     *
     */

    public virtual void Mover_Update() {

    }

    /** 함수 설명 : 움직이는 기능을 담고 있는 함수
     *
     *  @PARAM 문자열 형 변수 하나
     *
     *  @RETURN 없음
     *
     */

    public virtual void Move(string key) {
    }

    /** 함수 설명 : 공격 받을 때 실행되는 함수
     *
     *  @PARAM 실수 형 변수 하나
     *
     *  @RETURN 없음
     *
     */
    
    public virtual void Attacked(float power) {

    }

    /** 함수 설명 : 로직처리하는 함수
     *
     *  @PARAM 없음
     *
     *  @RETURN 없음
     *
     */

    public virtual void Mover_FixedUpdate() {

    }

    /** 함수 설명 : OnCollisionEnter2D 함수 대신 사용할 가상 함수
     *
     *  @PARAM 충돌한 오브젝트의 Collision2D
     *
     *  @RETURN 없음
     *
     */

    public virtual void Mover_OnCollisionEnter2D(Collision2D collision) {
        
    }

    /** 함수 설명 : OnTriggerEnter2D 함수 대신 사용할 가상 함수
     *
     *  @PARAM 충돌한 오브젝트의 Collider2D
     *
     *  @RETURN 없음
     *
     */

    public virtual void Mover_OnTriggerEnter2D(Collider2D collision) {

    }

    // 프로퍼티

    public bool IsAttack { get => isAttack; set => isAttack = value; }
    /// <summary>
    /// Never assigned here; whatever spawns the mover must set it before Move or Attacked are
    /// called.
    /// </summary>
    public PlayManager Playmanager { get => playmanager; set => playmanager = value; }
}
