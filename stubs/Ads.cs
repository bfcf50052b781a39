// Stand-in for the video ad service, not its code: no ad is available unless a test sets
// AvailableForTest.
public static class VideoAdRequest
{
    public enum VideoAdVariant
    {
        VIDEO
    }

    public static bool AvailableForTest;

    public static bool IsVideoAdAvailable(VideoAdVariant variant)
    {
        return AvailableForTest;
    }
}
