// Stand-in for the MasterAudio sound library, not this project's code: there is no sound here, so each
// call logs what it would play.
using UnityEngine;

public static class MasterAudio
{
	public static void TriggerPlaylistClip(string clipName)
	{
		Debug.Log("Music: " + clipName);
	}

	public static void PlaySound3DAtTransform(string soundName, Transform sourceTrans)
	{
		Debug.Log("Sound: " + soundName);
	}

	public static void StopPlaylist()
	{
		Debug.Log("Music stopped");
	}
}
