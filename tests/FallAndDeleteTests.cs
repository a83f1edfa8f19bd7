using System.Collections.Generic;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The rules the computer opponent rates its placements by.
/// </summary>
public class FallAndDeleteTests
{
	/// <summary>
	/// A 6 x 12 grid from rows given top down: '.' is empty, a digit a colour, 5 black.
	/// </summary>
	static byte[,] Grid(params string[] rows)
	{
		AIworkingPool.init(6, 12);
		byte[,] p = AIworkingPool.getBytePoolCopy(new List<BallScript>());
		for(int row = 0; row < rows.Length; row++)
		{
			for(int x = 0; x < rows[row].Length; x++)
			{
				if(rows[row][x] != '.') p[x, rows.Length - 1 - row] = (byte)(rows[row][x] - '0');
			}
		}
		return p;
	}

	[Fact]
	public void AChainScoresSizeTimesStepTimes100AndTheFirstStepIsPunishedOnRequest()
	{
		// Step 1 removes the 0s; the 1 above falls and makes four 1s in a row, 800 on step 2.
		string[] rows = { "1.....", "0.....", "0.....", "0.....", "0111.." };
		Assert.Equal(400 + 800, AIworkingPool.fallAndDelete(Grid(rows), 0, false, 0));
		Assert.Equal(-400 + 800, AIworkingPool.fallAndDelete(Grid(rows), 0, true, 0));
	}

	[Fact]
	public void GroupsOf2Or3CountOnlyOnAStepThatRemovesNothing()
	{
		Assert.Equal(3 + 2, AIworkingPool.fallAndDelete(Grid("00011."), 0, false, 0));
		Assert.Equal(400 + 3 + 2, AIworkingPool.fallAndDelete(Grid("2222..", "00011."), 0, false, 0));
		// A black ball links nothing: two groups of 2.
		Assert.Equal(2 + 2, AIworkingPool.fallAndDelete(Grid("00500."), 0, false, 0));
	}

	[Fact]
	public void BlackBallsGoOnlyBesideARemovedGroupAndScore()
	{
		byte[,] p = Grid("55...5", "0000.5");
		Assert.Equal(400 + 2 * 1000, AIworkingPool.fallAndDelete(p, 0, false, 1000));
		Assert.Equal(2, AIworkingPool.getNumBalls(p));
		Assert.Equal(ColorMapper.blackBallID, p[5, 0]);
		Assert.Equal(ColorMapper.blackBallID, p[5, 1]);
	}

	[Fact]
	public void TwoComputerPlayersCanRateTheirPlacementsAtTheSameTime()
	{
		byte[,] board = Grid("1.....", "0.....", "0.....", "0.....", "0111..");
		int wrong = 0;
		ThreadStart rate = () =>
		{
			for(int i = 0; i < 10000; i++)
			{
				byte[,] p = AIworkingPool.getBytePoolCopy(board);
				if(AIworkingPool.fallAndDelete(p, 0, false, 0) != 400 + 800) Interlocked.Increment(ref wrong);
				AIworkingPool.releaseBytePool(p);
			}
		};
		Thread[] threads = { new Thread(rate), new Thread(rate) };
		foreach(Thread thread in threads) thread.Start();
		foreach(Thread thread in threads) thread.Join();
		Assert.Equal(0, wrong);
	}
}
