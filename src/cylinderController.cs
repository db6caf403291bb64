/*
 * Runs the paddle of a brick-breaking game and the level around it. Start fits the walls to the
 * camera, then either lays out a fresh brick grid or rebuilds a saved level through the shared
 * Player, and starts a coroutine that applies timed speed boosts. Every frame, Update moves the
 * paddle within the screen bounds, keeps held balls on top of it, caps ball speed, drops fallen
 * balls, and handles the pause, save, load and quit keys. Level progress, scores and saves go
 * through the Player found on the "menuSetting" object and through sqlClass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript;
using UnityScript.Lang;
using Boo;
using Boo.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class cylinderController : MonoBehaviour
{
	/// <summary>
	/// Base paddle speed; speedOfStick resets it to 30 whenever no boost is active.
	/// </summary>
	public int speed;
	/// <summary>
	/// Speed actually applied to movement: Update sets it to speed or to 0 depending on the edge
	/// checks.
	/// </summary>
	public int currentSpeed;
	/// <summary>
	/// World-space screen edges, filled by initializeScreenBounderies before any layout or movement
	/// uses them.
	/// </summary>
	public float leftMost;
	public float rightMost;
	public float topMost;
	public float bottomMost;	
	/// <summary>
	/// Keys are balls held on the paddle; stickTheBall stores true as every value. jumpBall removes
	/// a ball to release it.
	/// </summary>
	public Hashtable stickBall = new Hashtable();
	public Rigidbody ball;
	public Rigidbody metalBrick;
	public Rigidbody woodBrick;
	public Rigidbody rubberBrick;
	public Rigidbody iceBrick;
	public object[]  enemyBricks = new object[0];
	/// <summary>
	/// Bricks still standing; updateTotalBrickNumber counts it down and moves to the next level at
	/// zero.
	/// </summary>
	public int totalBricks;
	public sqlClass sqlClass;
	/// <summary>
	/// Mirrors whether Time.timeScale is 0; pauseGame flips both together.
	/// </summary>
	public bool pause;
	public bool speedStick;
	public bool slowStick;
	public Color originalColor;
	public GUIStyle nameStyle;
	public GUIStyle scoreStyle;
	public GUIStyle levelStyle;
	/// <summary>
	/// Save rows from sqlClass.getUserSaves, read by index in showUserSaves.
	/// </summary>
	public Array userSaves = new Array();
	public bool showSaves;	
	public Texture2D loadTexture ;
	public GUIStyle loadStyle;
	/// <summary>
	/// Waits for the bounds coroutine so leftMost, rightMost and topMost are set before bricks are
	/// placed. The final yield never returns, because speedOfStick loops forever.
	/// </summary>
	public virtual IEnumerator Start()
	{
		yield return StartCoroutine(initializeScreenBounderies());
		mainMenuController menu = null;
		menu = (mainMenuController)GameObject.FindGameObjectWithTag("menuSetting").GetComponent(typeof(mainMenuController));
		Player player = menu.player;
		
		// "new" builds the level's brick grid, and "load" rebuilds from data that loadLevel stored
		// with player.holdData before reloading the scene.
		if (player.getState() == "new" ) {
			initializeLevel(player.getLevel());
		}
		else if (player.getState() == "load"){
			GameObject[] childCylinder = GameObject.FindGameObjectsWithTag("childCylinder");
			totalBricks = player.loadLevel(player.getData(), rubberBrick, iceBrick, woodBrick, metalBrick, ball, gameObject.rigidbody, childCylinder);
		}
		
		yield return StartCoroutine(speedOfStick());
	}
	
	public virtual void Update()
	{
		if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.LeftArrow)) {
			transform.Translate((((Vector3.right * currentSpeed) * Input.GetAxis("Horizontal")) * Time.deltaTime));
		}
		// Full speed only while the left edge, checked at width/1.5, and the right edge, checked
		// at width/4, are inside the bounds. Near a wall, speed drops to 0 only when pushing
		// toward that wall or on key release, so the paddle can still move back out.
		if (!((transform.position.x - (gameObject.collider.bounds.size.x / 1.5f)) <= leftMost) && (transform.position.x + (gameObject.collider.bounds.size.x / 4)) < rightMost) {
			currentSpeed = speed;
		}
		else {
			if (!((transform.position.x - gameObject.collider.bounds.size.x) > leftMost) && Input.GetKey(KeyCode.LeftArrow)) {
				currentSpeed = 0;
			}
			else if (!((transform.position.x + gameObject.collider.bounds.size.x) < rightMost) && Input.GetKey(KeyCode.RightArrow)) {
				currentSpeed = 0;
			}
			else if (Input.GetKeyUp(KeyCode.RightArrow)) {
				currentSpeed = 0;
			}
			else if (Input.GetKeyUp(KeyCode.LeftArrow)) {
				currentSpeed = 0;
			}
			else if ((Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.LeftArrow))) {
				currentSpeed = speed;
			}
		}
		if (Input.GetKeyDown(KeyCode.P)) {
			pauseGame();
		}
		if (Input.GetKeyDown(KeyCode.F5)) {
			storeState();
		}
		if (Input.GetKeyDown(KeyCode.L)) {
			if (!pause) {
				pauseGame();
			}
			getUserSaves();
		}
		if (Input.GetKeyDown(KeyCode.Q)) {
			Application.Quit();
		}
		
		mainMenuController menu = null;
		menu = (mainMenuController)GameObject.FindGameObjectWithTag("menuSetting").GetComponent(typeof(mainMenuController));
		
		Player player = menu.player;
		Array removeBall = new Array();
		
		Hashtable ballObject = null;
		ballObject = getBallObjects();
		if (ballObject != null) {
			// Fallen balls are only collected here and destroyed after the loop, outside the
			// enumeration of the ball table.
			foreach (GameObject ball in ballObject.Keys) {
				if (ball.transform.position.y < bottomMost) {
					// Balls already marked for removal this frame are taken off the count, so game
					// over fires when this fallen ball is the last one left.
					if (ballObject.Count - removeBall.length < 2) {
						// Last ball lost: the score is stored and scene 0 loads.
						this.sqlClass = new sqlClass("arkanoid");
						this.sqlClass.storeHighScore(player.getName(), player.getScore());
						removeBall.Add(ball);
						mainMenuController.gameOver = true;
						Application.LoadLevel(0);
					}
					else {
						removeBall.Add(ball);
					}
				}
				// Vertical speed at or beyond ±50 is reset to ±40 with the sign kept. For example,
				// a y velocity of -63 becomes -40 and x is untouched.
				if (ball.rigidbody.velocity.y >= 50 || ball.rigidbody.velocity.y <= -50) {
					if (ball.rigidbody.velocity.y >= 50) {
						Vector3 vect = ball.rigidbody.velocity;
						vect.y = 40;
						ball.rigidbody.velocity = vect;
					}
					else {
						Vector3 vect = ball.rigidbody.velocity;
						vect.y = -40;
						ball.rigidbody.velocity = vect;
					}
				}
			}
		}
		
		// Held balls sit a quarter paddle-width left of its centre, one paddle-height above it.
		// jumpBall relies on this exact y value.
		if (stickBall != null) {
			foreach (GameObject ball in stickBall.Keys) {
				float posX = gameObject.transform.position.x - (gameObject.collider.bounds.size.x / 4);
				Vector3 temp = ball.transform.position;
				temp.x = posX;
				ball.transform.position = temp;
				float posY = gameObject.transform.position.y + gameObject.collider.bounds.size.y;
				Vector3 temp1 = ball.transform.position;
				temp1.y = posY;
				ball.transform.position = temp1;
			}
		}
		
		if (removeBall != null) {
			for (int i = 0; (i < removeBall.length); i++) {
				
				object temp2 = removeBall[i];
				if (!(temp2 is GameObject)) temp2 = RuntimeServices.Coerce(temp2, typeof(GameObject));
				GameObject ball = (GameObject)temp2;
				player.removeBall(ball);
				UnityEngine.Object.Destroy(ball);
			}
		}
	}
	
	public virtual void FixedUpdate()
	{
		// Runs each physics step while the key is held, but a launched ball leaves stickBall, so
		// only balls still held are affected.
		if (Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.KeypadEnter)) {
			jumpBall();
		}
	}
	
	/// <summary>
	/// Called once per destroyed brick. At zero it advances the level, clears all balls, stores the
	/// score and loads the scene whose index equals the new level, so build indices must match
	/// level numbers.
	/// </summary>
	public virtual void updateTotalBrickNumber()
	{
		totalBricks--;
		if (totalBricks < 1) {
			mainMenuController menu = null;
			menu = (mainMenuController)GameObject.FindGameObjectWithTag("menuSetting").GetComponent(typeof(mainMenuController));
			
			Player player = menu.player;
			player.incrementLevel();
			
			Hashtable ballObject = null;
			ballObject = getBallObjects();
			
			Array removeBall = new Array();
			foreach (GameObject ball in ballObject.Keys) {
				removeBall.Add(ball);
			}
			
			for (int i = 0; (i < removeBall.length); i++) {
				
				object temp = removeBall[i];
				if (!(temp is GameObject)) temp = RuntimeServices.Coerce(temp, typeof(GameObject));
				GameObject temp2 = (GameObject)temp;
				player.removeBall(temp2);
				UnityEngine.Object.Destroy(temp2);
			}			
			this.sqlClass = new sqlClass("arkanoid");
			this.sqlClass.storeHighScore(player.getName(), player.getScore());
			// "new" makes the next scene's Start lay out a fresh grid.
			player.setState("new");
			Application.LoadLevel(player.getLevel());
		}
	}
	
	/// <summary>
	/// A new ball is placed and held on the paddle, then level 1 to 4 picks rubber, ice, wood or
	/// metal bricks. Any other value places no bricks and leaves totalBricks at 0.
	/// </summary>
	public virtual void initializeLevel(object level)
	{
		Rigidbody ballInstance = null;
		
		ballInstance = (Rigidbody) UnityEngine.Object.Instantiate(ball, new Vector3(-0.165f, -7, 0), Quaternion.identity);
		stickTheBall(ballInstance.gameObject);
		
		// Brick sizes
		float sizexM = metalBrick.renderer.bounds.size.x;
		float sizeyM = metalBrick.renderer.bounds.size.y;
		int indexM = 0;
		float sizexW = woodBrick.renderer.bounds.size.x;
		float sizeyW = woodBrick.renderer.bounds.size.y;
		int indexW = 0;
		float sizexR = rubberBrick.renderer.bounds.size.x;
		float sizeyR = rubberBrick.renderer.bounds.size.y;
		int indexR = 0;
		float sizexI = iceBrick.renderer.bounds.size.x;
		float sizeyI = iceBrick.renderer.bounds.size.y;
		int indexI = 0;
		
		// Counting of all bricks
		totalBricks = 0;
		
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(level, 1)) {
			int j = 1;
			for(; j <= 4; j++) {
				indexR = 0;
				for(;;) {
					// Each row starts at leftMost+10 and steps by one brick width, and the brick
					// that reaches rightMost-10 is still placed. With leftMost -20, rightMost 20
					// and width 4: x = -10, -6, -2, 2, 6, 10, giving 6 per row and 24 over the
					// four rows.
					float x = (leftMost + 10) + (sizexR * indexR);
					// Rows go down from two units under the top by one brick height per row, j =
					// 1..4.
					float y = (topMost - 2) - (sizeyR * j);
					UnityEngine.Object.Instantiate(rubberBrick, new Vector3(x, y, 0), Quaternion.identity);
					indexR++;
					totalBricks++;
					if (x >= (rightMost - 10)) {
						break;
					}
				}
			}
		}
		else if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(level, 2)) {
			int j = 1;
			for(; j <= 4; j++) {
				indexI = 0;
				for(;;) {
					float x = (leftMost + 10) + (sizexI * indexI);
					float y = (topMost - 2) - (sizeyI * j);
					UnityEngine.Object.Instantiate(iceBrick, new Vector3(x, y, 0), Quaternion.identity);
					indexI++;
					totalBricks++;
					if (x >= (rightMost - 10)) {
						break;
					}
				}
			}
		}
		else if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(level, 3)) {
			int j = 1;
			for(; j <= 4; j++) {
				indexW = 0;
				for(;;) {
					float x = (leftMost + 10) + (sizexW * indexW);
					float y = (topMost - 2) - (sizeyW * j);
					UnityEngine.Object.Instantiate(woodBrick, new Vector3(x, y, 0), Quaternion.identity);
					indexW++;
					totalBricks++;
					if (x >= (rightMost - 10)) {
						break;
					}
				}
			}
		}
		else if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(level, 4)) {
			int j = 1;
			for(; j <= 4; j++) {
				indexM = 0;
				for(;;) {
					float x = (leftMost + 10) + (sizexM * indexM);
					float y = (topMost - 2) - (sizeyM * j);
					UnityEngine.Object.Instantiate(metalBrick, new Vector3(x, y, 0), Quaternion.identity);
					indexM++;
					totalBricks++;
					if (x >= (rightMost - 10)) {
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Draws the name, score and level each GUI pass. The save panel is drawn while showSaves is
	/// set, and its X closes it and toggles the pause off again.
	/// </summary>
	public virtual void OnGUI()
	{
		mainMenuController menu = null;
		menu = (mainMenuController)GameObject.FindGameObjectWithTag("menuSetting").GetComponent(typeof(mainMenuController));	
		
		Player player = menu.player;
		
		GUI.Label(new Rect(10, 10, 250, 30), player.getName(), nameStyle);
		GUI.Label(new Rect(Screen.width/2-75, 10, 150, 30), ("Score: " + player.getScore()), scoreStyle);
		GUI.Label(new Rect(Screen.width-85, 10, 150, 30), ("Level: " + player.getLevel()), levelStyle);
		
		if (showSaves) {
			GUI.DrawTexture(new Rect(100, 100, Screen.width - 150, Screen.height - 150), loadTexture);
			showUserSaves();
			if (GUI.Button(new Rect(Screen.width - 80, 100, 30, 30), "X")) {
				showSaves = false;
				pauseGame();
			}
		}
	}
	
	public virtual IEnumerator initializeScreenBounderies()
	{
		// Screen corners are converted to world x/y. Bottom-left gives leftMost and bottomMost.
		leftMost = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0)).x;
		rightMost = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x;
		topMost = Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height, 0)).y;
		bottomMost = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0)).y;
		
		currentSpeed =  speed;
		GameObject lWall = GameObject.FindGameObjectWithTag("leftwall");
		Vector3 lWallTemp = lWall.transform.position;
		lWallTemp.x = leftMost;
		lWall.transform.position = lWallTemp;
		
		GameObject rWall = GameObject.FindGameObjectWithTag("rightwall");
		Vector3 rWallTemp = rWall.transform.position;
		rWallTemp.x = rightMost;
		rWall.transform.position = rWallTemp;
		
		GameObject tWall = GameObject.FindGameObjectWithTag("topwall");
		Vector3 tWallTemp = tWall.transform.position;
		tWallTemp.y = topMost;
		tWall.transform.position = tWallTemp;
		
		GameObject[] childCylinder = GameObject.FindGameObjectsWithTag("childCylinder");
		int i = 0;
		// originalColor ends up as the last child's colour, and speedOfStick restores all children
		// to it.
		for(; (i < childCylinder.Length); ++i){
			originalColor = childCylinder[i].gameObject.renderer.material.color;
		}
		// Finishes after one frame, which is what Start waits for.
		yield return null;
	}
	
	public virtual void jumpBall()
	{
		// Create new booArray
		Array hideObject = new Array();
		
		foreach(GameObject ball in stickBall.Keys){
			//Look first if the ball is on top of the racket
			if(ball.transform.position.y == (gameObject.transform.position.y + gameObject.collider.bounds.size.y)){
				hideObject.Add(ball);
				break;
			}
		}
		// Iterate over the an array
		for (int i = 0; (i < hideObject.length); i++) {
			
			object tempBall = hideObject[i];
			if (!(tempBall is GameObject)) tempBall = RuntimeServices.Coerce(tempBall, typeof(GameObject));
			GameObject ball = (GameObject)tempBall;
			// Dropped from stickBall first so Update stops pinning it, then pushed upward.
			stickBall.Remove(ball);
			((Rigidbody)ball.GetComponent(typeof(Rigidbody))).AddForce(Vector3.up * 100 * 30);
			
		}
	}
	
	public virtual void stickTheBall(GameObject gameObject)
	{
		//Look first if the stick is not already in there
		if(!(stickBall.ContainsKey(gameObject))){
			stickBall.Add(gameObject, true);
		}       
	}
	
	public virtual void speedUpStick()
	{
		speedStick = true;
	}
	
	public virtual void slowDownStick()
	{
		slowStick = true;
	}
	
	/// <summary>
	/// The speed-up doubles speed and turns the children red for 3 seconds, and the slow-down
	/// halves it and turns them magenta. Otherwise speed is reset to 30 with the original colour
	/// every frame. If both flags are set, the speed-up runs first and the slow-down then halves
	/// the doubled value, 30→60→30. WaitForSeconds uses scaled time, so a pause stretches the
	/// boost.
	/// </summary>
	public virtual IEnumerator speedOfStick()
	{
		while (true) {
			GameObject[] childCylinder = GameObject.FindGameObjectsWithTag("childCylinder");
			if (speedStick) {
				speed = speed * 2;
				childCylinder = GameObject.FindGameObjectsWithTag("childCylinder");
				int i = 0;
				for(; (i < childCylinder.Length); ++i) {
					childCylinder[i].gameObject.renderer.material.color = Color.red;
				}
				
				yield return new WaitForSeconds(3);
				speedStick = false;
			}
			else if (slowStick) {
				speed = speed / 2;
				childCylinder = GameObject.FindGameObjectsWithTag("childCylinder");
				int i = 0;
				for(; (i < childCylinder.Length); ++i){
					childCylinder[i].gameObject.renderer.material.color = Color.magenta;
				}
				yield return new WaitForSeconds(3);	
				slowStick = false;
			}				
			else if ((!speedStick && !slowStick)) {
				speed = 30;
				childCylinder = GameObject.FindGameObjectsWithTag("childCylinder");
				int i = 0;
				for(; (i < childCylinder.Length); ++i){
					childCylinder[i].gameObject.renderer.material.color = originalColor;
				}
				yield return null;
			}
		}
	}
	
	public virtual Hashtable getBallObjects()
	{
		mainMenuController menu = null;
		menu = (mainMenuController)GameObject.FindGameObjectWithTag("menuSetting").GetComponent(typeof(mainMenuController));	
		
		Player player = menu.player;
		
		return player.getBalls();
	}
	
	public virtual void OnCollisionExit(Collision otherObject)
	{
		if ((otherObject.transform.tag == "ball")) {
			Rigidbody rigidBody = (Rigidbody) otherObject.gameObject.GetComponent(typeof(Rigidbody));
			// On leaving the paddle a ball gets a small upward push plus a sideways force equal to
			// the paddle's x speed, so paddle motion steers the bounce. That speed comes from the
			// input that Update moves the paddle by, as Translate leaves its Rigidbody at rest.
			rigidBody.AddForce(Vector3.up * 30);
			rigidBody.AddForce(new Vector3(currentSpeed * Input.GetAxis("Horizontal"), 0, 0));
		}
	}
	
	/// <summary>
	/// F5 saves name, score and level plus every loaded GameObject, including inactive and asset
	/// ones.
	/// </summary>
	public virtual void storeState()
	{
		// Every loaded GameObject, including inactive and asset ones, is passed for saving.
		Array objects = Resources.FindObjectsOfTypeAll(typeof(GameObject));
		
		mainMenuController menu = null;
		menu = (mainMenuController)GameObject.FindGameObjectWithTag("menuSetting").GetComponent(typeof(mainMenuController));
		
		Player player = menu.player;
		
		
		string name = player.getName();
		int score = player.getScore();
		int level = player.getLevel();
		
		Array data = new Array(new object[] {name, score, level});
		
		this.sqlClass = new sqlClass("arkanoid");
		this.sqlClass.saveState(data, objects);
	}
	
	/// <summary>
	/// L pauses first in Update, then this fetches the player's saves and opens the panel drawn by
	/// OnGUI.
	/// </summary>
	public virtual void getUserSaves()
	{
		mainMenuController menu = null;
		menu = (mainMenuController)GameObject.FindGameObjectWithTag("menuSetting").GetComponent(typeof(mainMenuController));
		
		Player player = menu.player;
		
		this.sqlClass = new sqlClass("arkanoid");
		userSaves = this.sqlClass.getUserSaves(player.getName());
		showSaves = true;
	}
	
	public virtual void showUserSaves()
	{
		// Name at the top
		GUI.Label(new Rect(Screen.width/2 - 60,120,120,30), "Load State", loadStyle);
		int index = 0;
		
		// Row fields used: 0 is the save id, 2 the score, 3 the level, 4 extra display text.
		// Buttons are spaced 60 px apart, starting at y = 180.
		foreach (object save in userSaves) {
			index++;
			IList row = (IList)save;
			if (GUI.Button(new Rect(120, 120 + (index * 60), Screen.width - 150 - 40,30), ("Level: " + row[3] + " Score: " + row[2] + " " + row[4]))) {
				loadLevel(("" + row[0]), UnityBuiltins.parseInt("" + row[3]), UnityBuiltins.parseInt("" + row[2]));
			}
		}
	}
	
	/// <summary>
	/// Marks the player as loading, clears current balls, and hands the saved rows to the Player so
	/// the reloaded scene's Start rebuilds them. The pauseGame toggle undoes the pause set when the
	/// panel opened, since Time.timeScale carries across scene loads.
	/// </summary>
	public virtual void loadLevel(string id, int level, int score)
	{
		this.sqlClass = new sqlClass("arkanoid");
		Array data = this.sqlClass.loadState(id);
		
		mainMenuController menu = null;
		menu = (mainMenuController)GameObject.FindGameObjectWithTag("menuSetting").GetComponent(typeof(mainMenuController));
		
		Player player = menu.player;
		player.setState("load");
		player.setScore(score);
		player.setLevel(level);
		
		Hashtable ballObject = null;
		ballObject = getBallObjects();
		Array removeBall = new Array();
		foreach (GameObject ball in ballObject.Keys) {
			removeBall.Add(ball);
		}
		for (int i = 0; (i < removeBall.length); i++) {
			
			object temp = removeBall[i];
			if (!(temp is GameObject)) temp = RuntimeServices.Coerce(temp, typeof(GameObject));
			GameObject ball = (GameObject)temp;
			player.removeBall(ball);
			UnityEngine.Object.Destroy(ball);
		}
		player.holdData(data);
		pauseGame();
		Application.LoadLevel(level);
	}
	
	/// <summary>
	/// Toggles between frozen (timeScale 0) and normal time.
	/// </summary>
	public virtual void pauseGame()
	{
		if (!(pause)) {
			Time.timeScale = 0;
			pause = true;
		}
		else {
			Time.timeScale = 1;
			pause = false;
		}
	}
}
