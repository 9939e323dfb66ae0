namespace myvehicles.ViewModels
{
    /// <summary>
    /// One row of a picker list: the id of the chosen item and the text shown.
    /// </summary>
    public class MyComboBoxViewModel
    {
        public int id_noiDung { get; set; }
        public string noiDung { get; set; }
        public string ma { get; set; }
    }
}
