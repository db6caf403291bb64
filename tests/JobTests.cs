using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MySql.Data.MySqlClient;
using UnityEngine;
using Xunit;

// The rule tests share the engine stand-in's scene with the saves made here.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of JOBS.md: each plays the built example as a player does, with its commands on
/// standard input, and reads what it prints after each step's look.
/// </summary>
public class JobTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so createDataBase runs before each one.
    /// </summary>
    public JobTests()
    {
        new sqlClass().createDataBase();
    }

    static string Start(string name)
    {
        // wait 3 is round(3 / 0.02) = 150 frames, long enough for the menu's buttons to appear;
        // wait 0.1 after Start is 5 frames.
        return "wait 3\nclick Play\ntype " + name + "\nclick Start\nwait 0.1\n";
    }

    static string LoadSave(string level)
    {
        // GUI.Button matches by prefix, so "click Level: 3" picks the first drawn button whose
        // text starts with that; wait 0.02 is a single frame.
        return "key L\nwait 0.02\nclick Level: " + level + "\nwait 0.1";
    }

    /// <summary>
    /// Runs the steps, each followed by a look, and returns what each step printed.
    /// </summary>
    static string[] Play(params string[] steps)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"));
        start.RedirectStandardInput = true;
        start.RedirectStandardOutput = true;
        using Process game = Process.Start(start);
        // Each step is followed by look and then mark. The game does not know mark and answers
        // "unknown command: mark", and that line shows where one step's output ends.
        game.StandardInput.Write(string.Concat(steps.Select(s => s + "\nlook\nmark\n")));
        // Closing input ends the game's read loop once every command has run.
        game.StandardInput.Close();
        string output = game.StandardOutput.ReadToEnd();
        game.WaitForExit();
        // The piece after the last mark is empty, so a game that runs every step gives
        // steps.Length + 1 pieces; a game that quits early stops reading and gives fewer.
        return output.Split("unknown command: mark");
    }

    /// <summary>
    /// Stores a save through the game's own sqlClass: rows are a tag, x and y each.
    /// </summary>
    static void Save(string name, int score, int level, params object[] rows)
    {
        UnityScript.Lang.Array objects = new UnityScript.Lang.Array();
        // rows holds triples, so "ball", -5, 200 makes one object; x and y must be boxed ints,
        // because they are unboxed with (int).
        for (int i = 0; i < rows.Length; i += 3)
        {
            GameObject gameObject = new GameObject((string)rows[i]);
            gameObject.tag = (string)rows[i];
            gameObject.transform.position = new Vector3((int)rows[i + 1], (int)rows[i + 2], 0);
            // These objects live in this process's Engine.objects, not in the game's.
            objects.Add(gameObject);
        }
        // The first array holds name, score and level, in that order.
        new sqlClass("arkanoid").saveState(new UnityScript.Lang.Array(name, score, level), objects);
    }

    internal static object Scalar(string sql, string name)
    {
        using MySqlConnection connection = new MySqlConnection("Server=localhost;UserID=root;Password=;Database=arkanoid");
        connection.Open();
        MySqlCommand command = new MySqlCommand(sql, connection);
        command.Parameters.AddWithValue("?name", name);
        // MySQL returns COUNT(*) as a long, which is why the count test expects 1L.
        return command.ExecuteScalar();
    }

    static float BallY(string look, int index = 0)
    {
        // Look prints each ball as "ball x y", optionally followed by " red", so word 2 is y;
        // "ball -1.0 -7.0" gives -7. index counts balls in the order Look lists them.
        return float.Parse(look.Split('\n').Where(l => l.StartsWith("ball ")).ElementAt(index).Split(' ')[2]);
    }

    [Fact]
    public void TitleAloneThenMenu()
    {
        // 0.1 s into the title no button is drawn; 3 s later the menu's buttons are.
        string[] looks = Play("wait 0.1", "wait 3");
        Assert.Contains("label: ARKADOID", looks[0]);
        Assert.DoesNotContain("button:", looks[0]);
        Assert.Contains("button: Play the game\nbutton: View High Scores", looks[1]);
    }

    [Fact]
    public void MusicPlaysInTurnAndSurvivesTheMenuReload()
    {
        // wait 13 is 650 frames. The played track numbers must run 1, 2, … 6, 0, 1 … over more
        // than 14 lines, and exactly one menuSetting may be live afterwards.
        string[] looks = Play(Start("Music") + "key Space\nwait 13");
        int[] tracks = looks[0].Split('\n').Where(l => l.StartsWith("playing: track ")).Select(l => int.Parse(l.Substring(15))).ToArray();
        Assert.True(tracks.Length > 14);
        Assert.Equal(Enumerable.Range(1, tracks.Length).Select(i => i % 7), tracks);
        Assert.Contains("button: Play the game", looks[0]);
        Assert.Contains("menuSetting: 1\n", looks[0]);
    }

    [Fact]
    public void NewGameAddsThePlayerOnceAndLoadsLevelOne()
    {
        string[] looks = Play(Start("Newcomer"));
        Assert.Contains("label: Newcomer\nlabel: Score: 0\nlabel: Level: 1", looks[0]);
        // The player's row must exist exactly once.
        Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM users WHERE username = ?name", "Newcomer"));
    }

    [Fact]
    public void HighScoresShowTheBestFirstAndClose()
    {
        // With 2000000000 and 1999999999, these two head the list whatever smaller scores are
        // stored.
        sqlClass sql = new sqlClass("arkanoid");
        sql.addNewPlayer("Champion");
        sql.storeHighScore("Champion", 2000000000);
        sql.addNewPlayer("Runner-up");
        sql.storeHighScore("Runner-up", 1999999999);
        string[] looks = Play("wait 3\nclick View\nwait 0.02", "click X\nwait 0.02");
        Assert.Contains("label: Top High Scores\nlabel: Champion\nlabel: 2000000000\nlabel: Runner-up\nlabel: 1999999999\n", looks[0]);
        Assert.DoesNotContain("Top High Scores", looks[1]);
    }

    [Fact]
    public void LevelHasOneStuckBallAndFourRowsOfItsBrick()
    {
        string look = Play(Start("Layout"))[0];
        Assert.Contains("rubberBrick: 24\n", look);
        // The paddle's place (0, -8) is set in Program.Level; the ball must sit at (-1, -7).
        Assert.Contains("cylinder 0.0 -8.0\nball -1.0 -7.0\n", look);
    }

    [Fact]
    public void PaddleMovesWithTheArrowsAndStopsAtTheWalls()
    {
        // Key counts are held frames. Reaching 6.0 in 10 frames is 0.6 a frame, so 100 and 200
        // more frames would carry the paddle past 19.2 and -17.4, the places it is expected to
        // stop at.
        string[] looks = Play(Start("Paddle") + "key RightArrow 10", "key RightArrow 100", "key LeftArrow 200");
        Assert.Contains("cylinder 6.0 -8.0", looks[0]);
        Assert.Contains("cylinder 19.2 -8.0", looks[1]);
        Assert.Contains("cylinder -17.4 -8.0", looks[2]);
    }

    [Fact]
    public void KeypadEnterLaunchesTheStuckBall()
    {
        // The ball stays at its starting place for a second before KeypadEnter; 0.5 s after it,
        // its y must be above 0.
        string[] looks = Play(Start("Launcher") + "wait 1", "key KeypadEnter\nwait 0.5");
        Assert.Contains("ball -1.0 -7.0", looks[0]);
        Assert.True(BallY(looks[1]) > 0);
    }

    [Fact]
    public void BallsArePushedUpAndTurnRedForFiveSeconds()
    {
        Save("Juggler", 0, 1, "metalBrick", 0, 10, "ball", -5, 200, "ball", 5, 200);
        // hit ball makes balls[0] meet the second ball. wait 5.1 is 255 frames, and "hit cylinder
        // 20" makes the first ball meet the paddle twenty times.
        string[] looks = Play(Start("Juggler") + LoadSave("1"), "hit ball", "wait 5.1", "hit cylinder 20");
        Assert.Equal(2, looks[1].Split('\n').Count(l => l.StartsWith("ball ") && l.EndsWith(" red")));
        Assert.DoesNotContain(" red", looks[2]);
        // After those hits, the first ball must be more than one unit above the second.
        Assert.True(BallY(looks[3], 0) > BallY(looks[3], 1) + 1);
    }

    [Fact]
    public void BricksTakeTheirHitsAndARedBallBreaksAnyAtOnce()
    {
        Save("Breaker", 0, 1, "rubberBrick", -8, 10, "iceBrick", -4, 10, "woodBrick", 0, 10, "metalBrick", 4, 10, "metalBrick", 8, 10, "ball", -5, 200, "ball", 5, 200);
        // Each step gives one look, so looks[1] follows the rubber hit and looks[8] follows the
        // ball-on-ball hit and the last metal hit.
        string[] looks = Play(Start("Breaker") + LoadSave("1"), "hit rubberBrick", "hit iceBrick", "hit iceBrick", "hit woodBrick 2", "hit woodBrick",
            "hit metalBrick 3", "hit metalBrick", "hit ball\nhit metalBrick\nwait 0.1");
        Assert.DoesNotContain("rubberBrick", looks[1]);
        Assert.Contains("label: Score: 1", looks[1]);
        Assert.Contains("iceBrick: 1", looks[2]);
        Assert.DoesNotContain("iceBrick", looks[3]);
        Assert.Contains("woodBrick: 1", looks[4]);
        Assert.DoesNotContain("woodBrick", looks[5]);
        Assert.Contains("metalBrick: 2", looks[6]);
        Assert.Contains("metalBrick: 1", looks[7]);
        Assert.Contains("label: Score: 5\nlabel: Level: 2", looks[8]);
    }

    [Fact]
    public void TheLastBrickStoresTheScoreAndLoadsTheNextLevelUpToTheEnd()
    {
        // Two saves for one player, level 1 with score 6 and level 4 with score 9; each LoadSave
        // picks one of them by its level.
        Save("Climber", 6, 1, "rubberBrick", 0, 10, "ball", 0, 200);
        Save("Climber", 9, 4, "rubberBrick", 0, 10, "ball", 0, 200);
        string[] looks = Play(Start("Climber") + LoadSave("1") + "\nhit rubberBrick\nwait 0.1", LoadSave("4") + "\nhit rubberBrick\nwait 0.1", "click Restart\nwait 3.1");
        Assert.Contains("label: Score: 7\nlabel: Level: 2", looks[0]);
        Assert.Contains("iceBrick: 24", looks[0]);
        Assert.Contains("label: Congratulations!\nbutton: Restart Game", looks[1]);
        Assert.Contains("button: Play the game", looks[2]);
        // The stored 10 is the level-4 save's 9 plus the one brick hit.
        Assert.Equal(10, Scalar("SELECT score FROM users WHERE username = ?name", "Climber"));
    }

    [Fact]
    public void LosingTheLastBallStoresTheScoreAndKeepsTheName()
    {
        // Both balls start at y 0. After waiting 5 s, the test expects Play to lead to a name
        // field that already holds Loser.
        Save("Loser", 3, 1, "rubberBrick", 0, 10, "ball", 0, 0, "ball", 5, 0);
        string[] looks = Play(Start("Loser") + LoadSave("1") + "\nwait 5\nclick Play\nwait 0.02", "type Other\nwait 0.02\nclick Start\nwait 0.1");
        Assert.Contains("field: Loser\nbutton: Start", looks[0]);
        Assert.Contains("label: Other\n", looks[1]);
        Assert.Equal(3, Scalar("SELECT score FROM users WHERE username = ?name", "Loser"));
    }

    [Fact]
    public void ScoreLineShowsNameScoreAndLevel()
    {
        // With no LoadSave, the hit meets the first of level 1's rubber bricks.
        string look = Play(Start("Scorer") + "hit rubberBrick")[0];
        Assert.Contains("label: Scorer\nlabel: Score: 1\nlabel: Level: 1\n", look);
    }

    [Fact]
    public void PauseStopsPaddleAndBallsUntilPressedAgain()
    {
        // The ball's y must stay equal across the paused steps and change once P is pressed again,
        // and the paddle must stay at 0 through 10 frames of RightArrow.
        string[] looks = Play(Start("Pauser") + "key Space\nwait 0.2\nkey P", "wait 1\nkey RightArrow 10", "key P\nwait 0.5");
        Assert.Equal(BallY(looks[0]), BallY(looks[1]));
        Assert.Contains("cylinder 0.0 -8.0", looks[1]);
        Assert.NotEqual(BallY(looks[1]), BallY(looks[2]));
    }

    [Fact]
    public void F5StoresThePlayerAndTheTaggedObjects()
    {
        Play(Start("Saver") + "key F5");
        sqlClass sql = new sqlClass("arkanoid");
        // The test reads field 0 of a save row as the key that loadState takes, and fields 1 to 3
        // as name, score and level in text.
        UnityScript.Lang.Array save = (UnityScript.Lang.Array)sql.getUserSaves("Saver")[0];
        Assert.Equal(new object[] { "Saver", "0", "1" }, save.GetRange(1, 3).ToArray());
        // Fields 1 to 3 of each loaded row are read as tag, x and y.
        string[] rows = sql.loadState(save[0]).Cast<UnityScript.Lang.Array>().Select(r => r[1] + " " + r[2] + " " + r[3]).ToArray();
        Assert.Equal(24, rows.Count(r => r.StartsWith("rubberBrick ")));
        Assert.Contains(rows, r => r.StartsWith("ball -1 -7"));
        Assert.Contains("cylinder 0 -8", rows);
    }

    [Fact]
    public void LListsTheSavesAndRebuildsTheChosenOne()
    {
        Save("Loader", 7, 3, "woodBrick", -4, 10, "woodBrick", 4, 10, "ball", 0, 200);
        // Different ball heights in consecutive looks show that play is running, both after the
        // load and after the list is closed with X.
        string[] looks = Play(Start("Loader") + "key P\nkey L\nwait 0.02", "click Level: 3\nwait 0.1", "wait 0.1", "key L\nwait 0.02\nclick X\nwait 0.1", "wait 0.1");
        Assert.Contains("label: Load State\nbutton: Level: 3 Score: 7 ", looks[0]);
        Assert.Contains("label: Score: 7\nlabel: Level: 3", looks[1]);
        Assert.Contains("woodBrick: 2", looks[1]);
        Assert.DoesNotContain("rubberBrick", looks[1]);
        Assert.NotEqual(BallY(looks[1]), BallY(looks[2]));
        Assert.DoesNotContain("Load State", looks[3]);
        Assert.NotEqual(BallY(looks[3]), BallY(looks[4]));
    }

    [Fact]
    public void QEndsTheGame()
    {
        string[] looks = Play(Start("Quitter") + "key Q", "wait 1");
        // key Q sets Engine.quit inside its frame, so the game's loop stops before it reads look
        // or mark. With no mark printed, the output is a single piece, and no tag counts such as
        // MainCamera appear.
        Assert.Single(looks);
        Assert.DoesNotContain("MainCamera", looks[0]);
    }
}
