/*
 * Sets a colour on this object's Renderer material or, failing that, its Light. Slider-style
 * setters change one channel, and a pointer click picks a random opaque colour.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ChangeColor : MonoBehaviour, IPointerClickHandler
{
    void OnEnable()
    {
    }

    public void SetRed(float value)
    {
        OnValueChanged(value, 0);
    }

    public void SetGreen(float value)
    {
        OnValueChanged(value, 1);
    }

    public void SetBlue(float value)
    {
        OnValueChanged(value, 2);
    }

    /// <summary>
    /// Reads the current colour, changes one channel and writes it back. Renderer takes precedence
    /// over Light. With neither component, the changed white colour is never stored.
    /// </summary>
    public void OnValueChanged(float value, int channel)
    {
        Color c = Color.white;

        if (GetComponent<Renderer>() != null)
        {
            c = GetComponent<Renderer>().material.color;
        }
        else if (GetComponent<Light>() != null)
        {
            c = GetComponent<Light>().color;
        }

        // The Color indexer maps 0, 1 and 2 to r, g and b, and 3 to alpha. Any other index throws.
        c[channel] = value;

        if (GetComponent<Renderer>() != null)
        {
            GetComponent<Renderer>().material.color = c;
        }
        else if (GetComponent<Light>() != null)
        {
            GetComponent<Light>().color = c;
        }
    }

    public void OnPointerClick(PointerEventData data)
    {
        if (GetComponent<Renderer>() != null)
        {
            // Random.value gives each channel a value from 0 to 1, and alpha stays at 1.
            GetComponent<Renderer>().material.color = new Color(Random.value, Random.value, Random.value, 1);
        }
        else if (GetComponent<Light>() != null)
        {
            GetComponent<Light>().color = new Color(Random.value, Random.value, Random.value, 1);
        }
    }
}
