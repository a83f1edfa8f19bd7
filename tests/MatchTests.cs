using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Each match mode as the start runs it, on a scene built by the start's own code. Matches with a
/// computer player run in real time, since the AI thread sleeps between its inputs; the others run
/// frames of a fixed step.
/// </summary>
public class MatchTests
{
	const float STEP = 1 / 32f;

	static ControllerScript Start(ControllerScript.GameType gameType, ControllerScript.Difficulty difficulty = ControllerScript.Difficulty.EASY)
	{
		File.Delete("PlayerPrefs.txt");
		ControllerScript.gameType = gameType;
		ControllerScript.difficulty = difficulty;
		return Game.BuildScene();
	}

	/// <summary>
	/// Runs frames for the given seconds or until done; false once the scripts left for the main menu.
	/// </summary>
	static bool Run(float seconds, Func<bool> done = null, bool realTime = false)
	{
		Stopwatch clock = Stopwatch.StartNew();
		for(float time = 0f; time < seconds && (done == null || !done()); )
		{
			float step = STEP;
			if(realTime)
			{
				Thread.Sleep(10);
				step = (float)clock.Elapsed.TotalSeconds - time;
			}
			time += step;
			if(!Game.Frame(step)) return false;
		}
		return true;
	}

	/// <summary>
	/// Holds the keys for one frame, then lets them go for one.
	/// </summary>
	static void Press(params KeyCode[] keys)
	{
		Input.keysDown.UnionWith(keys);
		Game.Frame(STEP);
		Input.keysDown.Clear();
		Game.Frame(STEP);
	}

	static void FillColumnWithBlackBalls(GameFieldScript field, int x, int rows)
	{
		for(int y = 0; y < rows; y++)
		{
			field.balls.Add(field.createBall(x, y, ColorMapper.blackBallID));
		}
	}

	static string Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	static string GameOverText(ControllerScript controller)
	{
		return controller.gameOverPanel.transform.FindChild("Label gameover").GetComponent<UILabel>().text;
	}

	static bool GameOverShown(ControllerScript controller)
	{
		return controller.gameOverPanel.gameObject.activeSelf;
	}

	[Fact]
	public void HumanPlaysAloneAndABallLeftInTheCriticalZoneEndsTheGame()
	{
		ControllerScript c = Start(ControllerScript.GameType.HUMAN);
		FillColumnWithBlackBalls(c.player1, GameFieldScript.startPosX, 10);
		Run(2.1f);
		Assert.Null(GameObject.Find("PlayerInfo 2"));
		Assert.False(c.player2.transform.parent.gameObject.activeSelf);
		Assert.Equal(260f, c.infoPanel.transform.localPosition.x);
		Assert.Equal(-260f, GameObject.Find("PlayerInfo 1").transform.localPosition.x);
		Assert.True(Run(10f, () => GameOverShown(c)));
		Assert.Equal("GAMEOVER", GameOverText(c));
		Assert.False(Run(10f));
	}

	[Fact]
	public void TwoPlayersShareTheKeyboardAndPointsSendBlackBallsAcross()
	{
		ControllerScript c = Start(ControllerScript.GameType.HUMANVSHUMAN);
		GameFieldScript one = c.player1, two = c.player2;
		one.balls.Add(one.createBall(0, 0, 2));
		one.balls.Add(one.createBall(1, 0, 2));
		one.ball1nexCol = one.ball2nexCol = 2;
		FillColumnWithBlackBalls(two, 3, 8);
		Run(2.6f);
		// Player 1 moves the pair left and drops it beside the two balls: a group of 4.
		Press(KeyCode.A);
		Press(KeyCode.Q);
		Run(1f);
		Assert.Empty(one.balls);
		Assert.Equal("Score: 400", one.scoreLabel.text);
		Assert.Equal(2, two.numBlackBallsToAdd);
		// Player 2: right; clockwise twice, to below then left; anticlockwise back to below.
		Press(KeyCode.L);
		Press(KeyCode.Z);
		Press(KeyCode.Z);
		Press(KeyCode.O);
		Assert.Equal(new Point(4, 11), two.ball1.getPosition());
		Assert.Equal(new Point(4, 10), two.ball2.getPosition());
		Press(KeyCode.U);
		Run(5f, () => two.state == GameFieldScript.State.FALLING);
		Assert.Equal(8 + 2, two.balls.Count(ball => ball.colorIndex == ColorMapper.blackBallID));
		// The next pair lands on the black column, in the critical zone.
		Press(KeyCode.U);
		Assert.True(Run(3f, () => GameOverShown(c)));
		Assert.Equal("PLAYER 1 WINS", GameOverText(c));
	}

	[Fact]
	public void TheComputerPlaysField2AtTheChosenDifficulty()
	{
		ControllerScript c = Start(ControllerScript.GameType.HUMANVSCPU, ControllerScript.Difficulty.MEDIUM);
		FillColumnWithBlackBalls(c.player1, GameFieldScript.startPosX, 7);
		Run(2.1f);
		Assert.Equal(200, c.player2.ai.behaviour.speedMilliSeconds);
		Assert.False(c.player2.ai.behaviour.punishIfBallsKilledInThisStep);
		Assert.Equal("Speed: MEDIUM", Label("zSpeedLabel"));
		Assert.Equal(0.5f, c.player1.newTimeUntilUpdate);
		Assert.Equal(0.5f, c.player2.newTimeUntilUpdate);
		// The human's second pair lands in the critical zone; the computer has placed one by then.
		Assert.True(Run(15f, () => GameOverShown(c), true));
		Assert.True(c.player2.balls.Count >= 2);
		Assert.Equal("YOU LOOSE", GameOverText(c));
		// A later difficulty starts from the defaults, not from what D2 left.
		c.player2.ai.behaviour.setDifficulty(AiBehaviour.Difficulty.D3);
		Assert.True(c.player2.ai.behaviour.punishIfBallsKilledInThisStep);
		Assert.False(c.player2.ai.behaviour.onlyOneRekStep);
	}

	[Fact]
	public void TheTutorialShowsEachDemonstrationAsItsTextSays()
	{
		ControllerScript c = Start(ControllerScript.GameType.TUTORIAL);
		GameFieldScript field = c.player1;
		GameObject ok = c.tutorialPanel.transform.FindChild("ButtonOk").gameObject;
		// At each OK, pressed with Q: the landed balls, the black ones among them, and the score.
		List<string> atEachOk = new List<string>();
		for(int frame = 0; frame < 20000 && Game.Frame(STEP); frame++)
		{
			Input.keysDown.Clear();
			// At 6.25 s the first demonstration moves the pair: a Q there must not drop it.
			if(frame == 200) Input.keysDown.Add(KeyCode.Q);
			if(!ok.activeInHierarchy) continue;
			atEachOk.Add(field.balls.Count + " " + field.balls.Count(ball => ball.colorIndex == ColorMapper.blackBallID) + " " + field.scoreLabel.text);
			Input.keysDown.Add(KeyCode.Q);
		}
		Assert.Equal("main_menu", Application.loadedLevelName);
		Assert.Equal(new[] {
			"0 0 Score: 0", "2 0 Score: 0", "4 0 Score: 0", "6 0 Score: 0",
			// four blocks removed
			"4 0 Score: 400", "0 0 Score: 400", "18 0 Score: 400", "18 0 Score: 400",
			// the chain reaction empties the field: 800 + 800 + 1200 + 1600
			"0 0 Score: 4800", "12 0 Score: 4800", "12 0 Score: 4800",
			// six black blocks stay; then a group takes the four beside it
			"18 6 Score: 4800", "18 6 Score: 4800", "14 2 Score: 5200", "14 2 Score: 5200" }, atEachOk);
	}

	[Fact]
	public void TheComputerDemoShowsGameOverAndLoadsTheGameAgain()
	{
		ControllerScript c = Start(ControllerScript.GameType.CPUVSCPU);
		FillColumnWithBlackBalls(c.player1, GameFieldScript.startPosX, 10);
		Assert.True(Run(10f, () => GameOverShown(c), true));
		Assert.Equal("", GameOverText(c));
		Assert.True(Run(7f));
		ControllerScript again = GameObject.Find("Controller").GetComponent<ControllerScript>();
		Assert.NotSame(c, again);
		Run(2.1f);
		Assert.NotNull(again.player1.ai);
		Assert.NotNull(again.player2.ai);
	}

	[Fact]
	public void TheClockCountsAndTheSpeedStepsEvery120SecondsUpToVeryHigh()
	{
		ControllerScript c = Start(ControllerScript.GameType.HUMANVSHUMAN);
		// Left from a long earlier match in the same session: the match starts at VERY LOW all the same.
		ControllerScript.speedCurrent = 5;
		// Both pairs spawn at 2.5 s and fall a row each 2 s.
		Run(2.5f + 2.5f * 2f);
		Assert.Equal("Speed: VERY LOW", Label("zSpeedLabel"));
		Assert.Equal(9, c.player1.ball1.getPosition().y);
		Assert.Equal(9, c.player2.ball1.getPosition().y);
		void Play(int seconds)
		{
			// The landed balls are cleared each second, so that neither field fills up.
			for(int second = 0; second < seconds; second++)
			{
				Run(1f);
				foreach(GameFieldScript field in new[] { c.player1, c.player2 })
				{
					field.balls.ForEach(ball => ball.destroy());
					field.balls.Clear();
				}
			}
		}
		Play(120);
		Assert.Equal("Speed: LOW", Label("zSpeedLabel"));
		Assert.Equal("Time: 2:08", Label("TimeLabel"));
		Play(360);
		Assert.Equal("Speed: VERY HIGH", Label("zSpeedLabel"));
		Assert.Equal(0.25f, c.player1.newTimeUntilUpdate);
		Assert.Equal(0.25f, c.player2.newTimeUntilUpdate);
		Play(120);
		Assert.Equal("Speed: VERY HIGH", Label("zSpeedLabel"));
		Assert.Equal("Time: 10:08", Label("TimeLabel"));
		Assert.Equal(0.25f, c.player1.newTimeUntilUpdate);
	}

	[Fact]
	public void EachSecondTakesDemoTimeAndNoneLeftEndsTheMatchAndTheNextStart()
	{
		// A new install: the tutorial spends demo time too, and waits at its first OK meanwhile.
		Start(ControllerScript.GameType.TUTORIAL);
		Run(10.5f);
		Assert.Equal(30 * 60 - 11, PlayerPrefs.GetInt("demoTimeLeft"));
		Assert.True(Run(30 * 60 - 12));
		Assert.False(Run(1f));
		Game.BuildScene();
		Assert.False(Game.Frame(STEP));
	}
}
