using UnityEngine;

/// <summary>
/// Base for pickups; Percent is a spawn weight and the Object lifecycle is forwarded to the Item_
/// hooks.
/// </summary>
public class Item : Object
{
    [SerializeField] private float percent;

    protected SpriteRenderer render;

    public float Percent { get => percent; set => percent = value; }

    public override void Object_Awake() {

        // The renderer is cached before Item_Awake so subclasses can use it there.
        render = GetComponent<SpriteRenderer>();
        Item_Awake();
    }

    public override void Object_Start() {
        Item_Start();
    }

    // 매 프레임마다 실행하는 함수
    public override void Object_Update() {
        Item_Update();
    }

    // 로직처리
    public override void Object_FixedUpdate() {
        Item_FixedUpdate();
    }

    /** 함수 설명 : 기존 Awake 함수 대신 사용하는 가상 함수
     *
     *  @PARAM 없음
     *
     *  @RETURN 없음
     *
     */

    public virtual void Item_Awake() {

    }

    /** 함수 설명 : 기존 Start 함수 대신 사용하는 가상 함수
     *
     *  @PARAM 없음
     *
     *  @RETURN 없음
     *
     */

    public virtual void Item_Start() {

    }

    /** 함수 설명 : 기존 Update 함수 대신 사용하는 가상 함수
     *
     *  @PARAM 없음
     *
     *  @RETURN 없음
     *
     */

    public virtual void Item_Update() {

    }

    /** 함수 설명 : 기존 FixedUpdate 함수 대신 사용하는 가상 함수
     *
     *  @PARAM 없음
     *
     *  @RETURN 없음
     *
     */

    public virtual void Item_FixedUpdate() {

    }
}
