/*
 * Holds one player's name, score, level and state text, a set of live ball objects and a stored
 * data array, and builds a level from rows of data. loadLevel walks the rows, creates bricks and
 * balls from prefabs, and moves the cylinder and its child cylinders. Each ball it creates goes
 * into the same set that ballController and brickController add to through the player held by
 * mainMenuController. holdData and getData only store and return rows; loadLevel takes its rows as
 * a parameter and does not read the stored array.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Versioning;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Player : object
{
    private string name;

    private int score;

    private int level;

    private string state;

    private Hashtable balls;

    private Rigidbody metalBrick;

    private Rigidbody woodBrick;

    private Rigidbody rubberBrick;

    private Rigidbody iceBrick;

    private float leftMost;

    private float rightMost;

    private float topMost;

    private float bottomMost;

    private UnityScript.Lang.Array loadData;

    /// <summary>
    /// Every player starts at score 0 and level 1. The state text is kept as given, and the ball
    /// set and data array start empty.
    /// </summary>
    public Player(
            String n,
            String s) :
            base()
    {
        this.balls = new Hashtable();
        this.loadData = new UnityScript.Lang.Array();
        this.name = n;
        this.score = 0;
        this.level = 1;
        this.state = s;
    }

    public virtual String getName()
    {
        return this.name;
    }

    public virtual Int32 getScore()
    {
        return this.score;
    }

    /// <summary>
    /// Overwrites the score outright; incrementScore, which brickController calls when a brick
    /// breaks, adds one instead.
    /// </summary>
    public virtual void setScore(
            Int32 amount)
    {
        this.score = amount;
    }

    public virtual Int32 getLevel()
    {
        return this.level;
    }

    public virtual void setLevel(
            Int32 amount)
    {
        this.level = amount;
    }

    public virtual String getState()
    {
        return this.state;
    }

    public virtual void setState(
            String s)
    {
        this.state = s;
    }

    public virtual void incrementLevel()
    {
        this.level += 1;
    }

    public virtual void incrementScore()
    {
        this.score += 1;
    }

    /// <summary>
    /// Returns the table itself rather than a copy, so changes a caller makes show up in the
    /// player's set.
    /// </summary>
    public virtual Hashtable getBalls()
    {
        return this.balls;
    }

    /// <summary>
    /// The table works as a set, with each ball object as both key and value. The ContainsKey check
    /// is needed because Hashtable.Add throws on a duplicate key. A ball can arrive twice, once
    /// from loadLevel and again from ballController.Start if the ball carries that script.
    /// </summary>
    public virtual void addBalls(
            GameObject gameObject)
    {
        if (!this.balls.ContainsKey(gameObject))
        {
            this.balls.Add(gameObject, gameObject);
        };
    }

    /// <summary>
    /// Hashtable.Remove ignores a missing key, so removing a ball that is not in the set does
    /// nothing.
    /// </summary>
    public virtual void removeBall(
            GameObject gameObject)
    {
        this.balls.Remove(gameObject);
    }

    /// <summary>
    /// Keeps an incoming Array as the same object and coerces any other type to a UnityScript Array
    /// through the Boo runtime.
    /// </summary>
    public virtual void holdData(
            object rows)
    {
        object obj = rows;
        if (!(rows is UnityScript.Lang.Array))
        {
            obj = Boo.Lang.Runtime.RuntimeServices.Coerce(obj, typeof(UnityScript.Lang.Array));
        };
        this.loadData = (UnityScript.Lang.Array)obj;
    }

    public virtual UnityScript.Lang.Array getData()
    {
        return this.loadData;
    }

    /// <summary>
    /// Each row is indexed: element 1 names what to place, and elements 2 and 3 hold x and y as
    /// text that is parsed to floats; element 0 is not read. Rows with any other name are skipped.
    /// The return value counts only the four brick types, so ball and cylinder rows add nothing.
    /// The prefab parameters hide the fields of the same names, so those fields are not used here.
    /// </summary>
    public virtual Int32 loadLevel(
            object rows,
            Rigidbody rubberBrick,
            Rigidbody iceBrick,
            Rigidbody woodBrick,
            Rigidbody metalBrick,
            Rigidbody ball,
            Rigidbody cylinder,
            GameObject[] childCylinder)
    {
        Int32 index = 0;
        Int32 result = 0;
        IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(rows);
        while (enumerator.MoveNext())
        {
            object obj = enumerator.Current;
            object checkOne = Boo.Lang.Runtime.RuntimeServices.GetSlice(obj, string.Empty, 1);
            UnityScript.Lang.UnityRuntimeServices.Update(enumerator, obj);
            // Element 1 must equal the name exactly under the Boo runtime's equality operator. The
            // branches are tried in order, and at most one runs per row.
            if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(checkOne, "rubberBrick"))
            {
                result += 1;
                UnityEngine.Object.Instantiate(rubberBrick, new Vector3(UnityScript.Lang.UnityBuiltins.parseFloat(Boo.Lang.Runtime.RuntimeServices.GetSlice(obj, string.Empty, 2).ToString()), UnityScript.Lang.UnityBuiltins.parseFloat(Boo.Lang.Runtime.RuntimeServices.GetSlice(obj, string.Empty, 3).ToString()), 0), Quaternion.identity);
                UnityScript.Lang.UnityRuntimeServices.Update(enumerator, obj);
            }
            else
            {
                if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(checkOne, "iceBrick"))
                {
                    result += 1;
                    UnityEngine.Object.Instantiate(iceBrick, new Vector3(UnityScript.Lang.UnityBuiltins.parseFloat(Boo.Lang.Runtime.RuntimeServices.GetSlice(obj, string.Empty, 2).ToString()), UnityScript.Lang.UnityBuiltins.parseFloat(Boo.Lang.Runtime.RuntimeServices.GetSlice(obj, string.Empty, 3).ToString()), 0), Quaternion.identity);
                    UnityScript.Lang.UnityRuntimeServices.Update(enumerator, obj);
                }
                else
                {
                    // For example, a row whose elements 1 to 3 are "woodBrick", "1.5" and "-2"
                    // creates a wood brick at (1.5, -2, 0) with no rotation, and result goes up by
                    // one.
                    if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(checkOne, "woodBrick"))
                    {
                        result += 1;
                        UnityEngine.Object.Instantiate(woodBrick, new Vector3(UnityScript.Lang.UnityBuiltins.parseFloat(Boo.Lang.Runtime.RuntimeServices.GetSlice(obj, string.Empty, 2).ToString()), UnityScript.Lang.UnityBuiltins.parseFloat(Boo.Lang.Runtime.RuntimeServices.GetSlice(obj, string.Empty, 3).ToString()), 0), Quaternion.identity);
                        UnityScript.Lang.UnityRuntimeServices.Update(enumerator, obj);
                    }
                    else
                    {
                        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(checkOne, "metalBrick"))
                        {
                            result += 1;
                            UnityEngine.Object.Instantiate(metalBrick, new Vector3(UnityScript.Lang.UnityBuiltins.parseFloat(Boo.Lang.Runtime.RuntimeServices.GetSlice(obj, string.Empty, 2).ToString()), UnityScript.Lang.UnityBuiltins.parseFloat(Boo.Lang.Runtime.RuntimeServices.GetSlice(obj, string.Empty, 3).ToString()), 0), Quaternion.identity);
                            UnityScript.Lang.UnityRuntimeServices.Update(enumerator, obj);
                        }
                        else
                        {
                            if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(checkOne, "ball"))
                            {
                                // Balls are not counted in result. They join the player's set at
                                // once, before their own Start runs on a later frame.
                                Rigidbody newBall = null;
                                newBall = (Rigidbody)UnityEngine.Object.Instantiate(ball, new Vector3(UnityScript.Lang.UnityBuiltins.parseFloat(Boo.Lang.Runtime.RuntimeServices.GetSlice(obj, string.Empty, 2).ToString()), UnityScript.Lang.UnityBuiltins.parseFloat(Boo.Lang.Runtime.RuntimeServices.GetSlice(obj, string.Empty, 3).ToString()), 0), Quaternion.identity);
                                UnityScript.Lang.UnityRuntimeServices.Update(enumerator, obj);
                                this.addBalls(newBall.gameObject);
                            }
                            else
                            {
                                if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(checkOne, "cylinder"))
                                {
                                    // Unlike the bricks, the cylinder keeps its current z. x and y
                                    // are written in two steps, and each step reads the position
                                    // again.
                                    Single posX = UnityScript.Lang.UnityBuiltins.parseFloat(Boo.Lang.Runtime.RuntimeServices.GetSlice(obj, string.Empty, 2).ToString());
                                    Vector3 positionX = cylinder.gameObject.transform.position;
                                    positionX.x = posX;
                                    cylinder.gameObject.transform.position = positionX;
                                    UnityScript.Lang.UnityRuntimeServices.Update(enumerator, obj);
                                    Single posY = UnityScript.Lang.UnityBuiltins.parseFloat(Boo.Lang.Runtime.RuntimeServices.GetSlice(obj, string.Empty, 3).ToString());
                                    Vector3 positionY = cylinder.gameObject.transform.position;
                                    positionY.y = posY;
                                    cylinder.gameObject.transform.position = positionY;
                                    UnityScript.Lang.UnityRuntimeServices.Update(enumerator, obj);
                                }
                                else
                                {
                                    // Child cylinders are moved in row order: the first such row
                                    // moves childCylinder[0], the next childCylinder[1], and so
                                    // on. The array must therefore hold at least as many entries
                                    // as there are childCylinder rows. Their z is set to 0.
                                    if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(checkOne, "childCylinder"))
                                    {
                                        childCylinder[index].gameObject.transform.position = new Vector3(UnityScript.Lang.UnityBuiltins.parseFloat(Boo.Lang.Runtime.RuntimeServices.GetSlice(obj, string.Empty, 2).ToString()), UnityScript.Lang.UnityBuiltins.parseFloat(Boo.Lang.Runtime.RuntimeServices.GetSlice(obj, string.Empty, 3).ToString()), 0);
                                        UnityScript.Lang.UnityRuntimeServices.Update(enumerator, obj);
                                        index += 1;
                                    }
                                };
                            };
                        };
                    };
                };
            };
        }
        return result;
    }
}
