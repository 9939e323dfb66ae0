/*
 * Shows one news item in a view. The constructor sizes the top spacer row for the device type and
 * notch, and either sets up the ad banner or hides it. LoadAsync fetches the item by id and fills
 * the time, title and body labels. The back and delete buttons raise the Back and Xoa events for
 * the host page to handle.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using myvehicles.StaticClasses;
using System.Data.SqlTypes;

namespace myvehicles.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChiTietTinTucView : ContentView
	{
        public event EventHandler Back;
        public event EventHandler Xoa;

        public ChiTietTinTucView ()
		{
			InitializeComponent ();

            // Default top spacing is 10. Only the branches below change it, so an iOS tablet keeps
            // 10.
            row_trencung.Height = 10;
            if (Device.Idiom == TargetIdiom.Phone)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (Settings.h_myvehicles >= 812)
                    {
                        row_trencung.Height = 40;
                    }
                }
                else
                {
                    row_trencung.Height = 10 + Settings.Height_Notch;
                }
            }
            else
            {
                if (Device.RuntimePlatform != Device.iOS)
                {
                    // With no notch (Height_Notch 0), an Android tablet gets 20. With a notch of
                    // 24 it gets 10 + 24 = 34.
                    if (Settings.Height_Notch <= 0)
                    {
                        row_trencung.Height = 20 + Settings.Height_Notch;
                    }
                    else
                    {
                        row_trencung.Height = 10 + Settings.Height_Notch;
                    }
                }
            }
            if (!Settings.BoQuaQuangCao && !Settings.IsPro)
            {
                admob_banner.AdUnitId = Admob_id.id_banner;
                row_admob_banner.Height = 60;
            }
            else
            {
                row_admob_banner.Height = 10;
                admob_banner.IsVisible = false;
            }
        }

        public async Task LoadAsync(SqlInt32 id_tintuc, SqlInt32 id)
        {
            // Repeats the constructor's ad check, so a status that changed after construction
            // hides the banner here. This step only hides the banner and never shows it again.
            if (Settings.BoQuaQuangCao || Settings.IsPro)
            {
                row_admob_banner.Height = 10;
                admob_banner.IsVisible = false;
            }

            // Asks ThinManager for the record keyed by the prefix plus the news id. The DataTable
            // is read from the JSON held in the reply's name.
            DataTable dt = JsonConvert.DeserializeObject<DataTable>((await App.ThinManager.GetDataAsync("33❖" + id_tintuc)).name);
            if (dt != null && dt.Rows.Count > 0)
            {
                // Only the first row is used. The stored time text is parsed and shown as
                // hours:minutes:seconds, then day/month/year.
                lbThoiGian.Text = Convert.ToDateTime(dt.Rows[0]["time"].ToString()).ToString("HH:mm:ss dd/MM/yyyy");
                lbTieuDe.Text = dt.Rows[0]["tieude"].ToString();
                lbNoiDung.Text = dt.Rows[0]["noidung"].ToString();
            }
            dt?.Dispose();
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            // Raises Back with a null sender and null arguments, so handlers must not rely on
            // either.
            Back.Invoke(null, null);
        }

        private void btnXoa_Clicked(object sender, EventArgs e)
        {
            Xoa.Invoke(null, null);
        }
    }
}
