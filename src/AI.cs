/*
 * Picks where to drop the current pair of balls, then steers the pair there. calcMove starts a
 * background thread running Calc. Calc copies the field's balls into a pooled byte grid and scores
 * each landing spot with rekStep and rekStepPosition, optionally looking one pair ahead. The best
 * spot is kept in bestB1 and bestB2. Calc then raises the field's aiTurn, aiLeft, aiRight and
 * aiDown flags, one per speedMilliSeconds tick, until the pair sits there. setField must run
 * first.
 */
using UnityEngine;
using System.Threading;

public class AI : MonoBehaviour {

	/// <summary>
	/// rekStep decrements before searching, so 3 means the current pair is placed at depth 2 and
	/// the next pair at depth 1.
	/// </summary>
	const int REK_DEPTH = 3;

	
	[HideInInspector]
	public AiBehaviour behaviour = new AiBehaviour();
	
	GameFieldScript field;
	

	/// <summary>
	/// Best jittered depth-2 score of the running search.
	/// </summary>
	private float maxPoints;
	private Point bestB1;
	private Point bestB2;
	/// <summary>
	/// A Calc that reads 2 or more at a check gives up its count and returns without raising
	/// further flags, so overlapping searches stop steering.
	/// </summary>
	private int numRunningThreads;
	
	private bool moving = true;

	public void setField(GameFieldScript field) {

		this.field = field;
		AIworkingPool.init(field.size.x, field.size.y);

	}


	//AI calc
	public void calcMove() {
	
		// Reset so the search's first depth-2 candidate replaces it.
		maxPoints = float.MinValue;
		
		moving = false;

		Thread thr = new Thread(Calc);
		// Steering waits for a pair that may never move again, e.g. after a game over.
		thr.IsBackground = true;
		thr.Start();
		
	}
	private void Calc() {

		//At first: Try to find the best move
		Interlocked.Increment(ref numRunningThreads);
	
		// The search runs on this snapshot, never on the live balls, and the grid goes back to the
		// pool afterwards.
		byte[,] p = AIworkingPool.getBytePoolCopy(field.balls);

		rekStep(REK_DEPTH, p);
		
		AIworkingPool.releaseBytePool(p);


		//At Second: Put the balls at the best position!!!!!!!!!!

		moving = true;
	


		//Long-Motion
		while(bestB1.x-bestB2.x != field.ball1.getPosition().x - field.ball2.getPosition().x || bestB1.y-bestB2.y != field.ball1.getPosition().y - field.ball2.getPosition().y) {

			if(numRunningThreads >= 2) {
				Interlocked.Decrement(ref numRunningThreads);
				return;
			}

			// Positions are re-read each tick, so rotation keeps being requested until the two
			// balls' offset matches the chosen one.
			field.aiTurn = true;

			Thread.Sleep(behaviour.speedMilliSeconds);
		}


		//Cross-Motion
		while(field.ball1.getPosition().x > bestB1.x) {
			if(numRunningThreads >= 2) {
				Interlocked.Decrement(ref numRunningThreads);
				return;
			}

			// Only ball1's column is steered, since the rotation loop already fixed ball2's offset
			// from it.
			field.aiLeft = true;

			Thread.Sleep(behaviour.speedMilliSeconds);
		}
		while(field.ball1.getPosition().x < bestB1.x) {
			if(numRunningThreads >= 2) {
				Interlocked.Decrement(ref numRunningThreads);
				return;
			}

			field.aiRight = true;
	
			Thread.Sleep(behaviour.speedMilliSeconds);
		}

		//Fall
		if(numRunningThreads >= 2) {
			Interlocked.Decrement(ref numRunningThreads);
				return;
		}

		Thread.Sleep(behaviour.speedMilliSeconds);

		if(numRunningThreads >= 2) {
			Interlocked.Decrement(ref numRunningThreads);
				return;
		}

		// The drop is requested once, after one more tick and a final cancel check.
		field.aiDown = true;


		Interlocked.Decrement(ref numRunningThreads);
	}



	/// <summary>
	/// Returns the best score over all placements of one pair. The result is never below 0, because
	/// the running maximum starts there. With onlyOneRekStep, the look-ahead call at depth 2
	/// returns 0.
	/// </summary>
	float rekStep(int depth, byte[,] fieldIn) {
		if(depth == REK_DEPTH-1 && behaviour.onlyOneRekStep)
			return 0;
			

		depth--;
		
		if(depth == 0)
			return 0;

		float points = 0;

		// Placements lie in the top two rows: horizontal with ball1 left, then ball1 right, then
		// vertical with ball1 below, then above. Width 6 gives 5+5+6+6 = 22 candidates.
		for(int i1 = 0; i1 < field.size.x - 1; i1++) {
			points = rekStepPosition(i1, field.size.y-1, i1+1, field.size.y-1, depth, points, fieldIn);
		}
		for(int i1 = 0; i1 < field.size.x - 1; i1++) {
			points = rekStepPosition(i1+1, field.size.y-1, i1, field.size.y-1, depth, points, fieldIn);
		}
		for(int i1 = 0; i1 < field.size.x; i1++) {
			points = rekStepPosition(i1, field.size.y-2, i1, field.size.y-1, depth, points, fieldIn);
		}
		for(int i1 = 0; i1 < field.size.x; i1++) {
			points = rekStepPosition(i1, field.size.y-1, i1, field.size.y-2, depth, points, fieldIn);
		}
		
		return points;
		
	}

	/// <summary>
	/// numBalls and highestPos describe the board before the pair lands; the method returns the
	/// larger of this placement's score and currentMaxPoints.
	/// </summary>
	float rekStepPosition(int b1x, int b1y, int b2x, int b2y, int depth, float currentMaxPoints, byte[,] fieldIn) {

		int numBalls = AIworkingPool.getNumBalls(fieldIn);
		int highestPos = AIworkingPool.getHighestPos(fieldIn);
		
		byte[,] p = AIworkingPool.getBytePoolCopy(fieldIn);
		
		p[b1x, b1y] = (byte)field.ball1.colorIndex;
		p[b2x, b2y] = (byte)field.ball2.colorIndex;

		// The look-ahead pair uses the next colors.
		if(depth == 1) {
			p[b1x, b1y] = (byte)field.ball1nexCol;
			p[b2x, b2y] = (byte)field.ball2nexCol;
		}
	

		if(depth <= 0) {
			p[b1x, b1y] = (byte)ColorMapper.getRandomIndex();
			p[b2x, b2y] = (byte)ColorMapper.getRandomIndex();
		}
		

		float points;
		
		// Boards over 30 balls or above row 6 score first-pass clears normally even if the
		// behaviour punishes them.
		if(numBalls > 30 || highestPos > 6 || !behaviour.punishIfBallsKilledInThisStep)
				points = AIworkingPool.fallAndDelete(p, 0, false, behaviour.scoreForBlackBall);
		else
			points = AIworkingPool.fallAndDelete(p, 0, true, behaviour.scoreForBlackBall);
		

			//Punish for highest Height
			points -= (highestPos-6) * behaviour.punishHeight;
			
			//Punish for num Balls
			points -= (numBalls-30) * behaviour.punishNumBalls;
	

		// The two penalties just applied become bonuses under their thresholds: highestPos 4 with
		// punishHeight 10 adds 20.
		points += rekStep (depth, p);
		
		// Applied after the look-ahead, so blocking the spawn columns outweighs any later gain.
		if(AIworkingPool.ballsInCriticalZone(p)) {
			points -= 80000f;
		}
		

		if(points > currentMaxPoints) {
			currentMaxPoints = points;
		}

		AIworkingPool.releaseBytePool(p);

		
		//Max Points
		float randomAdd = (float)ColorMapper.random.NextDouble()/ (100f);
		// randomAdd lies in [0, 0.01) and normally only breaks ties. Below doAnError it is scaled
		// up: 0.0003 under D1's 0.0005 becomes 3 points, enough to pick a weaker move.
		if(depth == 2 && randomAdd < behaviour.doAnError)
			randomAdd *= 10000f;
		

		if(depth == 2 && points + randomAdd > maxPoints) {
			maxPoints = points+randomAdd;
			

			bestB1.x = b1x;
			bestB1.y = b1y;
			bestB2.x = b2x;
			bestB2.y = b2y;
		}

		
		return currentMaxPoints;
	}
	

}
