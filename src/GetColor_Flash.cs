using UnityEngine;

public class GetColor_Flash : MonoBehaviour {

	// Use this for initialization
	void Start () {

		BeamParam BP = this.transform.root.gameObject.GetComponent<BeamParam>();
		SpriteRenderer sr = this.gameObject.GetComponent<SpriteRenderer>();
		sr.color = BP.BeamColor;

		Light l = this.gameObject.GetComponent<Light>();
		l.color = BP.BeamColor;
		// Multiplies the existing range, so the prefab's range is the range at Scale 1.
		l.range *= BP.Scale;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
