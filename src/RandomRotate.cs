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
        // Rotate is relative and rot keeps growing each frame, so the spin speeds up every frame.
        this.transform.Rotate(0, 0, this.rot);	//現在の角度から回転する
        this.rot += this.add_rot;				//次に回転する角度を増加
	}
}
