using UnityEngine;

/// <summary>
/// Keeps the first instance across scene loads. Later copies destroy their whole game object in
/// Awake.
/// </summary>
public class MyUnitySingleton : MonoBehaviour
{
    // Static singleton property   
    public static MyUnitySingleton Instance
    { get { return instance; } }
    // Static singleton instance   
    static MyUnitySingleton instance = null;
    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
        }
        DontDestroyOnLoad(this.gameObject);
    }
}
