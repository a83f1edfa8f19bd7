// The start: plays the part of the Unity player. It builds the game scene in code, runs frames in real
// time, draws the scene as text in the terminal and takes the keys typed there as input.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Game
{
	static readonly List<UILabel> labels = new List<UILabel>();
	static ControllerScript controller;
	static GameObject buttonOk;

	/// <summary>
	/// Empties the scene and builds the game scene: the objects the scripts look up or are handed.
	/// </summary>
	public static ControllerScript BuildScene()
	{
		Application.Clear();
		labels.Clear();
		controller = new GameObject("Controller").AddComponent<ControllerScript>();
		controller.infoPanel = Child("InfoPanel", null);
		Label("zSpeedLabel", controller.infoPanel);
		Label("TimeLabel", controller.infoPanel);
		controller.tutorialPanel = Child("UITutorial", null);
		Label("Label", controller.tutorialPanel);
		buttonOk = Child("ButtonOk", controller.tutorialPanel);
		controller.tutorialPanel.SetActive(false);
		controller.gameOverPanel = Child("GameOverPanel", null).AddComponent<UIPanel>();
		Label("Label gameover", controller.gameOverPanel.gameObject);
		controller.gameOverPanel.gameObject.SetActive(false);
		controller.player1 = Field(1);
		controller.player2 = Field(2);
		return controller;
	}

	static GameFieldScript Field(int playerID)
	{
		GameFieldScript field = Child("GameField", Child("Field " + playerID, null)).AddComponent<GameFieldScript>();
		field.playerID = playerID;
		field.controller = controller;
		field.scoreLabel = Label("Score", Child("PlayerInfo " + playerID, null));
		field.scoreLabel.text = "Score: 0";
		return field;
	}

	static GameObject Child(string name, GameObject parent)
	{
		GameObject child = new GameObject(name);
		if(parent != null) child.transform.parent = parent.transform;
		return child;
	}

	static UILabel Label(string name, GameObject parent)
	{
		UILabel label = Child(name, parent).AddComponent<UILabel>();
		labels.Add(label);
		return label;
	}

	/// <summary>
	/// Runs one frame and loads the level the scripts asked for: "game" builds the scene again.
	/// False once they leave for "main_menu".
	/// </summary>
	public static bool Frame(float deltaTime)
	{
		Application.RunFrame(deltaTime);
		if(Application.loadedLevelName == "game") BuildScene();
		return Application.loadedLevelName != "main_menu";
	}

	/// <summary>
	/// The labels shown, then the visible fields with the falling pair (colours 0 to 4, black #) and
	/// the next colours.
	/// </summary>
	static string Draw()
	{
		StringBuilder text = new StringBuilder();
		foreach(UILabel label in labels.Where(l => l.gameObject.activeInHierarchy && !string.IsNullOrEmpty(l.text)))
		{
			text.AppendLine(label.transform.parent.gameObject.name + ": " + label.text);
		}
		if(buttonOk.activeInHierarchy) text.AppendLine("[ OK: Q ]");
		GameFieldScript[] fields = { controller.player1, controller.player2 };
		fields = fields.Where(f => f.gameObject.activeInHierarchy).ToArray();
		for(int y = fields[0].size.y - 1; y >= 0; y--)
		{
			foreach(GameFieldScript field in fields)
			{
				List<BallScript> shown = new List<BallScript>(field.balls);
				if(field.state == GameFieldScript.State.FALLING) shown.AddRange(new[] { field.ball1, field.ball2 });
				text.Append('|');
				for(int x = 0; x < field.size.x; x++)
				{
					BallScript ball = shown.Find(b => b.getPosition().x == x && b.getPosition().y == y);
					if(ball == null) text.Append(" .");
					else if(ball.colorIndex == ColorMapper.blackBallID) text.Append(" #");
					else text.Append(" \x1b[" + (91 + ball.colorIndex) + "m" + ball.colorIndex + "\x1b[0m");
				}
				text.Append(" |      ");
			}
			text.AppendLine();
		}
		foreach(GameFieldScript field in fields)
		{
			text.Append("next: " + field.ball1nexCol + " " + field.ball2nexCol + "          ");
		}
		return text.AppendLine().ToString();
	}

	/// <summary>
	/// Arguments: MODE [DIFFICULTY], as ControllerScript names them; none runs CPU vs CPU.
	/// </summary>
	static void Main(string[] args)
	{
		if(args.Length > 0) ControllerScript.gameType = Enum.Parse<ControllerScript.GameType>(args[0], true);
		if(args.Length > 1) ControllerScript.difficulty = Enum.Parse<ControllerScript.Difficulty>(args[1], true);
		TextWriter screen = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		BuildScene();
		Stopwatch clock = Stopwatch.StartNew();
		float lastFrame = 0f;
		string shown = null;
		while(true)
		{
			while(!Console.IsInputRedirected && Console.KeyAvailable)
			{
				char key = char.ToUpper(Console.ReadKey(true).KeyChar);
				if(key >= 'A' && key <= 'Z') Input.keysDown.Add((KeyCode)(key - 'A'));
			}
			float now = (float)clock.Elapsed.TotalSeconds;
			bool running = Frame(now - lastFrame);
			lastFrame = now;
			Input.keysDown.Clear();
			if(!running) break;
			string text = Draw() + string.Join("\n", log.ToString().Split('\n').TakeLast(4));
			if(text != shown) screen.Write("\x1b[H\x1b[J" + text);
			shown = text;
			Thread.Sleep(15);
		}
		screen.WriteLine("\nmain_menu");
	}
}
