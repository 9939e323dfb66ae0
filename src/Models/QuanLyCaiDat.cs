namespace myvehicles.Models
{
    /// <summary>
    /// Reads the stored account setting of the add-car flow.
    /// </summary>
    public class QuanLyCaiDat
    {
        /// <summary>
        /// MyId is the stored account id ("MyId"), 0 when no account is stored.
        /// </summary>
        public CaiDat GetSetting()
        {
            return new CaiDat { MyId = SettingsPluginHelper.Instance.GetValueOrDefault("MyId", 0) };
        }
    }

    public class CaiDat
    {
        public int MyId { get; set; }
    }
}
