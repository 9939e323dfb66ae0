namespace myvehicles.Structs
{
    /// <summary>
    /// Plays a sound file of the app, e.g. "camera_vi.mp3".
    /// </summary>
    public interface IAudioPlayerService
    {
        void Play(string fileName);
    }
}
