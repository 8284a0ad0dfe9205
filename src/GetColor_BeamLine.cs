using UnityEngine;

public class GetColor_BeamLine : MonoBehaviour {

	// Use this for initialization
	void Start () {
		BeamParam BP = this.transform.root.gameObject.GetComponent<BeamParam>();

		// Without a BeamParam on the root object, the BeamLine keeps its own settings.
		if( BP == null )
		{
			return;
		}
		
		BeamLine BL = this.gameObject.GetComponent<BeamLine>();
		BL.BeamColor = BP.BeamColor;
		BL.StartSize = BP.Scale*0.5f;
		BL.AnimationSpd = BP.AnimationSpd;
		BL.MaxLength = BP.MaxLength;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
