using UnityEngine;

/// <summary>
/// The demo time. The seconds left are kept in PlayerPrefs, so they outlast a run, and a new install
/// starts with 30 minutes. Each second of a match takes one off; with none left the match ends at the
/// main menu.
/// </summary>
public class MainMenuLicenseHandler : MonoBehaviour
{
	const string DEMO_TIME_KEY = "demoTimeLeft";
	const int DEMO_TIME_NEW_INSTALL = 30 * 60;

	public static void DecreaseDemoTimeByOneSecond()
	{
		int secondsLeft = System.Math.Max(PlayerPrefs.GetInt(DEMO_TIME_KEY, DEMO_TIME_NEW_INSTALL) - 1, 0);
		PlayerPrefs.SetInt(DEMO_TIME_KEY, secondsLeft);
		if(secondsLeft == 0)
		{
			Application.LoadLevel("main_menu");
		}
	}
}
