namespace myvehicles.Models
{
    /// <summary>
    /// A short message shown over the screen (a toast), got from DependencyService.
    /// </summary>
    public interface IMessage
    {
        void ShortAlert(string message);
        void LongAlert(string message);
        void LongAlert1(string title, string message, string button);
    }
}
