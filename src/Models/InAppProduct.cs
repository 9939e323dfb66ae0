namespace myvehicles.Models
{
    /// <summary>
    /// A product of the in-app store (skip ads, V.I.P). No member of it is read yet.
    /// </summary>
    public class InAppProduct
    {
    }
}
