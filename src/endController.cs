/*
 * Shows a centred "Congratulations!" label with a Restart Game button that loads scene 0, the same
 * scene the paddle controller returns to after the last ball falls.
 */
using UnityEngine;
using UnityScript;
using UnityScript.Lang;
using Boo;
using Boo.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class endController : MonoBehaviour
{
	public GUIStyle introStyle;
	
	public endController()
	{
	}
	
	public virtual void Start()
	{
	}
	
	public virtual void Update()
	{
	}
	
	public virtual void OnGUI()
	{
		GUI.Label(new Rect(Screen.width/2-225, Screen.height/2-30, 450, 60), "Congratulations!", introStyle);
		
		if (GUI.Button(new Rect(Screen.width/2-125, Screen.height/2+40, 250, 60), "Restart Game")) {
			Application.LoadLevel(0);
		}
	}
}
