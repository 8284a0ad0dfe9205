/*
 * Moves the platform back and forth forever by Distance, along X or along Y for any other
 * Direction, easing each leg over TimeInSeconds.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

public class MovePlatform : MonoBehaviour {
	public Direction Direction;
	public float Distance;
	public float TimeInSeconds;

	// Use this for initialization
	void Start () {
		var oldPos = gameObject.transform.position;
		Vector3 newPos;
		if (this.Direction == Direction.X) {
			newPos = oldPos + new Vector3 (this.Distance, 0, 0);
		} else { 
			newPos = oldPos + new Vector3 (0, this.Distance, 0);
		}
		LeanTween.move (gameObject, newPos, TimeInSeconds).setLoopPingPong().setEase(LeanTweenType.easeInOutQuad);
	}
}
