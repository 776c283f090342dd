// Stand-in of the ad service: it prints what is loaded and shown. No video completes by itself;
// only a test's own call may complete one, and the listener then runs.
using UnityEngine;

namespace StartApp
{
    public static class StartAppWrapper
    {
        public enum AdMode { AUTOMATIC, REWARDED_VIDEO }

        public interface VideoListener
        {
            void onVideoCompleted();
        }

        static VideoListener listener;

        public static void loadAd() => loadAd(AdMode.AUTOMATIC);
        public static void loadAd(AdMode mode) => Engine.Log("StartApp: ad loaded (" + mode + ")");
        public static void showAd() => Engine.Log("StartApp: ad shown");

        public static void setVideoListener(VideoListener videoListener)
        {
            listener = videoListener;
            Engine.Log("StartApp: video listener set");
        }

        // For tests only: a rewarded video that was watched to its end.
        internal static void completeVideo() => listener?.onVideoCompleted();
    }
}
