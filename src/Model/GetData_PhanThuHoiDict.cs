namespace myvehicles.Model
{
    /// <summary>
    /// One row of the expense-content and cost-type lists: an id and the text shown.
    /// </summary>
    public class GetData_PhanThuHoiDict
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
    }
}
