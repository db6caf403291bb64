/*
 * Drives the game's controllers and database class through an in-process engine host and checks
 * the rules they keep: level loading, brick breaking, power-ups, ball speed limits, lost balls,
 * launching, wall placement, high scores and saved states. The constructor builds the database
 * before each test, because xUnit makes a new instance of this class for every test. The Level
 * helper sets up the menu, the player and a level, runs a few frames, and then hands back the
 * cylinder controller that most tests start from. The last three tests use only the database.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using Array = UnityScript.Lang.Array;

/// <summary>
/// The rules, branches and error paths that the jobs rest on, called in a level that the host
/// example builds in this process.
/// </summary>
public class RuleTests
{
    public RuleTests()
    {
        new sqlClass().createDataBase();
    }

    /// <summary>
    /// Order matters here. Scene 0 must be loaded first, because the menu object that takes the
    /// player name and level is looked up right after it. The frames run before the cylinder is
    /// fetched so the level's objects have already updated once the test inspects them.
    /// </summary>
    static cylinderController Level(int level)
    {
        // Time.timeScale is static state that lasts from one test to the next, so it is set back
        // to 1 here.
        Time.timeScale = 1;
        Program.RegisterScenes();
        Engine.Load(0);
        Menu().playerDetails("Rules");
        Menu().player.setLevel(level);
        Engine.Load(level);
        Frames(5);
        return (cylinderController)Find("cylinder").GetComponent(typeof(cylinderController));
    }

    static mainMenuController Menu()
    {
        return (mainMenuController)Find("menuSetting").GetComponent(typeof(mainMenuController));
    }

    static GameObject Find(string tag)
    {
        return GameObject.FindGameObjectWithTag(tag);
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    [Fact]
    public void LoadLevelPlacesRowsSkipsOthersAndCountsOnlyBricks()
    {
        // Each row holds an id, a tag, x and y. Only the two woodBrick rows count toward the
        // returned 2. The ball, cylinder and child rows move existing objects instead, and the
        // leftwall row adds no second wall.
        cylinderController cylinder = Level(1);
        Player player = new Player("Rows", "load");
        Array rows = new Array(new Array("1", "woodBrick", "1", "2"), new Array("2", "woodBrick", "5", "2"), new Array("3", "ball", "3", "4"),
            new Array("4", "cylinder", "7", "-9"), new Array("5", "childCylinder", "8", "-8"), new Array("6", "leftwall", "9", "9"));
        int bricks = player.loadLevel(rows, cylinder.rubberBrick, cylinder.iceBrick, cylinder.woodBrick, cylinder.metalBrick, cylinder.ball,
            cylinder.rigidbody, GameObject.FindGameObjectsWithTag("childCylinder"));
        Assert.Equal(2, bricks);
        // Both bricks get their x from column three and keep the row order, giving 1 and 5.
        Assert.Equal(new[] { 1f, 5f }, GameObject.FindGameObjectsWithTag("woodBrick").Select(b => b.transform.position.x));
        GameObject ball = player.getBalls().Keys.Cast<GameObject>().Single();
        Assert.Equal(new Vector3(3, 4, 0), ball.transform.position);
        Assert.Equal(new Vector3(7, -9, 0), cylinder.transform.position);
        Assert.Equal(new Vector3(8, -8, 0), Find("childCylinder").transform.position);
        Assert.Single(GameObject.FindGameObjectsWithTag("leftwall"));
        // Balls are dictionary keys, so adding the same ball again leaves the count at 1.
        player.addBalls(ball);
        Assert.Single(player.getBalls());
    }

    [Fact]
    public void HoldDataOfSomethingElseThrowsAndKeepsTheHeldRows()
    {
        Player player = new Player("Holder", "new");
        Array rows = new Array(new Array("1", "ball", "0", "0"));
        player.holdData(rows);
        // Passing a string instead of rows throws, and the earlier rows stay held.
        Assert.Throws<InvalidCastException>(() => player.holdData("rows"));
        Assert.Same(rows, player.getData());
    }

    [Fact]
    public void ABrickOfAnotherTagBreaksAtTheFirstHit()
    {
        cylinderController cylinder = Level(1);
        GameObject brick = ((Rigidbody)UnityEngine.Object.Instantiate(cylinder.metalBrick, new Vector3(0, 5, 0), Quaternion.identity)).gameObject;
        // A tag that matches no known brick kind makes the brick break on its first hit. After the
        // next frame, Unity's bool conversion reports the destroyed object as false.
        brick.tag = "other";
        Engine.Frame();
        Engine.Collide(Find("ball"), brick);
        Engine.Frame();
        Assert.False(brick);
    }

    [Fact]
    public void PowerUpsNeedFourBricksAndDoWhatTheySay()
    {
        cylinderController cylinder = Level(1);
        GameObject ball = Find("ball");
        brickController brick = (brickController)Find("rubberBrick").GetComponent(typeof(brickController));
        // With only 3 bricks left, 100 random tries create no ball, stick no ball and change no
        // speed. The direct calls that follow show what each power-up does once it is allowed.
        cylinder.totalBricks = 3;
        cylinder.stickBall.Clear();
        for (int i = 0; i < 100; i++)
        {
            brick.powerUps(ball);
        }
        Assert.Single(GameObject.FindGameObjectsWithTag("ball"));
        Assert.Empty(cylinder.stickBall);
        Assert.False(cylinder.speedStick || cylinder.slowStick);

        brick.extraBall();
        GameObject extra = GameObject.FindGameObjectsWithTag("ball")[1];
        Assert.True(Menu().player.getBalls().ContainsKey(extra));
        brick.stickBall(extra);
        Assert.True(cylinder.stickBall.ContainsKey(extra));
        // Each pair is checked 2 frames after it starts and again 152 frames later. Speed goes 60
        // with red and then back to 30 with grey for speedUpStick, and 15 with magenta and then
        // back to 30 with grey for slowDownStick.
        foreach ((Action powerUp, int speed, Color color) in new[] { ((Action)brick.speedUpStick, 60, Color.red), (brick.slowDownStick, 15, Color.magenta) })
        {
            powerUp();
            Frames(2);
            Assert.Equal(speed, cylinder.speed);
            Assert.Equal(color, Find("childCylinder").renderer.material.color);
            Frames(152);
            Assert.Equal(30, cylinder.speed);
            Assert.Equal(Color.grey, Find("childCylinder").renderer.material.color);
        }
    }

    [Fact]
    public void VerticalBallSpeedIsHeldTo40AndAWallPushesUp()
    {
        cylinderController cylinder = Level(1);
        GameObject ball = Find("ball");
        cylinder.stickBall.Clear();
        // Only the vertical part is limited. 63 becomes 40 and -55 becomes -40, while x stays 1.
        ball.rigidbody.velocity = new Vector3(1, 63, 0);
        Engine.Frame();
        Assert.Equal(new Vector3(1, 40, 0), ball.rigidbody.velocity);
        ball.rigidbody.velocity = new Vector3(0, -55, 0);
        Engine.Frame();
        Assert.Equal(-40, ball.rigidbody.velocity.y);
        // Hitting a wall pushes a falling ball up, taking y from -40 to -39.4, which is compared
        // to three decimal places.
        Engine.Collide(ball, Find("leftwall"));
        Assert.Equal(-39.4, ball.rigidbody.velocity.y, 3);
    }

    [Fact]
    public void ALostBallThatIsNotTheLastIsRemovedAndPlayGoesOn()
    {
        cylinderController cylinder = Level(1);
        ((brickController)Find("rubberBrick").GetComponent(typeof(brickController))).extraBall();
        GameObject[] balls = GameObject.FindGameObjectsWithTag("ball");
        cylinder.stickBall.Clear();
        // At y = -20 the ball counts as lost. Since a second ball exists, only this ball is
        // destroyed and the cylinder stays.
        balls[0].transform.position = new Vector3(0, -20, 0);
        Engine.Frame();
        Assert.False(balls[0]);
        Assert.True(balls[1]);
        Assert.True(Find("cylinder"));
    }

    [Fact]
    public void LaunchSendsOnlyAStuckBall()
    {
        cylinderController cylinder = Level(1);
        GameObject ball = Find("ball");
        // The ball starts stuck after loading, so the first launch sets y to 60 and empties
        // stickBall. The second launch finds no stuck ball, so y stays 60 instead of growing.
        ball.rigidbody.velocity = new Vector3(0, 0, 0);
        cylinder.jumpBall();
        cylinder.jumpBall();
        Assert.Equal(60, ball.rigidbody.velocity.y, 3);
        Assert.Empty(cylinder.stickBall);
    }

    [Fact]
    public void WallsMeetTheScreenEdgesAndOnlyLevelsOneToFourHaveBricks()
    {
        cylinderController cylinder = Level(1);
        Assert.Equal(-20, Find("leftwall").transform.position.x, 3);
        Assert.Equal(20, Find("rightwall").transform.position.x, 3);
        Assert.Equal(15, Find("topwall").transform.position.y, 3);
        int objects = Engine.objects.Count;
        cylinder.initializeLevel(5);
        Assert.Equal(0, cylinder.totalBricks);
        // Level 5 places no bricks and adds exactly one object to the engine.
        Assert.Equal(objects + 1, Engine.objects.Count);
    }

    [Fact]
    public void StoreHighScoreKeepsOnlyAHigherScoreAndAddNewPlayerAddsOnce()
    {
        sqlClass sql = new sqlClass("arkanoid");
        sql.addNewPlayer("Keeper");
        sql.addNewPlayer("Keeper");
        Assert.Equal(1L, JobTests.Scalar("SELECT COUNT(*) FROM users WHERE username = ?name", "Keeper"));
        // The score is reset through a plain statement so that the sequence below starts from 0. A
        // lower score of 120 or 90 leaves the stored 150 in place.
        JobTests.Scalar("UPDATE users SET score = 0 WHERE username = ?name", "Keeper");
        foreach ((int score, int stored) in new[] { (120, 120), (150, 150), (120, 150), (90, 150) })
        {
            sql.storeHighScore("Keeper", score);
            Assert.Equal(stored, JobTests.Scalar("SELECT score FROM users WHERE username = ?name", "Keeper"));
        }
    }

    [Fact]
    public void GetDataGivesAtMost40HighestFirst()
    {
        sqlClass sql = new sqlClass("arkanoid");
        for (int i = 0; i < 41; i++)
        {
            sql.addNewPlayer("Ranked " + i);
            // The 41 players get scores 1000 to 1040. getData returns score as text in column 1,
            // capped at 40 rows, highest first.
            sql.storeHighScore("Ranked " + i, 1000 + i);
        }
        int[] scores = sql.getData().Cast<Array>().Select(r => int.Parse((string)r[1])).ToArray();
        Assert.Equal(40, scores.Length);
        Assert.Equal(scores.OrderByDescending(s => s), scores);
    }

    [Fact]
    public void SavesKeepActiveTaggedObjectsAndListTheFiveNewest()
    {
        sqlClass sql = new sqlClass("arkanoid");
        GameObject ball = new GameObject("ball");
        ball.tag = "ball";
        GameObject hidden = new GameObject("ball");
        hidden.tag = "ball";
        hidden.activeInHierarchy = false;
        // Of these objects, only the active object tagged "ball" is stored. The inactive ball and
        // the untagged object are dropped, which is why loading the newest save yields a single
        // object.
        Array objects = new Array(ball, hidden, new GameObject("untagged"));
        for (int i = 0; i < 5; i++)
        {
            sql.saveState(new Array("Archivist", i, 1), objects);
        }
        // The pause is longer than a second so the save with score 99 is later than the five
        // before it and is listed first among the five newest.
        Thread.Sleep(1100);
        sql.saveState(new Array("Archivist", 99, 1), objects);
        Array saves = sql.getUserSaves("Archivist");
        Assert.Equal(5, saves.length);
        Assert.Equal("99", ((Array)saves[0])[2]);
        Assert.Single(sql.loadState(((Array)saves[0])[0]));
        // An id with no save loads no objects.
        Assert.Empty(sql.loadState("-1"));
    }
}
