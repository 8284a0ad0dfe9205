/*
 * On mobile only, multiplies the local x and y scale by mobileScaleFactor and shifts the local
 * position by mobilePositionOffset once at start; z is left unchanged.
 */
using UnityEngine;

public class MobileUIAdjust : MonoBehaviour
{
	public Vector2 mobilePositionOffset;
	public Vector2 mobileScaleFactor = Vector3.one;

	void Start()
	{
		if (Assets.GameSettings.Instance.IsMobile) {
			transform.localScale = Vector3.Scale (transform.localScale, new Vector3 (mobileScaleFactor.x, mobileScaleFactor.y, 1));
			transform.localPosition += new Vector3 (mobilePositionOffset.x, mobilePositionOffset.y);
		}
	}

	void Update()
	{
	}
}
