/*
 * Generic base that gives one component of type T a static Instance, keeps it across scene loads,
 * and forwards Unity's Awake, Start, Update, FixedUpdate and LateUpdate to virtual hooks for
 * subclasses.
 */
using UnityEngine;


public class Singleton<T> : MonoBehaviour where T : Singleton<T>{
    
    private static T instance;
    public static T Instance {
        get {
           // Searches the scene on every access and overwrites the cached field, then creates a
           // new GameObject holding T when no T is found.
           instance = FindObjectOfType(typeof(T)) as T;

            if (instance == null)
            {
                // Created with T already in the type list, so the one T is taken from the object.
                GameObject obj = new GameObject(typeof(T).ToString(), typeof(T));
                instance = obj.GetComponent<T>();
            }
            return instance;
        }
    }
    void Awake() {
        // A later copy destroys its whole GameObject, including any other components on it, and
        // returns before SingletonAwake runs.
        if (instance != null) {
            Destroy(gameObject);
            return;
        }
        else {
            instance = (T)this;
            DontDestroyOnLoad(gameObject);
        }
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
