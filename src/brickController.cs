/*
 * Gives each brick a number of hits chosen by its tag. The brick breaks when a ball uses those
 * hits up, or at once when a red ball hits it. Breaking destroys the brick, may roll a random
 * power-up, adds one to the shared player's score and tells the cylinder to update its brick
 * count. A power-up either spawns an extra ball at the brick or passes the ball, or a speed
 * change, to cylinderController.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Versioning;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class brickController : MonoBehaviour
{
    public Int32 life;

    public Rigidbody ball;

    public Hashtable slowBall;

    public Hashtable speedBall;

    public Boolean broken;

    public brickController() :
            base()
    {
        this.slowBall = new Hashtable();
        this.speedBall = new Hashtable();
    }

    public virtual IEnumerator Start()
    {
        yield return this.StartCoroutine_Auto(this.initializeLife());
    }

    public virtual void Update()
    {
    }

    /// <summary>
    /// The brick breaks on the hit that takes life below 1, so a wood brick with life 3 breaks on
    /// its third hit. A tag outside the four known ones leaves life at 0, so that brick breaks on
    /// its first hit.
    /// </summary>
    public virtual void decreaseLife(
            object ballObject)
    {
        this.life -= 1;
        if (this.life < 1)
        {
            this.destroyBrick(ballObject);
        };
    }

    public virtual void destroyBrick(
            object ballObject)
    {
        // Destroy takes effect at the end of the frame, so the rest of this method still runs and
        // a second hit in the same frame must not break the brick again.
        if (this.broken)
        {
            return;
        };
        this.broken = true;
        UnityEngine.Object.Destroy(this.gameObject);
        // powerUps runs before updateTotalBrickNumber, so its odds use the cylinder's total from
        // before this brick is reported.
        this.powerUps(ballObject);
        mainMenuController menu = null;
        menu = (mainMenuController)GameObject.FindGameObjectWithTag("menuSetting").GetComponent(typeof(mainMenuController));
        Player player = menu.player;
        player.incrementScore();
        cylinderController cylinder = null;
        cylinder = (cylinderController)GameObject.FindGameObjectWithTag("cylinder").GetComponent(typeof(cylinderController));
        cylinder.updateTotalBrickNumber();
    }

    public virtual void OnCollisionEnter(
            Collision otherObject)
    {
        if (otherObject.transform.tag == "ball")
        {
            // A ball that ballController has turned red skips the life count and breaks the brick
            // at once.
            if (otherObject.gameObject.renderer.material.color != Color.red)
            {
                this.decreaseLife(otherObject.gameObject);
            }
            else
            {
                this.destroyBrick(otherObject.gameObject);
            };
        };
    }

    /// <summary>
    /// Life ranges from 1 for rubber to 4 for metal. It is set in the coroutine's first step,
    /// before its single yield.
    /// </summary>
    public virtual IEnumerator initializeLife()
    {
        if (this.gameObject.transform.tag == "rubberBrick")
        {
            this.life = 1;
        }
        else
        {
            if (this.gameObject.transform.tag == "iceBrick")
            {
                this.life = 2;
            }
            else
            {
                if (this.gameObject.transform.tag == "woodBrick")
                {
                    this.life = 3;
                }
                else
                {
                    if (this.gameObject.transform.tag == "metalBrick")
                    {
                        this.life = 4;
                    };
                };
            };
        };
        yield return null;
    }

    public virtual void extraBall()
    {
        Rigidbody newBall = null;
        // The new ball is a copy of the ball prefab, placed at the brick's position with no
        // rotation, and it joins the player's ball set.
        newBall = (Rigidbody)UnityEngine.Object.Instantiate(this.ball, this.gameObject.transform.position, Quaternion.identity);
        mainMenuController menu = null;
        menu = (mainMenuController)GameObject.FindGameObjectWithTag("menuSetting").GetComponent(typeof(mainMenuController));
        Player player = menu.player;
        player.addBalls(newBall.gameObject);
    }

    public virtual void stickBall(
            object ballObject)
    {
        cylinderController cylinder = null;
        cylinder = (cylinderController)GameObject.FindGameObjectWithTag("cylinder").GetComponent(typeof(cylinderController));
        object obj = ballObject;
        if (!(ballObject is GameObject))
        {
            obj = Boo.Lang.Runtime.RuntimeServices.Coerce(obj, typeof(GameObject));
        };
        cylinder.stickTheBall((GameObject)obj);
    }

    public virtual void speedUpStick()
    {
        cylinderController cylinder = null;
        cylinder = (cylinderController)GameObject.FindGameObjectWithTag("cylinder").GetComponent(typeof(cylinderController));
        cylinder.speedUpStick();
    }

    public virtual void slowDownStick()
    {
        cylinderController cylinder = null;
        cylinder = (cylinderController)GameObject.FindGameObjectWithTag("cylinder").GetComponent(typeof(cylinderController));
        cylinder.slowDownStick();
    }

    public virtual void powerUps(
            object ballObject)
    {
        cylinderController cylinder = null;
        cylinder = (cylinderController)GameObject.FindGameObjectWithTag("cylinder").GetComponent(typeof(cylinderController));
        // Integer Random.Range excludes its upper bound, so chance runs from 1 to totalBricks - 1,
        // and threshold is a quarter of totalBricks rounded down. With 20 bricks, chance is 1 to
        // 19 and threshold is 5, so 5 of 19 values give a power-up. With 2 or 3 bricks, threshold
        // is 0 and no power-up fires.
        Int32 chance = UnityEngine.Random.Range(1, cylinder.totalBricks);
        Int32 threshold = cylinder.totalBricks * 25 / 100;
        if (chance <= threshold)
        {
            // generatedType is 1 to 4 with equal odds. Each branch returns, so at most one
            // power-up applies per broken brick.
            Int32 generatedType = UnityEngine.Random.Range(1, 5);
            if (generatedType == 1)
            {
                this.extraBall();
                return;
            };
            if (generatedType == 2)
            {
                this.stickBall(ballObject);
                return;
            };
            if (generatedType == 3)
            {
                this.speedUpStick();
                return;
            };
            if (generatedType == 4)
            {
                this.slowDownStick();
                return;
            };
        };
    }
}
