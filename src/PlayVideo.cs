/*
 * Plays a file from StreamingAssets on this object's VideoPlayer, starting in Start with videoName
 * and the looping flag. PlayStreamingClip builds the file URL and sets looping, then a coroutine
 * polls every frame until the player is prepared and calls Play.
 */
using UnityEngine;
using System.Collections;
using ValriRix;

public class PlayVideo : MonoBehaviour
{
    UnityEngine.Video.VideoPlayer videoPlayer;
    public string videoName;
    public bool looping;

    void Start()
    {
        videoPlayer = GetComponent<UnityEngine.Video.VideoPlayer>();
        PlayStreamingClip(videoName, looping);
    }

    public void PlayStreamingClip(string videoFile, bool looping = true)
    {
        videoPlayer.source = UnityEngine.Video.VideoSource.Url;
        videoPlayer.url = Application.streamingAssetsPath + "/" + videoFile;
        videoPlayer.isLooping = looping;
        StartCoroutine(PlayStreamingVideo());
    }

    IEnumerator PlayStreamingVideo()
    {
        videoPlayer.Prepare();

        while (!videoPlayer.isPrepared)
        {
            yield return null;
        }

        videoPlayer.Play();

        // This loop only keeps the coroutine alive until playback stops; with looping on, it lasts
        // as long as the video keeps playing.
        while (videoPlayer.isPlaying)
        {
            yield return null;
        }
    }
}
