namespace myvehicles.Model
{
    /// <summary>
    /// The dealer service's login error, handed to the maintenance screen and only kept there.
    /// </summary>
    public class ServiceErrorLoginModel
    {
    }
}
