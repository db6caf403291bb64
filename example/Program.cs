// The start of the game. It does the host's part that the Unity editor's scenes and player do:
// it builds the six scenes that the scripts expect, runs the frames of the engine stand-in and
// takes the player's input as typed commands, one per line, until the input ends or the game quits.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        RegisterScenes();
        Engine.Load(0);
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                Run(line);
            }
            catch (Exception)
            {
                Console.WriteLine("cannot run: " + line);
            }
        }
    }

    public static void RegisterScenes()
    {
        Screen.width = 1024;
        Screen.height = 768;
        Engine.scenes[0] = Menu;
        for (int level = 1; level <= 4; level++)
        {
            Engine.scenes[level] = Level;
        }
        Engine.scenes[5] = () => Camera().AddComponent<endController>();
    }

    static void Run(string line)
    {
        string[] words = line.Split(' ');
        string text = line.Substring(Math.Min(line.Length, words[0].Length + 1));
        int times = words.Length > 2 && int.TryParse(words[2], out int count) ? count : 1;
        switch (words[0])
        {
            case "key":
                KeyCode key = Enum.Parse<KeyCode>(words[1]);
                Input.Hold(key);
                Frames(times);
                Input.Release(key);
                break;
            case "click":
                GUI.click = text;
                Frames(1);
                GUI.click = null;
                break;
            case "type":
                GUI.typed = text;
                Frames(1);
                GUI.typed = null;
                break;
            case "wait":
                Frames((int)Math.Round(double.Parse(text) / 0.02));
                break;
            case "hit":
                for (int i = 0; i < times; i++)
                {
                    Hit(words[1]);
                }
                break;
            case "look":
                Look();
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count && !Engine.quit; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// Stands in for the physics engine's contacts: the first live ball meets the first live
    /// object with the tag (another ball for "ball").
    /// </summary>
    static void Hit(string tag)
    {
        GameObject[] balls = GameObject.FindGameObjectsWithTag("ball");
        GameObject other = GameObject.FindGameObjectsWithTag(tag).FirstOrDefault(o => balls.Length == 0 || o != balls[0]);
        if (balls.Length == 0 || other == null)
        {
            Console.WriteLine("nothing to hit: no ball or no " + tag);
            return;
        }
        Engine.Collide(balls[0], other);
        Frames(1);
    }

    /// <summary>
    /// Prints what the last frame showed, the count of each tag, and where the paddle and the balls
    /// are.
    /// </summary>
    static void Look()
    {
        GUI.drawn.ForEach(Console.WriteLine);
        foreach (IGrouping<string, GameObject> tag in Engine.objects.Where(o => o.activeInHierarchy).GroupBy(o => o.tag))
        {
            Console.WriteLine(tag.Key + ": " + tag.Count());
        }
        foreach (GameObject o in GameObject.FindGameObjectsWithTag("cylinder").Concat(GameObject.FindGameObjectsWithTag("ball")))
        {
            bool red = o.renderer && o.renderer.material.color == Color.red;
            Console.WriteLine(o.tag + " " + o.transform.position.x.ToString("0.0") + " " + o.transform.position.y.ToString("0.0") + (red ? " red" : ""));
        }
    }

    static GameObject Make(string tag)
    {
        GameObject gameObject = new GameObject(tag);
        gameObject.tag = tag;
        return gameObject;
    }

    static GameObject Camera()
    {
        GameObject camera = Make("MainCamera");
        camera.AddComponent<Camera>().orthographicSize = 15;
        return camera;
    }

    /// <summary>
    /// Scene 0. menuSettings stays off the menuSetting object, which a reloaded menu destroys whole.
    /// </summary>
    static void Menu()
    {
        menuSettings menu = Camera().AddComponent<menuSettings>();
        menu.itemTexture = new Texture2D();
        menu.menuTexture = new Texture2D();
        GameObject music = Make("menuSetting");
        music.AddComponent<mainMenuController>().musicClip = Enumerable.Range(0, 7).Select(i => new AudioClip { name = "track " + i, length = 1 }).ToArray();
        music.AddComponent<AudioSource>();
    }

    /// <summary>
    /// Scenes 1 to 4: cylinderController takes the brick type from the player's level.
    /// </summary>
    static void Level()
    {
        Camera();
        foreach (string wall in new[] { "leftwall", "rightwall", "topwall" })
        {
            Make(wall).AddComponent<wallController>();
        }
        GameObject paddle = Make("cylinder");
        paddle.transform.position = new Vector3(0, -8, 0);
        paddle.AddComponent<Collider>().bounds.size = new Vector3(4, 1, 1);
        paddle.AddComponent<Rigidbody>().isKinematic = true;
        for (int i = 0; i < 3; i++)
        {
            Make("childCylinder").AddComponent<Renderer>().material.color = Color.grey;
        }
        cylinderController cylinder = paddle.AddComponent<cylinderController>();
        cylinder.speed = 30;
        cylinder.loadTexture = new Texture2D();
        cylinder.ball = Prefab("ball", 1);
        cylinder.ball.gameObject.AddComponent<ballController>();
        cylinder.rubberBrick = Brick("rubberBrick", cylinder.ball);
        cylinder.iceBrick = Brick("iceBrick", cylinder.ball);
        cylinder.woodBrick = Brick("woodBrick", cylinder.ball);
        cylinder.metalBrick = Brick("metalBrick", cylinder.ball);
    }

    /// <summary>
    /// An inactive object, outside the scene, with a white renderer and a collider of that width
    /// and a height of 1.
    /// </summary>
    static Rigidbody Prefab(string tag, float width)
    {
        GameObject prefab = Make(tag);
        prefab.activeInHierarchy = false;
        Renderer renderer = prefab.AddComponent<Renderer>();
        renderer.bounds.size = new Vector3(width, 1, 1);
        renderer.material.color = Color.white;
        prefab.AddComponent<Collider>().bounds.size = renderer.bounds.size;
        return prefab.AddComponent<Rigidbody>();
    }

    static Rigidbody Brick(string tag, Rigidbody ball)
    {
        Rigidbody brick = Prefab(tag, 4);
        brick.isKinematic = true;
        brick.gameObject.AddComponent<brickController>().ball = ball;
        return brick;
    }
}
