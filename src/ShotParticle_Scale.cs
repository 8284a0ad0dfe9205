/*
 * Stretches a LineRenderer out from the parent's position along a fixed direction, scaled by the
 * parent's z and x scale. The length grows by 0.1125 per frame while the width eases toward zero.
 * Start and Update draw the same segment, and Update then advances length, time and width for the
 * next frame.
 */
using UnityEngine;

public class ShotParticle_Scale : MonoBehaviour 
{
    private LineRenderer LR;
    private float width = 0f;
    private float length = 0f;    
    private float time = 0f;
    private Vector3 forwad;

	// Use this for initialization
	void Start () 
    {
        LR = this.transform.GetComponent<LineRenderer>();
        this.width = 1f;
        this.length = 0f;
        this.time = 0f;

        // Captured once at Start, relative to the parent. The parent's rotation is applied to it every frame.
        this.forwad = this.transform.localRotation * Vector3.forward;

        Quaternion Rotation = this.transform.parent.rotation; 
        Vector3 vecRotate = Rotation *forwad;

        this.LR.SetPosition(0, this.transform.parent.position);
        this.LR.SetPosition(1, this.transform.parent.position + vecRotate*this.transform.parent.localScale.z*length);
        this.LR.SetWidth(this.transform.parent.localScale.x * width, this.transform.parent.localScale.x * width);
	}
	
	// Update is called once per frame
	void Update () 
    {
        Quaternion Rotation = this.transform.parent.rotation; 
        Vector3 vecRotate = Rotation *forwad;
        this.LR.SetPosition(0, this.transform.parent.position);
        this.LR.SetPosition(1, this.transform.parent.position + vecRotate*this.transform.parent.localScale.z*length);
        this.LR.SetWidth(this.transform.parent.localScale.x * width, this.transform.parent.localScale.x * width);
        // The lerp factor is time squared, so shrinking speeds up. At time 0.5, width moves a
        // quarter of the way to 0; once time reaches 1, around the 21st Update, width becomes 0.
        width = Mathf.Lerp(width, 0, time * time);
        length += 0.1125f;
        time += 0.05f;
	}
}
