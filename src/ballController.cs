/*
 * Drives one ball. On start it adds itself to the shared player's ball set and remembers its
 * color. It is pushed upward each time it leaves the cylinder, and it turns red for five seconds
 * after it leaves another ball, which brickController reads to break a brick in one hit.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Versioning;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class ballController : MonoBehaviour
{
    public Int32 speed;

    public Int32 currentSpeed;

    public sqlClass sqlClass;

    public Color originalColor;

    public Boolean changeColor;

    public ballController() :
            base()
    {
    }

    public virtual IEnumerator Start()
    {
        this.speed = 30;
        this.currentSpeed = this.speed;
        mainMenuController menu = null;
        menu = (mainMenuController)GameObject.FindGameObjectWithTag("menuSetting").GetComponent(typeof(mainMenuController));
        Player player = menu.player;
        player.addBalls(this.gameObject);
        cylinderController cylinder = null;
        cylinder = (cylinderController)GameObject.FindGameObjectWithTag("cylinder").GetComponent(typeof(cylinderController));
        this.originalColor = this.gameObject.renderer.material.color;
        // colorOfBall never ends, so Start keeps running for the ball's lifetime.
        yield return this.StartCoroutine_Auto(this.colorOfBall());
    }

    public virtual void Update()
    {
    }

    public virtual void OnCollisionExit(
            Collision otherObject)
    {
        // The push is Vector3.up times currentSpeed, which is 30 after Start, applied in
        // AddForce's default force mode.
        if (otherObject.transform.tag == "cylinder")
        {
            ((Rigidbody)this.gameObject.GetComponent(typeof(Rigidbody))).AddForce(Vector3.up * this.currentSpeed);
        };
        if (otherObject.transform.tag == "ball")
        {
            this.changeColor = true;
        };
    }

    public virtual IEnumerator colorOfBall()
    {
        while (true)
        {
            // While the flag is off, the loop restores originalColor and waits one frame, so the
            // color is written again every frame.
            if (this.changeColor)
            {
                this.gameObject.renderer.material.color = Color.red;
                yield return new WaitForSeconds(5);
                this.changeColor = false;
            }
            else
            {
                this.gameObject.renderer.material.color = this.originalColor;
                yield return null;
            }
        }
    }
}
