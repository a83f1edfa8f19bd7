/*
 * Holds the settings AI reads while searching and steering: tick length, look-ahead, error chance
 * and scoring weights.
 */
using UnityEngine;

/// <summary>
/// The defaults are D3. setDifficulty starts from them, so nothing carries over from an earlier call.
/// </summary>
public class AiBehaviour {

	public bool onlyOneRekStep;


	public int speedMilliSeconds;
	public float doAnError;
	public int punishHeight;
	public int punishNumBalls;
	public bool punishIfBallsKilledInThisStep;
	public int scoreForBlackBall;



	//Konstruktor
	public AiBehaviour()
	{
		speedMilliSeconds = 300;
		setDifficulty(Difficulty.D3);
	}

	public enum Speed { LOW, MEDIUM, HIGH }
	/// <summary>
	/// Only the tick changes here; setDifficulty leaves it alone, so the constructor's 300 ms stays
	/// until setSpeed is called.
	/// </summary>
	public void setSpeed(Speed speed) {
		switch(speed) {
			case Speed.LOW: speedMilliSeconds = 400; break;
			case Speed.MEDIUM: speedMilliSeconds = 200; break;
			case Speed.HIGH: speedMilliSeconds = 150; break;

		}
	}

	public enum Difficulty { D1, D2, D3 }
	/// <summary>
	/// Each call first restores the D3 values.
	/// </summary>
	public void setDifficulty(Difficulty d) {
		onlyOneRekStep = false;
		doAnError = 0f;
		punishHeight = 10;
		punishNumBalls = 10;
		punishIfBallsKilledInThisStep = true;
		scoreForBlackBall = 100;
		switch(d) {
			case Difficulty.D1: 
				punishHeight = 100;
				punishNumBalls = 0;
				punishIfBallsKilledInThisStep = false;
				scoreForBlackBall = 1000;


				// D1 and D2 search one pair deep and sometimes misplay through doAnError.
				onlyOneRekStep = true;
				doAnError = 0.0005f;
			break;

			   case Difficulty.D2:
			   	punishIfBallsKilledInThisStep = false;
				onlyOneRekStep = true;
				doAnError = 0.0004f;
			   break;

			   case Difficulty.D3:
			   break;
		}
	}
}
