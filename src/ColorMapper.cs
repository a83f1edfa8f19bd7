/// <summary>
/// The ball colours: 0 to 4 are the normal ones, blackBallID the black balls an opponent sends.
/// </summary>
public class ColorMapper
{
	public const int blackBallID = 5;

	/// <summary>
	/// Shared by the main thread and the AI threads, so it must be thread-safe.
	/// </summary>
	public static System.Random random = System.Random.Shared;

	public static int getRandomIndex()
	{
		return random.Next(5);
	}
}
