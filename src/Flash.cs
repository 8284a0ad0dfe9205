/*
 * Animates a flash that grows and shrinks, then destroys its own GameObject. Each Update advances
 * t by 0.25 and NowAnm by AnimationSpd. The scale and any attached Light's intensity follow the
 * size, and the object is destroyed once NowAnm passes 1.
 */
using UnityEngine;

public class Flash : MonoBehaviour {
	
	public float MaxSize = 1.0f;
	public float AnimationSpd = 0.1f;
	
	private float NowAnm = 0;
	
	private Light pl;
	
	private float t = 0.0f;
	
	// Use this for initialization
	void Start () {
			Vector3 scl = new Vector3 (0,0,0);
		this.transform.localScale = scl;

		pl = this.gameObject.GetComponent<Light>();
	}
	
	// Update is called once per frame
	void Update () {
			float size = Mathf.Lerp (0, MaxSize, Mathf.Min(t,1.0f));
				size = Mathf.Lerp (size, MaxSize/2,Mathf.Min(t-1.0f,1.0f));

			size = Mathf.Lerp (size, 0, NowAnm);
			
			t += 0.25f;;

			Vector3 scl = new Vector3 (size,size,size);
			this.transform.localScale = scl;

		if (pl!=null)
		{
			pl.intensity = size*0.1f;
		}

			NowAnm += AnimationSpd ;

			 if( NowAnm > 1 )
			 {
			 Object.Destroy(this.gameObject);
			}	
	}
}
