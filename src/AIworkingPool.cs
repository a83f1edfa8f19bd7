/*
 * Static helpers that AI uses to score boards held as byte grids of color indices. EMPTY marks a
 * free cell, and y grows upward from row 0. Grids come from a shared pool: getBytePool reuses a
 * released grid or allocates one, and each must go back through releaseBytePool. fallAndDelete
 * drops the balls and clears groups of four or more, found by the flood fill in
 * rekCheckConnections. It repeats while anything cleared, scoring later passes higher. init must
 * run first to size the grids and marks.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIworkingPool : MonoBehaviour
{
	/// <summary>
	/// Both pool lists are always locked in the same order.
	/// </summary>
	static List<byte[,]> freeBytePool = new List<byte[,]>();
	static List<byte[,]> workingBytePool = new List<byte[,]>();
	
	static byte sizeX;
	static byte sizeY;
	
	/// <summary>
	/// Scratch marks for the flood fill. fallAndDelete leaves them all false when it returns, and holds
	/// boolFieldLock meanwhile, since each AI scores on its own thread.
	/// </summary>
	static bool[,] boolField;
	static bool[,] boolFieldDelete;
	static object boolFieldLock = new object();

	const byte EMPTY = 9;

	
	
	public static void init(int sX, int sY)
	{
		AIworkingPool.sizeX = (byte) sX;
		AIworkingPool.sizeY = (byte) sY;
		
		boolField = new bool[AIworkingPool.sizeX, AIworkingPool.sizeY];
		boolFieldDelete = new bool[AIworkingPool.sizeX, AIworkingPool.sizeY];
	}
	
	//Pool
	public static byte[,] getBytePool()
	{


		byte[,] field;
lock(freeBytePool) {
		lock(workingBytePool) {
		
		// A reused grid keeps its old cells; getBytePoolCopy overwrites them all.
		if (freeBytePool.Count > 0)
		{

			field = freeBytePool[freeBytePool.Count -1];
			freeBytePool.Remove(field);
			workingBytePool.Add(field);
			return field;
		}
		
		field = new byte[sizeX,sizeY];
		workingBytePool.Add(field);
		}

}

		return field;


	}
	

	
	public static void releaseBytePool(byte[,] pool)
	{
		lock(freeBytePool) {
		lock(workingBytePool) {
		freeBytePool.Add(pool);
			workingBytePool.Remove(pool);
		}
		}
	}
	
		/// <summary>
		/// An empty grid also returns 0, like a ball only on the bottom row.
		/// </summary>
		public static int getHighestPos(byte[,] p) {
	
		for(int y = sizeY-1; y >= 0; y--) {
			for(int x = 0; x < sizeX; x++) {
				if(p[x, y] != EMPTY)
					return y;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Looks at the two spawn columns from startPosX over the top four rows.
	/// </summary>
	public static bool ballsInCriticalZone(byte[,] p)
	{
	
		for(int x = GameFieldScript.startPosX; x <= GameFieldScript.startPosX+1; x++) {
			for(int y = sizeY-1; y >= sizeY-4; y--) {
				if(p[x,y] != EMPTY)
					return true;
			}
		}
		return false;
	}
	
	public static int getNumBalls(byte[,] p) {
	
		int numBalls = 0;
		for(int y = sizeY - 1; y >= 0; y--) {
			for(int x = 0; x < sizeX; x++) {
				if(p[x,y] != EMPTY)
					numBalls++;
			}
		}
		return numBalls;
	}
	
	public static byte[,] getBytePoolCopy(byte[,] toCopy) {
		byte[,] f = getBytePool();
		for(int x = 0; x < sizeX; x++) {
			for(int y = 0; y < sizeY; y++) {
				f[x,y] = toCopy[x,y];
			}
		}
		return f;
	}
	
		/// <summary>
		/// Starts all EMPTY, then writes each ball's color at its reported cell.
		/// </summary>
		public static byte[,] getBytePoolCopy(List<BallScript> balls) {
		byte[,] f = getBytePool();
		for(int x = 0; x < sizeX; x++) {
			for(int y = 0; y < sizeY; y++) {
				f[x,y] = EMPTY;
			}
		}
		foreach(BallScript b in balls) {
			f[b.getPosition().x, b.getPosition().y] = (byte) b.colorIndex;
		}
		return f;
	}
	
	///For Debug Reason
	public static void print(byte[,] p) {
		Debug.Log ("****************************");
		for(int y = sizeY -1; y >= 0; y--) {
			string line = string.Empty;
			for(int x = 0; x < sizeX; x++) {
				if(p[x,y] != EMPTY)
					line += p[x,y]+"";
				else
					line += "_";
				
				if(x != sizeX - 1)
					line += "_";
			}
			Debug.Log (line);
		}
		Debug.Log ("****************************");
	}
	

	
	/// <summary>
	/// numFallSteps is 1 on the first pass. A group of n cells clearing earns n*pass*100, so a
	/// 4-group on pass 2 gives 800. With punishFirst, a pass-1 group instead costs n*100. Groups of
	/// 2 or 3 add their size, but only on a pass where nothing cleared.
	/// </summary>
	public static float fallAndDelete(byte[,] p, int numFallSteps, bool punishFirst, int scoreForBlackBall) {
	lock(boolFieldLock) {
		
		numFallSteps++;
		
		float points= 0;
		float addPoints = 0;
		
		//Fall
		for(int x = 0; x < sizeX; x++) {
			// Rows go bottom up, so each ball settles on the balls already moved below it in one
			// sweep.
			for(int y = 0; y < sizeY; y++) {
				if(p[x,y] != EMPTY) {
					if(y-1 >= 0 && p[x, y-1] == EMPTY) {					//If under it is empty
						int fallPos = y-2;									//Searsh for Possible Fall-Pos in same Step
						for(; fallPos >= 0 && p[x, fallPos] == EMPTY; fallPos--);
						fallPos ++;											//we need the empty pos now (fallPos - 1 -> occupied)
						
						p[x,fallPos] = p[x,y];								//Ball to LowestPoint
						p[x,y] = EMPTY;										//DelAmount Old Ball
					}					
				}
			}
		}
		
		
		bool doFallAndDelete = false;
		for(int x = 0; x < sizeX; x++) {
			for(int y = 0; y < sizeY; y++) {
				
				// Black balls never seed a group, and boolField stops a counted cell from seeding
				// again.
				if(p[x,y] != EMPTY && !boolField[x,y] && p[x,y] != ColorMapper.blackBallID) {
				
					int connections = rekCheckConnections(x, y, p, boolField, boolFieldDelete);
					
					for(int x2 = 0; x2 < sizeX; x2++) {
						for(int y2 = 0; y2 < sizeY; y2++) {
							// Cells the fill touched are emptied if the group reached four, and
							// their marks are reset either way.
							if(boolFieldDelete[x2,y2]) {
								if(connections >= 4) {
									if(p[x2,y2] == ColorMapper.blackBallID) {
										points += scoreForBlackBall;
									}	
									p[x2,y2] = EMPTY;
								}
								
								boolFieldDelete[x2,y2] = false;
							}
						}
					}
					
					if(connections == 2 || connections == 3  ) {
						addPoints += connections;
					}
					if(connections >= 4)
					{
						
						
						doFallAndDelete = true;
						
						if(punishFirst) {
							if(numFallSteps >= 2)
								points += connections * numFallSteps*100;
							if(numFallSteps == 1)
								points -= connections*100;
						}
						else
							points += connections * numFallSteps*100;
						
					}
				}
				
			}
		}
		
		
		// Reset before the recursive pass, which reuses the same arrays.
		for(int x = 0; x < sizeX; x++) {
			for(int y = 0; y < sizeY; y++)
				if(boolField[x,y])
					boolField[x,y] = false;
		}
		
		if(doFallAndDelete)
			points += fallAndDelete(p, numFallSteps, punishFirst, scoreForBlackBall);
		else
			points += addPoints;
		
		
		return points;
	}
	}
	
	
	/// <summary>
	/// Depth-first count of orthogonally joined same-colored cells. A black neighbour is marked for
	/// deletion but returns 0 and gets no visited mark. So it adds nothing to the count and can
	/// join several groups: three reds plus a black count 3 and do not clear.
	/// </summary>
	private static int rekCheckConnections(int x, int y, byte[,] p, bool[,] b, bool[,] bd)
	{
		
		bd[x,y] = true;
		
		if(p[x,y] == ColorMapper.blackBallID)
			return 0;
		
		int connections = 1;
		b[x,y] = true;
		
		if(x+1 < sizeX && !b[x+1,y] && p[x+1, y] != EMPTY) {
			if(p[x+1, y] == p[x,y] ||p[x+1, y] == ColorMapper.blackBallID ) {
				connections += rekCheckConnections(x+1, y, p, b, bd);
				
			}
		}
		if(y+1 < sizeY && !b[x,y+1] && p[x, y+1] != EMPTY) {
			if(p[x, y+1] == p[x,y]  ||p[x, y+1] == ColorMapper.blackBallID ) {
				connections += rekCheckConnections(x, y+1, p, b, bd);
				
			}
		}
		if(x-1 >= 0 && !b[x-1,y] && p[x-1, y] != EMPTY) {
			if(p[x-1, y] == p[x,y] ||p[x-1, y] == ColorMapper.blackBallID  ) {
				connections += rekCheckConnections(x-1, y, p, b, bd);
				
			}
		}
		if(y-1 >= 0 && !b[x,y-1] && p[x, y-1] != EMPTY) {
			
			
			if(p[x, y-1] == p[x,y] ||p[x, y-1] == ColorMapper.blackBallID ) {
				connections += rekCheckConnections(x, y-1, p, b, bd);
				
			}
		}
		return connections;
	}
	

}
