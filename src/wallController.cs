using System;
using UnityEngine;

[System.Serializable]
public class wallController : MonoBehaviour {
	
	// Use this for initialization
	public virtual void Start () {
	
	}

	// Update is called once per frame
	public virtual void Update () {
	
	}
	/// <summary>
	/// Runs as the ball leaves the wall, so the upward push keeps it from sliding along the wall
	/// horizontally.
	/// </summary>
	public virtual void OnCollisionExit(UnityEngine.Collision otherObject){
		//if collision with ball, push the ball up
		if(otherObject.transform.tag == "ball")
			((Rigidbody)otherObject.gameObject.GetComponent(typeof(Rigidbody))).AddForce(Vector3.up*30);
	}
	public virtual void Main (){
	}
}
