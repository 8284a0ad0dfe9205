using UnityEngine;

public class RandomRotate : MonoBehaviour
{
    private float rot = 0f;		//現在の回転角
    private float add_rot = 0f;	//増加する角度量

	// Use this for initialization
	void Start () 
    {
        this.rot = Random.value * 360;				//0からランダムに初期値を設定する
        this.add_rot = Random.Range(720f, 3600f);	//720から3600のランダムなスピードを設定する
	}
	
	// Update is called once per frame
	void Update () 
    {
        // rot is the angle shown; it grows by the random speed (degrees a second) over each frame's time.
        this.transform.localEulerAngles = new Vector3(this.transform.localEulerAngles.x, this.transform.localEulerAngles.y, this.rot);	//現在の角度から回転する
        this.rot += this.add_rot * Time.deltaTime;	//次に回転する角度を増加
	}
}
