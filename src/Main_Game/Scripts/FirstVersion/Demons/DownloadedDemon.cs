/*
 * Loops the "Fly" animation and, while ENABLE is true, eases the object toward a point 3 units
 * below T2, jumping back to T1 on touching a collider named "T2".
 */
using UnityEngine;

public class DownloadedDemon : MonoBehaviour
{
    public Transform	    T1;
	public Transform	    T2;
	
	Transform               _myTransform;
	
	
	Vector3                 _t1P;
	Vector3	                _t2P;

    public bool ENABLE
    {
		get; set;
    }

	// Use this for initialization
	void Start () 
	{
	    _myTransform = transform;
        animation["Fly"].wrapMode = WrapMode.Loop;
		animation.Play("Fly");
		
		// Both positions are read once here, so later moves of T1 or T2 are ignored.
		_t1P = T1.position;
		_t2P = T2.position - 3f * Vector3.up;
	}
	
	void OnTriggerEnter(Collider other){
		if(other.name == "T2")
			_myTransform.position = _t1P;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Each frame closes a deltaTime fraction of the remaining gap, e.g. about 1.7% at 60 fps,
		// so the target is approached but not exactly reached.
		if(ENABLE)
			_myTransform.position = Vector3.Lerp(_myTransform.position, _t2P, 1f * Time.deltaTime);
	}
}
