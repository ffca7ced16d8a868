// Stand-in for the video-ad networks' fill (not a real SDK): with env AD_VIDEO_FILL=1 the AdColony and Vungle stand-ins always have a video; a shown video plays on a scene object of this class and ends on the next frame.
using System;
using System.Collections;
using UnityEngine;

public class VideoAdFill : MonoBehaviour
{
	/// <summary>
	/// Whether the networks have a video to show.
	/// </summary>
	public static bool Filled
	{
		get { return Environment.GetEnvironmentVariable("AD_VIDEO_FILL") == "1"; }
	}

	/// <summary>
	/// Plays the network's video: on the next frame it ends, watched to the end, ended gets the seconds
	/// it played and the object goes.
	/// </summary>
	public static void Play(string network, Action<double> ended)
	{
		GameObject video = new GameObject(network + " video");
		video.AddComponent<VideoAdFill>().StartCoroutine(EndNextFrame(video, Time.time, ended));
	}

	private static IEnumerator EndNextFrame(GameObject video, float started, Action<double> ended)
	{
		yield return null;
		Destroy(video);
		ended(Time.time - started);
	}
}
