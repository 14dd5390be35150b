/*
 * Generic MonoBehaviour base that keeps the first awakened T in Instance, keeps it across scene
 * loads, and destroys the GameObject of any later duplicate.
 */
using UnityEngine;

public class Singleton<T>:MonoBehaviour where T:Singleton<T>
{
    public  static  T Instance{get;private set;}

    protected virtual void Awake()
    {
        if(Instance == null)
        {
            Instance = (T)this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
