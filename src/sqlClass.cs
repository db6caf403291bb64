/*
 * Stores and reads an arcade game's players, high scores and saved game states in a local MySQL
 * server. createDataBase makes sure the arkanoid database exists, then chains into createTable,
 * which points the shared connectionString at that database, creates four tables and chains into
 * getData for the leaderboard. Every other method opens a fresh connection for each statement,
 * using the shared connectionString and overwriting the shared connection field. A save is written
 * as one usersaves row, one object row per stored scene object, and objectHolder rows linking
 * them, and loadState follows those links back. Most methods catch exceptions, log them, and
 * return null or nothing, but getUserSaves and loadState let exceptions escape.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MySql.Data.MySqlClient;
using MySql.Data.Types;
using Array = UnityScript.Lang.Array;

[System.Serializable]
public class sqlClass{
	/// <summary>
	/// Shared by every method; set by a constructor and overwritten by createTable, so after
	/// createTable every later call on this instance targets the database it was given.
	/// </summary>
	private string connectionString;
	/// <summary>
	/// Reassigned to a new connection at each step and closed and disposed before the next one is
	/// created.
	/// </summary>
	private MySqlConnection connection;

	public sqlClass(){
		// Names no database, which suits createDataBase because its only statement is CREATE
		// DATABASE with a fully given name.
		connectionString = "Server=localhost;UserID=root;Password=;Pooling=true";
	}
	/// <summary>
	/// The database argument is concatenated into the connection string through its string form.
	/// </summary>
	public sqlClass(object database){
		connectionString = "Server=localhost;UserID=root;Password=;Pooling=true" + ";Database=" + database;
	}
	
	/// <summary>
	/// Returns the leaderboard produced by createTable and getData, or null if any step throws.
	/// </summary>
	public virtual Array createDataBase() {

		try

		{
		connection = new MySqlConnection(connectionString);
		connection.Open();
		
		MySqlCommand command = null;
		//CREATE DATABASE
		command = new MySqlCommand("CREATE DATABASE IF NOT EXISTS `arkanoid`", connection);
		command.ExecuteNonQuery();
		
		// Closed here because createTable opens its own connection with a different connection
		// string.
		connection.Close();
		connection.Dispose();
		
		//CREATE TABLES
		Array databaseResult = createTable("arkanoid");
		
		return databaseResult;
		}catch(Exception e){
			Debug.Log(e.ToString());
			return null;
		}
	}
	
	public virtual Array createTable(object database){
		try
		{
		// Rewrites the shared connectionString, so the instance stays pointed at this database
		// afterwards.
		connectionString = "Server=localhost;UserID=root;Password=;Pooling=true" + ";Database=" + database;
		connection = new MySqlConnection(connectionString);
		connection.Open();
		
		MySqlCommand command = null;
		//DATABASE TABLE
		command = new MySqlCommand("CREATE TABLE IF NOT EXISTS `users` (id INT PRIMARY KEY AUTO_INCREMENT, username VARCHAR(100) UNIQUE, score INT)", connection);
		command.ExecuteNonQuery();
		
		// saveTime only updates itself on UPDATE, so saveState sets it explicitly with now() on
		// insert.
		command = new MySqlCommand("CREATE TABLE IF NOT EXISTS `usersaves` (id INT PRIMARY KEY AUTO_INCREMENT, username VARCHAR(100), score INT, level INT, saveTime TIMESTAMP ON UPDATE CURRENT_TIMESTAMP)", connection);
		command.ExecuteNonQuery();
		
		// The composite primary key stops the same save and object pair from being linked twice.
		command = new MySqlCommand("CREATE TABLE IF NOT EXISTS `objectHolder` (saveId INT, objectId INT, PRIMARY KEY(saveId, objectId))", connection);
		command.ExecuteNonQuery();
		
		command = new MySqlCommand("CREATE TABLE IF NOT EXISTS `object` (id INT PRIMARY KEY AUTO_INCREMENT, object TEXT, positionX FLOAT, positionY FLOAT)", connection);
		command.ExecuteNonQuery();
		
		connection.Close();
		connection.Dispose();
		
		// getData reads through the connectionString set above.
		Array databaseResult = getData();
		
		return databaseResult;
		}catch(Exception e){
			Debug.Log(e.ToString());
			return null;
		}
	}
	
	public virtual Array getData (){
		try
		{
		connection = new MySqlConnection(connectionString);
		connection.Open();
		// Top 40 players, highest score first.
		MySqlCommand command = new MySqlCommand("SELECT * FROM users ORDER BY score DESC LIMIT 40", connection);
		MySqlDataReader dataReader = command.ExecuteReader();
		Array retString = new Array();
		while (dataReader.Read()){
			// Each entry is a two-element Array of strings: username, then score.
			retString.Add(new Array(dataReader["username"].ToString(), dataReader["score"].ToString()));
		}
		
		connection.Close();
		connection.Dispose();
		
		return retString;
		}catch(Exception e){
			Debug.Log(e.ToString());
			return null;
		}
	}
	
	public virtual void addNewPlayer(object playername){
		try
		{
		connection = new MySqlConnection(connectionString);
		connection.Open();
		string selectUsers = "SELECT * FROM users WHERE username = ?playername";
		MySqlCommand command = new MySqlCommand(selectUsers, connection);
		command.Parameters.AddWithValue("?playername", playername);
		MySqlDataReader dataReader = command.ExecuteReader();
		Array retString = new Array();
		while (dataReader.Read()){
			retString.Add(new Array(dataReader["username"].ToString(),dataReader["score"].ToString()));
		}		
		connection.Close();
		connection.Dispose();
		
		// Inserts only when no row matched, so an existing player keeps their score; new players
		// start at 0.
		if(retString.length < 1)
		{
			connection = new MySqlConnection(connectionString);
			connection.Open();

			string insertStatement = "INSERT INTO users(username,score) VALUES (?playername,0)";
			command = new MySqlCommand(insertStatement, connection);
			command.Parameters.AddWithValue("?playername" ,playername);
			command.ExecuteNonQuery();
			connection.Close();
			connection.Dispose();
		}
		}catch(Exception e){
			Debug.Log(e.ToString());
		}
	}
	
	public virtual void storeHighScore(object username, object score){
		try
		{
		connection = new MySqlConnection(connectionString);
		connection.Open();
		string selectString = "SELECT score FROM users WHERE username = ?playername";
		MySqlCommand command = new MySqlCommand(selectString, connection);
		command.Parameters.AddWithValue("?playername", username);
		MySqlDataReader dataReader = command.ExecuteReader();
		// Stays 0 when no row matches, so any positive score triggers the update below; since
		// username is unique, at most one row is read.
		int playerscore = 0;
		while(dataReader.Read()){
			playerscore = UnityScript.Lang.UnityBuiltins.parseInt(dataReader["score"].ToString());
		}
		connection.Close();
		connection.Dispose();
		
		// Example: stored score 120 and score 150 gives 120 < 150, so the row is updated; with
		// score 100 it is left alone. UPDATE changes nothing for a name never added through
		// addNewPlayer.
		if(playerscore < Convert.ToDouble(score))
		{
			connection = new MySqlConnection(connectionString);
			connection.Open();
			
			string updateString = "UPDATE users SET score=?playerscore WHERE username=?playername";
			command = new MySqlCommand(updateString, connection);
			command.Parameters.AddWithValue("?playerscore", score);
			command.Parameters.AddWithValue("?playername", username);
			command.ExecuteNonQuery();
			
			connection.Close();
			connection.Dispose();
		}
		}catch(Exception e){
			Debug.Log(e.ToString());
		}
	}
	
	public virtual void saveState(object playerDetails, object objects){
		try
		{
		connection = new MySqlConnection(connectionString);
		connection.Open();
		string insertStateString = "INSERT INTO usersaves(username,score, level, saveTime) VALUES (?playername,?score, ?level, now())";
		MySqlCommand command = new MySqlCommand(insertStateString, connection);
		// playerDetails must be an indexable list holding name, score and level at positions 0, 1
		// and 2.
		command.Parameters.AddWithValue("?playername", ((IList)playerDetails)[0]);
		command.Parameters.AddWithValue("?score", ((IList)playerDetails)[1]);
		command.Parameters.AddWithValue("?level", ((IList)playerDetails)[2]);
		command.ExecuteNonQuery();
		// Auto-increment id of the usersaves row just inserted, used below as saveId for every
		// linked object.
		long saveId = command.LastInsertedId;
		connection.Close();
		connection.Dispose();
		
		
		//ADD CURRENT OBJECT SAVE
		foreach(GameObject gameObjects in (IEnumerable)objects){
		
			// Only active objects whose tag is not "Untagged" are stored, and the tag itself is
			// saved as the object's kind.
			if(gameObjects.activeInHierarchy == true && gameObjects.transform.tag != "Untagged")
			{
				connection = new MySqlConnection(connectionString);
				connection.Open();
				string insertObjectString = "INSERT INTO object(object,positionX, positionY) VALUES (?object,?x, ?y)";
				MySqlCommand command2 = new MySqlCommand(insertObjectString, connection);
				command2.Parameters.AddWithValue("?object", gameObjects.transform.tag);
				command2.Parameters.AddWithValue("?x", gameObjects.transform.position.x);
				command2.Parameters.AddWithValue("?y", gameObjects.transform.position.y);
				command2.ExecuteNonQuery();
				// Auto-increment id of the object row, linked to the save on the next connection.
				long objectId = command2.LastInsertedId;
				connection.Close();
				connection.Dispose();
				//HOLD THE OBJECTS IN SAVE FILES
				connection = new MySqlConnection(connectionString);
				connection.Open();
				string setObjectHolder = "INSERT INTO objectHolder(saveId,objectId) VALUES (?save,?object)";
				command = new MySqlCommand(setObjectHolder, connection);
				command.Parameters.AddWithValue("?save", saveId);
				command.Parameters.AddWithValue("?object", objectId);
				command.ExecuteNonQuery();
				connection.Close();
				connection.Dispose();
			}
		}
		}catch(Exception e){
			Debug.Log(e.ToString());
		}
	}
	
	public virtual Array getUserSaves(object username){
		connection = new MySqlConnection(connectionString);
		connection.Open();
		// Returns only the five most recent saves for this player.
		string selectUsers = "SELECT * FROM usersaves WHERE username = ?playername ORDER BY saveTime DESC LIMIT 5";
		MySqlCommand command = new MySqlCommand(selectUsers, connection);
		command.Parameters.AddWithValue("?playername", username);
		MySqlDataReader dataReader = command.ExecuteReader();
		
		//RETURN VARIABLE
		Array retString = new Array();
		while (dataReader.Read()){
			// Each entry is five strings: id, username, score, level and saveTime; the id is the
			// value loadState expects.
			retString.push(new Array(dataReader["id"].ToString(), dataReader["username"].ToString(), dataReader["score"].ToString()
			,dataReader["level"].ToString(), dataReader["saveTime"].ToString()));		
		}		
		connection.Close();
		connection.Dispose();
		return retString;
	}
	
	public virtual Array loadState(object id){
		connection = new MySqlConnection(connectionString);
		connection.Open();
		// Object ids are collected first and the reader's connection closed before querying each
		// object on its own connection.
		string selectSaveObjects = "SELECT objectId FROM objectHolder WHERE saveId = ?saveId";
		MySqlCommand command = new MySqlCommand(selectSaveObjects, connection);
		command.Parameters.AddWithValue("?saveId", id);
		MySqlDataReader dataReader = command.ExecuteReader();
		Array retString = new Array();
		while (dataReader.Read()){
			retString.push(dataReader["objectId"].ToString());
		}
		connection.Close();
		connection.Dispose();
		Array retObjects = new Array();
		// A save with no linked objects gives an empty Array.
		foreach(object arrayObjId in retString)
		{
			connection = new MySqlConnection(connectionString);
			connection.Open();
			string getObjectInSaveFile = "SELECT * FROM object WHERE id = ?objectId";
			MySqlCommand command2 = new MySqlCommand(getObjectInSaveFile, connection);
			command2.Parameters.AddWithValue("?objectId", arrayObjId);
			MySqlDataReader dataReader2 = command2.ExecuteReader();
			while (dataReader2.Read()){
				// Each entry is four strings: object id, tag, x position and y position.
				retObjects.push(new Array(dataReader2["id"].ToString(), dataReader2["object"].ToString(), dataReader2["positionX"].ToString(), dataReader2["positionY"].ToString()));	
			}
			connection.Close();
			connection.Dispose();
		}
		return retObjects;
	}
	public virtual void Main (){
	}
}
