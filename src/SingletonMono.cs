using UnityEngine;

/// <summary>
/// Singleton mono.
/// </summary>
public class singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;
    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();

                if (_instance == null)
                {
                    GameObject go;
                    go = new GameObject("Object");
                    _instance = go.AddComponent<T>();

                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// This method or Event  will be automatically called  when an instance of that script loads,before the start method.
    /// </summary>

    private void Awake()
    {
        if (_instance != null)
        {
            if (_instance.GetComponent<MonoBehaviour>().gameObject != this.gameObject)
            {
                Destroy(this.gameObject);
                return;
            }
        }

        _instance = this as T;
        DontDestroyOnLoad(this.gameObject);
    }
}
