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
        /// <summary>
        /// The title that the map's news-type picker binds; it is the same text as noiDung.
        /// </summary>
        public string combobox_title
        {
            get { return noiDung; }
        }
    }
}
