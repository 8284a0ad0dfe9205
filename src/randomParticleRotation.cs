/*
 * Each time it is enabled, adds a random 0 to 360 degree turn about each ticked local axis, on top
 * of the current angles.
 */
using UnityEngine;

public class randomParticleRotation : MonoBehaviour {
public bool x;
public bool y;
public bool z;

void OnEnable(){ if (x==true){
    this.transform.localEulerAngles+=new Vector3(Random.value*360, 0, 0);}
    if (y==true){
    this.transform.localEulerAngles+=new Vector3(0, Random.value*360, 0);}
    if (z==true){
    this.transform.localEulerAngles+=new Vector3(0, 0, Random.value*360);}
}


}
