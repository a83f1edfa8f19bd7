using UnityEngine;

/// <summary>
/// One ball of a field, at a cell of it.
/// </summary>
public class BallScript : MonoBehaviour
{
	public int colorIndex;
	Point position;

	public Point getPosition()
	{
		return position;
	}

	public void setPosition(Point position)
	{
		this.position = position;
	}

	public void destroy()
	{
		Destroy(gameObject);
	}
}
