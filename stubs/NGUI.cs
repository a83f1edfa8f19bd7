// Stand-in for the NGUI user-interface library, not this project's code: labels and panels as plain
// components; the start in host/ draws the labels as text.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text;
}

public class UIPanel : MonoBehaviour
{
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}
}
