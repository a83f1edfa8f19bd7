/*
 * Runs one match scene: it starts the music and InControl input, then after two seconds sets up
 * the two GameFieldScript boards for the chosen GameType, with AI, a start speed and hidden panels
 * as that mode needs. A timer that fires every second advances the clock label and raises the
 * shared speed every 120 seconds. updateSpeedLabel turns speedCurrent into a drop interval for
 * both boards. When a board reports game over, the other board is halted, a result message is
 * shown, and the next scene is loaded; the tutorial mode instead runs a scripted coroutine that
 * drives player1 through flags and waits for button presses.
 */
using UnityEngine;
using System.Collections;
using InControl;

public class ControllerScript : MonoBehaviour 
{
	/// <summary>
	/// Chosen before this scene loads; only read in InitGame for HUMANVSCPU, where it picks
	/// player2's AI difficulty, speed and start speed.
	/// </summary>
	public enum Difficulty
	{
		EASY,
		MEDIUM,
		HARD
	}
	[HideInInspector]
	public static Difficulty difficulty;

	public enum GameType
	{
		HUMAN,
		HUMANVSHUMAN,
		HUMANVSCPU,
		TUTORIAL,
		CPUVSCPU
	}
	
	/// <summary>
	/// Static, so the value carries over between scene loads and is read by Start, InitGame,
	/// IsGameOver, handleGameOver and updateEverySecond.
	/// </summary>
	public static GameType gameType = GameType.CPUVSCPU;

	public GameObject infoPanel;
	public GameObject tutorialPanel;
	public UIPanel gameOverPanel;

	UILabel speedLabel;
	UILabel timeLabel;
	int time = 0;
	/// <summary>
	/// Speed index from 0 to 4 used by updateSpeedLabel. updateSpeed keeps raising it past 4, but
	/// values of 5 or more are never passed on to the boards.
	/// </summary>
	[HideInInspector]
	public static int speedCurrent;
	/// <summary>
	/// Counts timer ticks, in seconds, since the last speed step; updateSpeed resets it at 120.
	/// </summary>
	int timeSinceSpeedChange = 0;

	public GameFieldScript player1;
	public GameFieldScript player2;

	// Use this for initialization
	void Start () 
	{
		if(gameType == GameType.TUTORIAL)
		{
			MasterAudio.TriggerPlaylistClip("yin & yang");
		}
		else
		{
			MasterAudio.TriggerPlaylistClip("DST-FightKlub");
		}
		// Two emulated gamepads are attached only when InControl finds no real device, so both
		// boards always have an input source.
		InputManager.Setup();
													 
		// Manual Device Setup
		if (InputManager.Devices.Count == 0)
		{
	        InputManager.AttachDevice ( new UnityInputDevice( new GamepadEmu1() ) );	   
	        InputManager.AttachDevice ( new UnityInputDevice( new GamepadEmu2() ) );
	    }  

		// These objects must exist in the scene, or GetComponent is called on null and Start
		// throws before the timers below are scheduled.
		speedLabel = GameObject.Find("zSpeedLabel").GetComponent<UILabel>();
		timeLabel = GameObject.Find("TimeLabel").GetComponent<UILabel>(); 

		// The clock starts right away, so the two seconds before InitGame already count on the
		// time label. The first tick at 0 seconds shows "Time: 0:01".
		InvokeRepeating("updateEverySecond", 0f, 1f);
		Invoke("InitGame", 2f);
	}

	void Update()
	{
		// InControl only refreshes device state here. The WasPressed checks in the tutorial
		// coroutine rely on this running once per frame.
		InputManager.Update ();
	}

	//start

	void InitGame()
	{
		// Each case sets speedCurrent before the updateSpeedLabel call below, which turns it into
		// the boards' drop interval. For example, MEDIUM against the CPU gives 2, which is a 0.5 s
		// interval.
		switch(gameType)
		{
		case GameType.HUMAN:
		
			GameObject.Find("PlayerInfo 2").SetActive(false);
			player2.transform.parent.gameObject.SetActive(false);
			Vector3 position = infoPanel.transform.localPosition;
			position.x = 260;
			infoPanel.transform.localPosition = position;
			position = GameObject.Find("PlayerInfo 1").transform.localPosition;
			position.x = -260;
			GameObject.Find("PlayerInfo 1").transform.localPosition = position;
			speedCurrent = 0;
			player1.switchState(GameFieldScript.State.NEWBALLS, 0.5f);
			
			break;

		case GameType.HUMANVSCPU:

			// addAi must come first, because the difficulty switch below reaches through
			// player2.ai.behaviour.
			player2.addAi();
			switch(difficulty)
			{
				case Difficulty.EASY:
				{
					player2.ai.behaviour.setDifficulty(AiBehaviour.Difficulty.D1);
					player2.ai.behaviour.setSpeed(AiBehaviour.Speed.LOW);
					speedCurrent = 0;
					break;
				}
				case Difficulty.MEDIUM:
				{
					player2.ai.behaviour.setDifficulty(AiBehaviour.Difficulty.D2);
					player2.ai.behaviour.setSpeed(AiBehaviour.Speed.MEDIUM);
					speedCurrent = 2;
					break;
				}
				case Difficulty.HARD:
				{
					player2.ai.behaviour.setDifficulty(AiBehaviour.Difficulty.D3);
					player2.ai.behaviour.setSpeed(AiBehaviour.Speed.HIGH);
					speedCurrent = 4;
					break;
				}
			}

			player1.switchState(GameFieldScript.State.NEWBALLS, 0.5f);
			player2.switchState(GameFieldScript.State.NEWBALLS, 0.5f);

			break;

		case GameType.TUTORIAL:
			
			GameObject.Find("PlayerInfo 2").SetActive(false);
			infoPanel.SetActive(false);
			tutorialPanel.SetActive(true);
			player1.isTutorial = true;
			player2.transform.parent.gameObject.SetActive(false);
			speedCurrent = 1;

			StartCoroutine("tutorial");

			break;

		case GameType.HUMANVSHUMAN:
			
			// Both boards are started together with the same 0.5 s delay, so neither human gets a
			// head start.
			speedCurrent = 0;
			player1.switchState(GameFieldScript.State.NEWBALLS, 0.5f);
			player2.switchState(GameFieldScript.State.NEWBALLS, 0.5f);
			
			break;

		case GameType.CPUVSCPU:

			speedCurrent = 3;

			player1.addAi();
			player1.ai.behaviour.setSpeed(AiBehaviour.Speed.LOW);
			player1.ai.behaviour.setDifficulty(AiBehaviour.Difficulty.D1);
			player2.addAi();
			player2.ai.behaviour.setSpeed(AiBehaviour.Speed.LOW);
			player2.ai.behaviour.setDifficulty(AiBehaviour.Difficulty.D1);
			player1.switchState(GameFieldScript.State.NEWBALLS, 0.5f);
			player2.switchState(GameFieldScript.State.NEWBALLS, 0.5f);

			break;
		}
		// This runs after every case, including TUTORIAL, so both boards get an interval even when
		// player2's parent is hidden.
		updateSpeedLabel();
	}

	//interaction

	public void IsGameOver(int playerID)
	{
		// playerID is the board that lost: 1 means player1's board filled up, and any other value
		// is treated as player2.
		Debug.Log("Player " + playerID + " is gameover.");

		MasterAudio.PlaySound3DAtTransform("gameover",transform);		
		MasterAudio.StopPlaylist();		
	
		// In two-board modes the surviving board is put into WAITING_FOR_ORDER after 0.1 s, so it
		// stops spawning pieces while the message shows.
		if(gameType == GameType.HUMANVSHUMAN 
		|| gameType == GameType.HUMANVSCPU
		|| gameType == GameType.CPUVSCPU)
		{
			if(playerID == 1)
			{
				player2.switchState(GameFieldScript.State.WAITING_FOR_ORDER, 0.1f);
			}
			else
			{
				player1.switchState(GameFieldScript.State.WAITING_FOR_ORDER, 0.1f);
			}
		}

		// CPUVSCPU and TUTORIAL match no case below, so they reach handleGameOver with an empty
		// message.
		string message = string.Empty;

		switch(gameType)
		{
		case GameType.HUMAN:
			message += "GAMEOVER";
			break;

		case GameType.HUMANVSCPU:
			if(playerID == 1)
			{
				message += "YOU LOOSE";
			}
			else
			{
				message += "YOU WIN";
			}
			break;

		case GameType.HUMANVSHUMAN:
			if(playerID == 1)
			{
				message += "PLAYER 2 WINS";
			}
			else
			{
				message += "PLAYER 1 WINS";
			}
			break;
		}
		StartCoroutine(handleGameOver(message));
	}

	IEnumerator handleGameOver(string message)
	{
		// The 1 s pause lets the game-over sound play before the panel covers the boards. The
		// panel then stays for 6 s before the scene changes.
		yield return new WaitForSeconds(1f);
		NGUITools.SetActive(gameOverPanel.gameObject, true);
		gameOverPanel.gameObject.transform.FindChild("Label gameover").GetComponent<UILabel>().text = message;	

		yield return new WaitForSeconds(6f);
		// CPUVSCPU requests a reload of the "game" scene, so demo matches follow one another.
		if(gameType == GameType.CPUVSCPU)
		{
			Application.LoadLevel("game");
			yield return null;
		}
		Application.LoadLevel("main_menu");
		yield return null;
	}

	void updateEverySecond()
	{
		// This runs on every tick in every mode, including the tutorial, before the early return
		// below.
		MainMenuLicenseHandler.DecreaseDemoTimeByOneSecond();

		// The tutorial has no clock and no speed-up: time and speedCurrent are left as InitGame
		// set them.
		if (gameType == GameType.TUTORIAL) 
		{
			return;
		}

		time++;
		string timeText = "Time: ";
		// The time is split into minutes and seconds with zero-padded seconds. For example, time =
		// 125 gives minutes = 2 and seconds = 5, which shows "Time: 2:05".
		int minutes = time / 60;
		int seconds = time - (60 * minutes);
		timeText += minutes + ":";
		if(seconds < 10) timeText += "0";
		timeText += seconds;
		timeLabel.text = timeText;

		updateSpeed();
	}

	void updateSpeed()
	{
		// Called once per second, so a step happens every 120 seconds. For example, HUMANVSHUMAN
		// starts at 0 and reaches 4 (VERY HIGH) after 480 seconds.
		timeSinceSpeedChange++;
		if(timeSinceSpeedChange < 120) return;

		timeSinceSpeedChange = 0;
		speedCurrent++;
		// From the fifth step on, speedCurrent still rises but the label and intervals stay at the
		// VERY HIGH values of 0.25 s.
		if(speedCurrent >= 5) return;
		updateSpeedLabel();
	}

	void updateSpeedLabel()
	{
		// The text is reset to the prefix first. A value outside 0–4 leaves it as "Speed: " and
		// does not change the boards' intervals.
		speedLabel.text = "Speed: ";
		switch(speedCurrent)
		{
		case 0:
			speedLabel.text += "VERY LOW";
			player1.newTimeUntilUpdate = 2f;
			player2.newTimeUntilUpdate = 2f;
			break;
		case 1:
			speedLabel.text += "LOW";
			player1.newTimeUntilUpdate = 1f;
			player2.newTimeUntilUpdate = 1f;
			break;
		case 2:
			speedLabel.text += "MEDIUM";
			player1.newTimeUntilUpdate = 0.5f;
			player2.newTimeUntilUpdate = 0.5f;
			break;
		case 3:
			speedLabel.text += "HIGH";
			player1.newTimeUntilUpdate = 0.35f;
			player2.newTimeUntilUpdate = 0.35f;
			break;
		case 4:
			speedLabel.text += "VERY HIGH";
			player1.newTimeUntilUpdate = 0.25f;
			player2.newTimeUntilUpdate = 0.25f;
			break;
		}
	}

	IEnumerator tutorial()
	{
		// This assumes InitGame has activated tutorialPanel, since GameObject.Find only finds
		// active objects named "UITutorial".
		UILabel label = GameObject.Find("UITutorial").transform.FindChild("Label").GetComponent<UILabel>();
		label.text = "Welcome to this tutorial!";
		GameObject buttonOk = GameObject.Find("UITutorial").transform.FindChild("ButtonOk").gameObject;

		// The script repeats one pattern: poll Action1.WasPressed once per frame, then hide the OK
		// button and move on. Each press is consumed by a single check.
		while(!InputManager.ActiveDevice.Action1.WasPressed)
		{
			yield return new WaitForEndOfFrame();
		}
		buttonOk.SetActive(false);
		// Before each NEWBALLS switch in the tutorial, ball1nexCol and ball2nexCol are set to
		// fixed values, so the scripted moves below act on a known pair.
		player1.ball1nexCol = 0;
		player1.ball2nexCol = 0;
		player1.switchState(GameFieldScript.State.NEWBALLS, 0.5f);
		label.text = "Let's start!";

		yield return new WaitForSeconds(1.5f);
		label.text += "\n\nAs you can see, two blocks with a specific color are falling down.";

		yield return new WaitForSeconds(2.5f);
		label.text += "\n\nYou can move them to the left...";
		// The flag is set again every second until the pair's x position reaches the target, so
		// each flag stands for one step that the board picks up.
		while(player1.ball1.getPosition().x > 0)
		{
			player1.aiLeft = true;
			yield return new WaitForSeconds(1f);
		}
		
		label.text += "\n\n... or you can move them to the right...";
		while(player1.ball1.getPosition().x < 3)
		{
			player1.aiRight = true;
			yield return new WaitForSeconds(1f);
		}
		
		label.text += "\n\n... by using the left thumbstick or the D-Pad.";

		// WAITING_FOR_ORDER marks that the current pair has landed and the board is idle, so the
		// next lesson starts only after the field has settled.
		while(player1.state != GameFieldScript.State.WAITING_FOR_ORDER)
		{
			yield return new WaitForEndOfFrame();
		}
		buttonOk.SetActive(true);
		while(!InputManager.ActiveDevice.Action1.WasPressed)
		{
			yield return new WaitForEndOfFrame();
		}
		buttonOk.SetActive(false);
		
		player1.ball1nexCol = 1;
		player1.ball2nexCol = 0;
		player1.switchState(GameFieldScript.State.NEWBALLS, 0.5f);

		label.text = "You can rotate the blocks clockwise by pressing the U button on your gamepad.";

		yield return new WaitForSeconds(1.5f);
		// Six turns one second apart. The pair is still falling at the tutorial's speed 1, which
		// is a 1 s interval.
		for(int i = 0; i < 6; i++)
		{
			player1.aiTurn = true;
			yield return new WaitForSeconds(1f);
		}

		label.text += "\n\nOr you can rotate the blocks anticlockwise by pressing the A button.";

		while(player1.state != GameFieldScript.State.WAITING_FOR_ORDER)
		{
			yield return new WaitForEndOfFrame();
		}
		buttonOk.SetActive(true);
		while(!InputManager.ActiveDevice.Action1.WasPressed)
		{
			yield return new WaitForEndOfFrame();
		}
		buttonOk.SetActive(false);

		player1.ball1nexCol = 3;
		player1.ball2nexCol = 2;
		label.text = "Press the O button to let the blocks fall immediately.";
		player1.switchState(GameFieldScript.State.NEWBALLS, 0.5f);
		yield return new WaitForSeconds(3.5f);

		// Sets a drop request once, then waits for the board to go idle.
		player1.aiDown = true;

		while(player1.state != GameFieldScript.State.WAITING_FOR_ORDER)
		{
			yield return new WaitForEndOfFrame();
		}
		buttonOk.SetActive(true);
		while(!InputManager.ActiveDevice.Action1.WasPressed)
		{
			yield return new WaitForEndOfFrame();
		}
		buttonOk.SetActive(false);

		player1.ball1nexCol = 0;
		player1.ball2nexCol = 2;
		label.text = "Your goal is to connect 4 blocks with the same color...";
		player1.switchState(GameFieldScript.State.NEWBALLS, 0.5f);
		yield return new WaitForSeconds(2.5f);

		for(int i = 0; i < 3; i++)
		{
			player1.aiTurn = true;
			yield return new WaitForSeconds(1f);
		}
		while(player1.ball1.getPosition().x > 1)
		{
			player1.aiLeft = true;
			yield return new WaitForSeconds(1f);
		}
		player1.aiDown = true;	

		while(player1.state != GameFieldScript.State.WAITING_FOR_ORDER)
		{
			yield return new WaitForEndOfFrame();
		}

		label.text += "\n\n... then these blocks will be removed.";
		yield return new WaitForSeconds(2.5f);
		label.text += "\n\nAnd you get some score!";
		buttonOk.SetActive(true);
		while(!InputManager.ActiveDevice.Action1.WasPressed)
		{
			yield return new WaitForEndOfFrame();
		}
		buttonOk.SetActive(false);

		label.text = "Now let's move on to something important.";

		// The loop runs backwards so that removing index i does not shift entries not yet visited.
		// Each ball's destroy is called before it leaves the list.
		for(int i = player1.balls.Count-1; i >= 0; i--) 
		{
			player1.balls[i].destroy();
			player1.balls.Remove(player1.balls[i]);
		}
		
		yield return new WaitForSeconds(2f);
		buttonOk.SetActive(true);
		while(!InputManager.ActiveDevice.Action1.WasPressed)
		{
			yield return new WaitForEndOfFrame();
		}
		buttonOk.SetActive(false);
		
		player1.ball1nexCol = 3;
		player1.ball2nexCol = 3;
		label.text = "Let me add a few blocks... ";
		yield return new WaitForSeconds(2f);

		// The createBall results are added straight to player1.balls, building a fixed layout.
		// Each loop uses one constant second and third argument for i = 0 to 2, and a few single
		// calls finish it.
		for(int i = 0; i < 3; i++)
		{
			player1.balls.Add(player1.createBall(i, 0, 0));
		}
		for(int i = 0; i < 3; i++)
		{
			player1.balls.Add(player1.createBall(i, 1, 1));
		}
		for(int i = 0; i < 3; i++)
		{
			player1.balls.Add(player1.createBall(i, 2, 2));
		}
		for(int i = 0; i < 3; i++)
		{
			player1.balls.Add(player1.createBall(i, 3, 3));
		}
		player1.balls.Add(player1.createBall(0, 4, 2));
		player1.balls.Add(player1.createBall(1, 4, 1));
		player1.balls.Add(player1.createBall(2, 4, 0));
		player1.balls.Add(player1.createBall(3, 0, 3));
		player1.balls.Add(player1.createBall(3, 1, 3));
		player1.balls.Add(player1.createBall(3, 2, 3));

		yield return new WaitForSeconds(2f);
		label.text += "good.";
		yield return new WaitForSeconds(2f);
		label.text += "\n\nIf you connect 4 blocks of the same color, they will be removed. Then all other blocks which where lying on the top of one of the removed blocks are falling down. After falling down, these blocks can also be removed if connected to 4 other blocks of the same color.";

		yield return new WaitForSeconds(8f);
		label.text += "\n\nThis way, you can create a so called CHAIN REACTION!";
		buttonOk.SetActive(true);
		while(!InputManager.ActiveDevice.Action1.WasPressed)
		{
			yield return new WaitForEndOfFrame();
		}
		buttonOk.SetActive(false);
		label.text = "Let's have a look at an example of a chain reaction. Watch closely what happens now!";
		yield return new WaitForSeconds(1f);
		
		buttonOk.SetActive(true);
		while(!InputManager.ActiveDevice.Action1.WasPressed)
		{
			yield return new WaitForEndOfFrame();
		}
		buttonOk.SetActive(false);

		player1.switchState(GameFieldScript.State.NEWBALLS, 0.5f);
		yield return new WaitForSeconds(2.5f);
		player1.aiTurn = true;
		
		while(player1.state != GameFieldScript.State.WAITING_FOR_ORDER)
		{
			yield return new WaitForEndOfFrame();
		}

		label.text += "\n\nChain reactions give you a score multiplier. You can earn MUCH more score by creating chain reactions. So use it to your advantage.";
		
		buttonOk.SetActive(true);
		while(!InputManager.ActiveDevice.Action1.WasPressed)
		{
			yield return new WaitForEndOfFrame();
		}
		buttonOk.SetActive(false);

		label.text = "Now to the last part of this tutorial. Let me add again a few blocks...";
		yield return new WaitForSeconds(2f);

		// The third argument cycles: i%4 gives 0,1,2,3,0,1 for i = 0 to 5, and (i+2)%5 gives
		// 2,3,4,0,1,2.
		for(int i = 0; i < 6; i++)
		{
			player1.balls.Add(player1.createBall(i, 0, i%4));
		}
		for(int i = 0; i < 6; i++)
		{
			player1.balls.Add(player1.createBall(i, 1, (i+2)%5));
		}
		// Six black blocks are queued here; they only show up with the NEWBALLS switch after the
		// next two button presses.
		player1.numBlackBallsToAdd = 6;
		yield return new WaitForSeconds(2f);
		label.text += "good.";
		yield return new WaitForSeconds(1f);
		label.text += "\n\nWe are now going to talk about BLACK BLOCKS.";
		yield return new WaitForSeconds(2f); 
		label.text += "\n\nBlack blocks only occur if you are playing against an opponent. If your opponent gains a lot of score, he is going to attack you by creating black blocks which will fall down at your playing field. The higher the score, the more black blocks will be created.";
		buttonOk.SetActive(true);
		while(!InputManager.ActiveDevice.Action1.WasPressed)
		{
			yield return new WaitForEndOfFrame();
		}
		buttonOk.SetActive(false);

		label.text = "Now let's see how such an attack looks like...";
		yield return new WaitForSeconds(1f);
		
		buttonOk.SetActive(true);
		while(!InputManager.ActiveDevice.Action1.WasPressed)
		{
			yield return new WaitForEndOfFrame();
		}
		buttonOk.SetActive(false);

		// No preset values are set before this switch, so the pair reuses the last values, 3 and
		// 3.
		player1.switchState(GameFieldScript.State.NEWBALLS, 0.5f);

		while(player1.state != GameFieldScript.State.WAITING_FOR_ORDER)
		{
			yield return new WaitForEndOfFrame();
		}		

		label.text += "\n\nBOOM! Here we go.";
		yield return new WaitForSeconds(1f);
		label.text += "\n\nAs you can see, even if 4 or more black blocks are connected, they will not be removed!";
		buttonOk.SetActive(true);
		while(!InputManager.ActiveDevice.Action1.WasPressed)
		{
			yield return new WaitForEndOfFrame();
		}
		buttonOk.SetActive(false);
	
		yield return new WaitForSeconds(1f);
		label.text += "\n\nThe only way to remove them, is by connecting 4 or more blocks of normal colors next to them. All black blocks which are connected to them will be removed as well.";
		yield return new WaitForSeconds(1f);
		label.text += "\n\nLet's see this in action...";
		buttonOk.SetActive(true);
		while(!InputManager.ActiveDevice.Action1.WasPressed)
		{
			yield return new WaitForEndOfFrame();
		}
		buttonOk.SetActive(false);

		player1.ball1nexCol = 0;
		player1.ball2nexCol = 0;
		player1.switchState(GameFieldScript.State.NEWBALLS, 0.5f);
		yield return new WaitForSeconds(2f);
		while(player1.ball1.getPosition().x > 0)
		{
			player1.aiLeft = true;
			yield return new WaitForSeconds(1f);
		}
		player1.aiDown = true;
		while(player1.state != GameFieldScript.State.WAITING_FOR_ORDER)
		{
			yield return new WaitForEndOfFrame();
		}		
		player1.ball1nexCol = 0;
		player1.ball2nexCol = 0;
		player1.switchState(GameFieldScript.State.NEWBALLS, 0.5f);
		yield return new WaitForSeconds(2f);
		// The second pair is moved only until x ≤ 2, so it lands next to the first one instead of
		// on it.
		while(player1.ball1.getPosition().x > 2)
		{
			player1.aiLeft = true;
			yield return new WaitForSeconds(1f);
		}
		player1.aiDown = true;
		while(player1.state != GameFieldScript.State.WAITING_FOR_ORDER)
		{
			yield return new WaitForEndOfFrame();
		}
		label.text += " BOOM! It's that easy.";
		buttonOk.SetActive(true);
		while(!InputManager.ActiveDevice.Action1.WasPressed)
		{
			yield return new WaitForEndOfFrame();
		}
		buttonOk.SetActive(false);

		label.text = "This is the end of this tutorial. Remeber to create chain reactions! And now go and kick some asses, have fun!";
		yield return new WaitForEndOfFrame();
		buttonOk.SetActive(true);
		while(!InputManager.ActiveDevice.Action1.WasPressed)
		{
			yield return new WaitForEndOfFrame();
		}

		// Only here does the tutorial leave the scene. The game-over path in IsGameOver is only
		// reached if the board reports a loss.
		Application.LoadLevel("main_menu");
	}
}
