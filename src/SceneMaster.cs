using UnityEngine;

public class SceneMaster : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Called only when a CharacterController on this object hits a collider while moving. The
	/// target needs the tag SceneChanger.
	/// </summary>
	void OnControllerColliderHit(ControllerColliderHit hit) {
		if (hit.gameObject.tag == "SceneChanger") {
		
		//hit enter point
			print("SceneChanger_Detected");
			
			JumpScene jumpScene = hit.transform.GetComponent<JumpScene>();
		
			if (jumpScene != null) {
			jumpScene.ChangeScene();
			}
		}
	}
}
