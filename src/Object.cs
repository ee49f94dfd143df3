using Cysharp.Threading.Tasks;
using UnityEngine;

/**
 * UnityEngine.Object와 이름이 겹쳐 컨벤션에 맞지 않지만 Object라는 이름을 사용합니다.
 */

public class Object : MonoBehaviour
{
    [SerializeField] private string type;
    [SerializeField] private string _name;
    /// <summary>
    /// Grid cell, truncated from the world position; movers must update it together with the
    /// transform.
    /// </summary>
    protected int x;
    protected int y;

    /// <summary>
    /// Unity callbacks are sealed here as private methods and forwarded to virtual hooks, so
    /// subclasses override the hooks rather than the callbacks.
    /// </summary>
    private void Awake() {
        // Casting to int truncates toward zero, so objects must be placed on whole-number
        // coordinates.
        x = (int)transform.position.x;
        y = (int)transform.position.y;
        Object_Awake();
    }

    
    private void Start() {
        Object_Start();
    }

    private void OnEnable() {
        Object_OnEnable();
    }

    // 매 프레임마다 실행
    private void Update() {
        Object_Update();
    }

    // 고정 주기마다(로직처리) 실행
    private void FixedUpdate() {
        Object_FixedUpdate();
    }

    // 물리작용 하는 오브젝트랑 충돌 시 실행
    // rigidbody 2D(Collision 2D)
    private void OnCollisionEnter2D(Collision2D collision) {
        Object_OnCollisionEnter2D(collision);
    }

    // 콜라이더 (Trigger) 2D(Collider 2D)
    private void OnTriggerEnter2D(Collider2D collision) {
        Object_OnTriggerEnter2D(collision);
    }

    /** 함수 설명 : 기존 Awake 함수 대신 사용할 가상 함수
     * 
     *  @PARAM 없음
     *  
     *  @RETURN 없음
     *  
     */
    public virtual void Object_Awake() {

    }

    /** 함수 설명 : 기존 Start 대신 사용할 가상 함수
     * 
     *  @PARAM 없음
     *  
     *  @RETURN 없음
     *  
     */

    public virtual void Object_Start() {

    }

    /** 함수 설명 : 기존 OnEnable 대신 사용할 가상 함수
     *
     *  @PARAM 없음
     *
     *  @RETURN 없음
     *
     */

    public virtual void Object_OnEnable() {

    }

    /** 함수 설명 : 기존 Update 대신 사용할 가상 함수
     * 
     *  @PARAM 없음
     *  
     *  @RETURN 없음
     *  
     */

    public virtual void Object_Update() {

    }

    /** 함수 설명 : 기존 FixedUpdate 대신 사용할 가상 함수
     *
     *  @PARAM 없음
     *  
     *  @RETURN 없음
     *  
     */

    public virtual void Object_FixedUpdate() {

    }

    /** 함수 설명 : 기존 OnCollisionEnter2D 대신 사용할 가상 함수
     * 
     *  @PARAM충돌한 오브젝트의 Collision2D
     *  
     *  @RETURN 없음
     *  
     */
    public virtual void Object_OnCollisionEnter2D(Collision2D collision) {

    }

    /** 함수 설명 : 기존 OnTriggerEnter2D 대신 사용할 가상 함수
     *
     *  @PARAM 충돌한 오브젝트의 Collider2D
     *  
     *  @RETURN 없음
     *  
     */
    public virtual void Object_OnTriggerEnter2D(Collider2D collision) {

    }

    public string Type { get => type; set => type = value; }

    public string Name { get => _name; set => _name = value; }

    /// <summary>
    /// Reads only x and y, so z is always 0. Setting it also moves the transform, with z forced to
    /// 0.
    /// </summary>
    public Vector3Int GetPosition { get => new Vector3Int(x, y); 
        set {
            x = value.x;
            y = value.y;
            transform.position = value;
        } 
    }
}
