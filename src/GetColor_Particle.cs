using UnityEngine;

public class GetColor_Particle : MonoBehaviour {

	// Use this for initialization
	void Start () {
		BeamParam BP = this.transform.root.gameObject.GetComponent<BeamParam>();
		ParticleSystem PS = this.gameObject.GetComponent<ParticleSystem>();
		PS.startColor = BP.BeamColor;

		// Scales the start size set on the component, so Scale 2 doubles it.
		PS.startSize *= BP.Scale;
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
