using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace myvehicles.Views
{
    /// <summary>
    /// The page that holds an expense entry view in the local-database expense flow. The view
    /// reports each chosen value here (key, text and, where there is one, its id).
    /// </summary>
    public class TaoMoi_ChiTieu : ContentPage
    {
        readonly Dictionary<string, string> giaTri = new Dictionary<string, string>();
        readonly Dictionary<string, int> maSo = new Dictionary<string, int>();

        public void OnBack()
        {
            Navigation.PopAsync();
        }

        public void UpdateChiTieu(string key, string value, int id)
        {
            giaTri[key] = value;
            maSo[key] = id;
        }

        public void UpdateChiTieu(string key, string value)
        {
            giaTri[key] = value;
        }

        /// <summary>
        /// Asks for a type while none is chosen (id -1); otherwise shows the values reported.
        /// </summary>
        public async Task CheckAndShow()
        {
            if (!maSo.TryGetValue("LoaiChiTieu", out var loai) || loai < 0)
            {
                await DisplayAlert("Thông báo", "Vui lòng chọn loại chi tiêu", "Đồng ý");
                return;
            }

            await DisplayAlert("Thông báo", string.Join("\n", giaTri.Select(g => g.Key + ": " + g.Value)), "Đồng ý");
        }
    }
}
