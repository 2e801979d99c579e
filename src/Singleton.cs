/*
 * Generic base that gives each component type a single persistent instance. Instance finds an
 * existing one in the scene or creates a new GameObject holding it, and Awake keeps the first
 * instance across scene loads and destroys later duplicates.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Component
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    GameObject gameobject = new GameObject();
                    instance = gameobject.AddComponent<T>();
                }
            }
            return instance;
        }
    }

    private void Awake()
    {
        // Runs before the duplicate check, so the GameObject is renamed and marked persistent even
        // if it is about to be destroyed.
        DontDestroyOnLoad(gameObject);
        gameObject.name = GetComponentName();

        if (instance == null)
        {
            instance = this as T;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Given a subclass of this class, get its name as a string
    string GetComponentName()
    {
        // A component's ToString gives "objectName (TypeName)", so the text between the first (
        // and the next ) is the type name, e.g. "GameObject (OfferController)" yields
        // "OfferController".
        string s = this.ToString();
        int openParen = s.IndexOf("(") + 1;
        int closeParen = s.IndexOf(")", openParen);
        return s.Substring(openParen, closeParen - openParen);
    }
}
