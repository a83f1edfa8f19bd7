using UnityEngine;
using System.Collections.Generic;
using InControl;

/// <summary>
/// One player's field. NEWBALLS spawns the pair, or drops the pending black balls instead; FALLING
/// steers the pair from the player's device or the ai flags until it lands; SETTLING lets the balls
/// fall and removes the groups in short steps, and at its end the turn's points send black balls to
/// the other field.
/// </summary>
public class GameFieldScript : MonoBehaviour
{
	public enum State
	{
		WAITING_FOR_ORDER,
		NEWBALLS,
		FALLING,
		SETTLING,
		GAMEOVER
	}

	/// <summary>
	/// The pair spawns in this column and the one to its right, in the top row.
	/// </summary>
	public static int startPosX = 3;

	/// <summary>
	/// Seconds between the steps after a landing: one row of falling, or one removal.
	/// </summary>
	const float SETTLE_STEP = 0.15f;

	public Point size = new Point(6, 12);
	public int playerID;
	public ControllerScript controller;
	public UILabel scoreLabel;

	[HideInInspector]
	public State state = State.WAITING_FOR_ORDER;
	/// <summary>
	/// Landed balls only: the falling pair joins them when it lands.
	/// </summary>
	[HideInInspector]
	public List<BallScript> balls = new List<BallScript>();
	[HideInInspector]
	public BallScript ball1;
	[HideInInspector]
	public BallScript ball2;
	[HideInInspector]
	public int ball1nexCol = ColorMapper.getRandomIndex();
	[HideInInspector]
	public int ball2nexCol = ColorMapper.getRandomIndex();
	[HideInInspector]
	public AI ai;
	/// <summary>
	/// Steering requests from the AI thread and the tutorial, taken on the next frame.
	/// </summary>
	[HideInInspector]
	public bool aiTurn, aiLeft, aiRight, aiDown;
	[HideInInspector]
	public bool isTutorial;
	/// <summary>
	/// Seconds between two rows of the pair's fall.
	/// </summary>
	[HideInInspector]
	public float newTimeUntilUpdate = 1f;
	[HideInInspector]
	public int numBlackBallsToAdd;

	float timeOfNextStep;
	int score;
	int pointsThisTurn;
	int chainStep;

	void Start()
	{
		// The critical-zone check runs on AIworkingPool, which a field without an AI sizes too.
		AIworkingPool.init(size.x, size.y);
	}

	public void addAi()
	{
		ai = gameObject.AddComponent<AI>();
		ai.setField(this);
	}

	/// <summary>
	/// The state changes at once; its step runs after delay seconds.
	/// </summary>
	public void switchState(State newState, float delay)
	{
		state = newState;
		timeOfNextStep = Time.time + delay;
	}

	public BallScript createBall(int x, int y, int colorIndex)
	{
		GameObject go = new GameObject("Ball");
		go.transform.parent = transform;
		BallScript ball = go.AddComponent<BallScript>();
		ball.colorIndex = colorIndex;
		ball.setPosition(new Point(x, y));
		return ball;
	}

	void Update()
	{
		bool left = aiLeft, right = aiRight, turn = aiTurn, down = aiDown, turnBack = false;
		aiLeft = aiRight = aiTurn = aiDown = false;
		// The tutorial steers its pair itself, with the ai flags.
		if(ai == null && !isTutorial)
		{
			InputDevice device = InputManager.Devices[playerID - 1];
			left |= device.LeftStickX.WasPressed && device.LeftStickX.Value < 0;
			right |= device.LeftStickX.WasPressed && device.LeftStickX.Value > 0;
			turn |= device.Action3.WasPressed;
			turnBack = device.Action2.WasPressed;
			down |= device.Action1.WasPressed;
		}

		if(state == State.FALLING)
		{
			if(left) movePair(-1, 0);
			if(right) movePair(1, 0);
			if(turn) turnPair(true);
			if(turnBack) turnPair(false);
			if(down)
			{
				while(movePair(0, -1)) {}
				land();
			}
			else if(Time.time >= timeOfNextStep)
			{
				if(movePair(0, -1)) timeOfNextStep = Time.time + newTimeUntilUpdate;
				else land();
			}
		}
		else if(Time.time >= timeOfNextStep)
		{
			if(state == State.NEWBALLS) newBalls();
			else if(state == State.SETTLING) settle();
		}
	}

	void newBalls()
	{
		if(numBlackBallsToAdd > 0)
		{
			// The black balls take the free cells of the top rows, left to right, then fall.
			for(int y = size.y - 1; y >= 0; y--)
			{
				for(int x = 0; x < size.x; x++)
				{
					if(numBlackBallsToAdd > 0 && isFree(x, y))
					{
						balls.Add(createBall(x, y, ColorMapper.blackBallID));
						numBlackBallsToAdd--;
					}
				}
			}
			numBlackBallsToAdd = 0;
			startSettling();
			return;
		}
		ball1 = createBall(startPosX, size.y - 1, ball1nexCol);
		ball2 = createBall(startPosX + 1, size.y - 1, ball2nexCol);
		ball1nexCol = ColorMapper.getRandomIndex();
		ball2nexCol = ColorMapper.getRandomIndex();
		switchState(State.FALLING, newTimeUntilUpdate);
		if(ai != null) ai.calcMove();
	}

	bool movePair(int dx, int dy)
	{
		Point p1 = ball1.getPosition();
		Point p2 = ball2.getPosition();
		if(!isFree(p1.x + dx, p1.y + dy) || !isFree(p2.x + dx, p2.y + dy)) return false;
		ball1.setPosition(new Point(p1.x + dx, p1.y + dy));
		ball2.setPosition(new Point(p2.x + dx, p2.y + dy));
		return true;
	}

	/// <summary>
	/// Moves ball2 a quarter round ball1: clockwise it goes right, below, left, above.
	/// </summary>
	void turnPair(bool clockwise)
	{
		Point p1 = ball1.getPosition();
		Point p2 = ball2.getPosition();
		int dx = p2.x - p1.x;
		int dy = p2.y - p1.y;
		Point turned = clockwise ? new Point(p1.x + dy, p1.y - dx) : new Point(p1.x - dy, p1.y + dx);
		if(isFree(turned.x, turned.y)) ball2.setPosition(turned);
	}

	bool isFree(int x, int y)
	{
		return x >= 0 && x < size.x && y >= 0 && y < size.y && ballAt(x, y) == null;
	}

	BallScript ballAt(int x, int y)
	{
		return balls.Find(ball => ball.getPosition().x == x && ball.getPosition().y == y);
	}

	void land()
	{
		balls.Add(ball1);
		balls.Add(ball2);
		startSettling();
	}

	void startSettling()
	{
		pointsThisTurn = 0;
		chainStep = 0;
		switchState(State.SETTLING, SETTLE_STEP);
	}

	/// <summary>
	/// One step after a landing: the balls with a free cell below fall a row; when none can, the
	/// groups are removed; when none is left, the turn ends.
	/// </summary>
	void settle()
	{
		timeOfNextStep = Time.time + SETTLE_STEP;
		bool fell = false;
		foreach(BallScript ball in balls)
		{
			Point p = ball.getPosition();
			if(isFree(p.x, p.y - 1))
			{
				ball.setPosition(new Point(p.x, p.y - 1));
				fell = true;
			}
		}
		if(!fell && !removeGroups()) endTurn();
	}

	/// <summary>
	/// Removes every group of 4 or more side-by-side balls of one colour, with each black ball that
	/// touches it; black balls never start or link a group. A group scores its size x chain step x 100,
	/// the first removal after a landing being step 1.
	/// </summary>
	bool removeGroups()
	{
		chainStep++;
		List<BallScript> removed = new List<BallScript>();
		foreach(BallScript first in balls)
		{
			if(first.colorIndex == ColorMapper.blackBallID || removed.Contains(first)) continue;
			List<BallScript> group = new List<BallScript> { first };
			List<BallScript> blackBalls = new List<BallScript>();
			for(int i = 0; i < group.Count; i++)
			{
				Point p = group[i].getPosition();
				foreach(BallScript next in new BallScript[] { ballAt(p.x + 1, p.y), ballAt(p.x - 1, p.y), ballAt(p.x, p.y + 1), ballAt(p.x, p.y - 1) })
				{
					if(next == null || group.Contains(next) || blackBalls.Contains(next)) continue;
					if(next.colorIndex == ColorMapper.blackBallID) blackBalls.Add(next);
					else if(next.colorIndex == first.colorIndex) group.Add(next);
				}
			}
			if(group.Count < 4) continue;
			int points = group.Count * chainStep * 100;
			score += points;
			pointsThisTurn += points;
			removed.AddRange(group);
			removed.AddRange(blackBalls);
		}
		foreach(BallScript ball in removed)
		{
			if(balls.Remove(ball)) ball.destroy();
		}
		scoreLabel.text = "Score: " + score;
		return removed.Count > 0;
	}

	/// <summary>
	/// Sends points / 200 black balls to the other field; a ball left in the critical zone ends this
	/// field, else the next pair comes (a tutorial field waits for the tutorial's order).
	/// </summary>
	void endTurn()
	{
		GameFieldScript other = controller.player1 == this ? controller.player2 : controller.player1;
		other.numBlackBallsToAdd += pointsThisTurn / 200;
		byte[,] pool = AIworkingPool.getBytePoolCopy(balls);
		bool lost = AIworkingPool.ballsInCriticalZone(pool);
		AIworkingPool.releaseBytePool(pool);
		if(lost)
		{
			state = State.GAMEOVER;
			controller.IsGameOver(playerID);
		}
		else
		{
			switchState(isTutorial ? State.WAITING_FOR_ORDER : State.NEWBALLS, SETTLE_STEP);
		}
	}
}
