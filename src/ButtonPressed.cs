using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Button pressed.
/// </summary>
public class ButtonPressed : MonoBehaviour, IPointerDownHandler,  IPointerUpHandler 
{

    /// <summary>
    /// True from pointer down until pointer up on this UI element. Poll it each frame for
    /// hold-style input.
    /// </summary>
    public bool IsPressed;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public void OnPointerDown(PointerEventData eventData)
    {
    	IsPressed = true;
    	Debug.Log ("Pointer down!");
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        IsPressed = false;
    }
    
}
