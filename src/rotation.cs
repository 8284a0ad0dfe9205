using UnityEngine;

public class rotation : MonoBehaviour
{
    public float xRotation;
    public float yRotation;
    public float zRotation;
    

void OnEnable() {
    
	// Adds the angles about 60 times a second (every 0.0167 s), whatever the frame rate, again after each OnDisable.
	InvokeRepeating("rotate",0,0.0167f);
}

void OnDisable() {
CancelInvoke();
}

public void clickOn() {
	// Each call adds another repeating invoke, so calling it while already running speeds the
	// rotation up.
	InvokeRepeating("rotate",0,0.0167f);
}


public void clickOff() {
CancelInvoke();
}

void rotate(){
this.transform.localEulerAngles+=new Vector3(xRotation, yRotation, zRotation);
}


}
