using Assets;
using TMPro;
using UnityEngine;

/// <summary>
/// The treasure chest that the winner of a multiplayer game opens on the result screen: it opens
/// once and shows the diamonds won, which the server has added to the player's money.
/// </summary>
public class CollectMultiplayerTreasureChest : MonoBehaviour
{
    private bool collected;

    public void Collect(int diamonds)
    {
        if (collected)
        {
            return;
        }

        collected = true;

        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger("Open");
        }

        transform.Find("Diamonds").GetComponent<TextMeshPro>().text = "+" + diamonds.ToString("N0");
        GameSettings.Instance.MyMoney.Diamonds += diamonds;
    }
}
