/*
 * Sets the controls help window to match the ExtendedControls and InvertControls settings by
 * toggling child objects looked up by exact name or path and setting their text and sprites. Start
 * calls UpdateControls once; it is public so it can run again after a setting changes. Each branch
 * sets both states of every child it toggles, so repeated calls switch cleanly between modes. The
 * named children must exist under the assigned objects and under this transform's Window path.
 */
using Assets;
using UnityEngine;
using UnityEngine.UI;

public class ShowGameControls : MonoBehaviour
{
    public GameObject GasPrimary;
    public GameObject GasAlternative;
    public GameObject BrakePrimary;
    public GameObject BrakeAlternative;
    public GameObject TurnCarLeft;
    public GameObject TurnCarRight;

    // Use this for initialization
    void Start()
    {
        this.UpdateControls();
    }

    public void UpdateControls()
    {
        // Extended mode replaces the gas and brake images with the labels Space and Control, hides
        // the secondary key column, and shows the extended gamepad hints for turning.
        if (GameSettings.Instance.ExtendedControls)
        {
            GasPrimary.transform.Find("Image").gameObject.SetActive(false);
            GasPrimary.transform.Find("Text").gameObject.SetActive(true);
            GasPrimary.transform.Find("Text").GetComponent<Text>().text = "Space";
            BrakePrimary.transform.Find("Image").gameObject.SetActive(false);
            BrakePrimary.transform.Find("Text").gameObject.SetActive(true);
            BrakePrimary.transform.Find("Text").GetComponent<Text>().text = "Control";
            this.transform.Find("Window/ControlsTitle/TextSecondary").gameObject.SetActive(false);
            this.transform.Find("Window/Gas/KeySecondary").gameObject.SetActive(false);
            this.transform.Find("Window/Brake/KeySecondary").gameObject.SetActive(false);
            TurnCarLeft.transform.Find("GamePadStandard").gameObject.SetActive(false);
            TurnCarLeft.transform.Find("GamePadExtended").gameObject.SetActive(true);
            TurnCarRight.transform.Find("GamePadStandard").gameObject.SetActive(false);
            TurnCarRight.transform.Find("GamePadExtended").gameObject.SetActive(true);
        }
        else
        {
            GasPrimary.transform.Find("Image").gameObject.SetActive(true);
            GasPrimary.transform.Find("Text").gameObject.SetActive(false);            
            BrakePrimary.transform.Find("Image").gameObject.SetActive(true);
            BrakePrimary.transform.Find("Text").gameObject.SetActive(false);
            this.transform.Find("Window/ControlsTitle/TextSecondary").gameObject.SetActive(true);
            this.transform.Find("Window/Gas/KeySecondary").gameObject.SetActive(true);
            this.transform.Find("Window/Brake/KeySecondary").gameObject.SetActive(true);
            TurnCarLeft.transform.Find("GamePadStandard").gameObject.SetActive(true);
            TurnCarLeft.transform.Find("GamePadExtended").gameObject.SetActive(false);
            TurnCarRight.transform.Find("GamePadStandard").gameObject.SetActive(true);
            TurnCarRight.transform.Find("GamePadExtended").gameObject.SetActive(false);

            // Standard trigger labels are set only here; in extended mode they stay as they were
            // while hidden. Inverted labels left turn as Left trigger; otherwise they are crossed,
            // left turn on Right trigger.
            if (GameSettings.Instance.InvertControls)
            {
                this.TurnCarLeft.transform.Find("GamePadStandard/Text").GetComponent<Text>().text = "Left trigger";
                this.TurnCarRight.transform.Find("GamePadStandard/Text").GetComponent<Text>().text = "Right trigger";
            }
            else
            {
                this.TurnCarLeft.transform.Find("GamePadStandard/Text").GetComponent<Text>().text = "Right trigger";
                this.TurnCarRight.transform.Find("GamePadStandard/Text").GetComponent<Text>().text = "Left trigger";
            }
        }

        
        // Keyboard turn keys always show arrow images, so their text is hidden in both modes.
        this.TurnCarLeft.transform.Find("KeyPrimary/Text").gameObject.SetActive(false);
        this.TurnCarRight.transform.Find("KeyPrimary/Text").gameObject.SetActive(false);

        // Same mapping as the trigger labels: inverted gives left ArrowLeft2 and right
        // ArrowRight2, otherwise the arrows are crossed.
        if (GameSettings.Instance.InvertControls)
        {
            this.TurnCarLeft.transform.Find("KeyPrimary/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("ArrowLeft2");
            this.TurnCarRight.transform.Find("KeyPrimary/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("ArrowRight2");
        }
        else
        {
            this.TurnCarLeft.transform.Find("KeyPrimary/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("ArrowRight2");
            this.TurnCarRight.transform.Find("KeyPrimary/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("ArrowLeft2");
        }        
    }
}
