// Stand-in for Unity's VideoPlayer and VideoSource: playback state kept, no video is decoded or shown.
namespace UnityEngine.Video
{
    public enum VideoSource
    {
        Url = 1
    }

    public class VideoPlayer : Behaviour
    {
        public VideoSource source { get; set; }
        public string url { get; set; } = "";
        public bool isLooping { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }

        public void Prepare()
        {
            isPrepared = true;
        }

        public void Play()
        {
            isPrepared = true;
            isPlaying = true;
        }
    }
}
