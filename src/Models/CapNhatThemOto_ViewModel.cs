namespace myvehicles.Models
{
    /// <summary>
    /// The car being added in the add-car wizard.
    /// </summary>
    public class CapNhatThemOto_ViewModel
    {
        public Otos Oto { get; set; }
    }
}
