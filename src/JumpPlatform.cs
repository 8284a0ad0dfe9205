using UnityEngine;

/// <summary>
/// Script moves object by animation
/// </summary>
public class JumpPlatform : MonoBehaviour
{
    public GameObject MoveObject;

    bool platformMoved;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// On player entered trigger move object
    /// </summary>
    /// <param name="collider">Other collider</param>
    void OnTriggerEnter(Collider collider)
    {
        // Any collider fires this; the flag lets the animation play only once per component.
        if (!this.platformMoved)
        {
            // MoveObject needs an Animator with a MovePlatform state.
            this.MoveObject.GetComponent<Animator>().Play("MovePlatform");
            this.platformMoved = true;
        }
    }
}
