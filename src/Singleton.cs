using UnityEngine;


/// <summary>
/// Generic MonoBehaviour singleton; subclasses put their setup in the Singleton* hooks, because
/// Awake, Start and the update methods here are private.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>{
    
    private static T instance;
    public static T Instance {
        get {
           // Searches the scene on every access instead of caching, so frequent calls cost a full
           // object search each time.
           instance = FindObjectOfType(typeof(T)) as T;

            if (instance == null)
            {
                // Created with T already in the type list, then AddComponent adds another T, so
                // this object ends up with two copies of the component.
                GameObject obj = new GameObject(typeof(T).ToString(), typeof(T));
                instance = obj.AddComponent<T>();
            }
            return instance;
        }
    }
    void Awake() {
        if (instance != null) {
            Destroy(gameObject);
        }
        else {
            DontDestroyOnLoad(gameObject);
        }
        // Runs even after Destroy is called above, because Destroy only takes effect at the end of
        // the frame.
        SingletonAwake();
    }

    void Start() {
        SingletonStart();
    }

    void Update() {
        SingletonUpdate();
    }

    void FixedUpdate() {
        SingletonFixedUpdate();
    }

    void LateUpdate() {
        SingletonLateUpdate();
    }

    public virtual void SingletonAwake() {}
    public virtual void SingletonStart() {}
    public virtual void SingletonUpdate() {}
    public virtual void SingletonFixedUpdate() {}
    public virtual void SingletonLateUpdate() {}
}
