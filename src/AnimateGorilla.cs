using UnityEngine;

/// <summary>
/// A gorilla beside the track. A mine's blast plays its explode animation, and it is gone two
/// seconds later.
/// </summary>
public class AnimateGorilla : MonoBehaviour
{
    private bool exploded;

    public void Explode()
    {
        if (exploded)
        {
            return;
        }

        exploded = true;

        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger("Explode");
        }

        Destroy(gameObject, 2f);
    }
}
