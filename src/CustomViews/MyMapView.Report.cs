/*
 * Sends a report of the picked category at the device's last known location, and builds the row
 * template for the report list. ThemTinTuc checks the category and turns the position into an
 * address. It then centres the map there and passes one separator-delimited request to
 * App.ThinManager, treating a null Id in the reply as a failed send. A successful send reloads the
 * list through Load_DanhSachTin, and failures end in Load_MatKetNoi. LoadDataTemplate returns a
 * ViewCell whose labels bind to the loaitin, thoigian, diadiem, fontsize and fontsize2 properties
 * of each item.
 */
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using myvehicles.StaticClasses;
using myvehicles.Service;
using myvehicles.Models;
using myvehicles.Interface;
using Settings = myvehicles.StaticClasses.Settings;

namespace myvehicles.CustomViews
{
    public partial class MyMapView : ContentView
    {
        /// <summary>
        /// Runs when a category is tapped: needs a picked category, then sends one report for the last
        /// known location, trying the send at most twice before showing the lost-connection screen.
        /// </summary>
        private async void ThemTinTuc()
        {
            Loading(true);    
            // A category id of zero means none was picked, so the busy indicator is turned off
            // before returning and the view is not left loading.
            if (this.id_loaitintuc == 0)
            {
                // Only these two language settings show a message; any other setting returns with
                // no message.
                if (Settings.NgonNgu.Equals("TiengViet", StringComparison.OrdinalIgnoreCase))
                    ThongBao.Invoke("Chưa nhập loại tin", null);
                else if (Settings.NgonNgu.Equals("TiengAnh", StringComparison.OrdinalIgnoreCase))
                    ThongBao.Invoke("Blank category", null);
                Loading(false);
                return;
            }

            try
            {
                Xamarin.Essentials.Location location = await Geolocation.GetLastKnownLocationAsync();
                System.Threading.Thread.Sleep(500);
                // With no cached location nothing is sent, and control drops to the final
                // Loading(false).
                if (location != null)
                {
                    string diachi = "";
                    var placemarks = await Geocoding.GetPlacemarksAsync(location.Latitude, location.Longitude);
                    var placemark = placemarks?.FirstOrDefault();
                    if(placemark!=null)
                    {
                        diachi += placemark.SubThoroughfare;//số nhà
                        diachi += " - " + placemark.Thoroughfare;//đường
                        diachi += " - " + placemark.SubLocality;//quận
                        diachi += " - " + placemark.SubAdminArea;//tỉnh
                        diachi += " - " + placemark.AdminArea;
                        // Empty parts leave doubled separators that these replacements collapse.
                        // For example, the parts null, A, null, B, C give " - A -  - B - C", then
                        // " - A - - B - C", then " - A - B - C".
                        diachi = diachi.Replace("  ", " ").Replace("- -", "-");
                    }
                    

                    // The span is 0.01 degrees of latitude and longitude around the location.
                    map.MoveToRegion(
                    new Xamarin.Forms.Maps.MapSpan(new Xamarin.Forms.Maps.Position(location.Latitude, location.Longitude), 0.01, 0.01));

                    // The request is the field "51", then the category id, user id, latitude,
                    // longitude and address, each followed by "❖". Latitude and longitude use the
                    // current culture's ToString format.
                    var ThinData = await App.ThinManager.GetDataAsync("51❖" + id_loaitintuc.ToString() + "❖" + id_user.ToString() + "❖" + location.Latitude.ToString() + "❖" + location.Longitude.ToString() + "❖" + diachi + "❖");
                    // A null Id counts as a failed send, so the identical request is sent once
                    // more.
                    if (ThinData.Id == null)
                    {
                        if(Device.RuntimePlatform == Device.iOS)
                        {
                            var chk = Connectivity.NetworkAccess;
                        }

                        ThinData = await App.ThinManager.GetDataAsync("51❖" + id_loaitintuc.ToString() + "❖" + id_user.ToString() + "❖" + location.Latitude.ToString() + "❖" + location.Longitude.ToString() + "❖" + diachi + "❖");
                        if (ThinData.Id == null)
                        {
                            // Returning here skips the final Loading(false).
                            Load_MatKetNoi();
                            return;
                        }
                      else
                      {
                          Load_DanhSachTin();
                          Loading(false);
                      }
                    }
                    else
                    {
                        Load_DanhSachTin();
                        Loading(false);
                    }
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                Loading(false);
            }
            catch (PermissionException pEx)
            {
                Loading(false);

            }
            catch (Exception ex)
            {
                // Geocoding or the request failed, so nothing was sent: the lost-connection view
                // says so and offers a retry.
                Load_MatKetNoi();
            }
            // Also reached after a successful send, after a null location and after each caught
            // exception.
            Loading(false);

        }

        private object LoadDataTemplate()
        {
            // Row 0 holds the category and time labels overlaid, and row 1 holds the address. Row
            // 2 takes the leftover height, and row 3 is a one-unit white line between cells.
            ViewCell viewcell = new ViewCell();
            Grid thongtinluuhanh = new Grid()
            {
                RowSpacing = 0,
                Margin = new Thickness(5, 0, 5, 0),
                RowDefinitions =
                    {
                        new RowDefinition {Height = new GridLength(0, GridUnitType.Auto) },
                        new RowDefinition{ Height = new GridLength(0, GridUnitType.Auto)},
                        new RowDefinition {Height = new GridLength(1, GridUnitType.Star) } ,
                        new RowDefinition {Height = new GridLength(1) },
                    }
            };

            Label loaitin = new Label() { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Start, TextColor = Color.White };
            loaitin.SetBinding(Label.TextProperty, new Binding("loaitin"));
            // The 30-unit right margin keeps the category text from running under the
            // right-aligned time in the same cell.
            loaitin.Margin = new Thickness(0, 3, 30, 3);
            loaitin.SetBinding(Label.FontSizeProperty, new Binding("fontsize"));
            loaitin.VerticalTextAlignment = TextAlignment.Center;
            loaitin.HorizontalTextAlignment = TextAlignment.Start;
            thongtinluuhanh.Children.Add(loaitin, 0, 0);

            Label thoigian = new Label() { HorizontalTextAlignment = TextAlignment.End };
            thoigian.SetBinding(Label.TextProperty, new Binding("thoigian"));
            thoigian.TextColor = Color.White;
            thoigian.SetBinding(Label.FontSizeProperty, new Binding("fontsize2"));
            // The time text is aligned to the bottom of row 0 while the category text is centred,
            // so the two overlaid labels sit at different heights.
            thoigian.VerticalTextAlignment = TextAlignment.End;
            thoigian.Margin = new Thickness(0, 0, 0, 3);
            thoigian.HorizontalTextAlignment = TextAlignment.End;
            thongtinluuhanh.Children.Add(thoigian, 0, 0);

            Label diadiem = new Label();
            diadiem.SetBinding(Label.TextProperty, new Binding("diadiem"));
            diadiem.SetBinding(Label.FontSizeProperty, new Binding("fontsize2"));
            diadiem.VerticalTextAlignment = TextAlignment.Center;
            diadiem.Margin = new Thickness(0, 3, 0, 3);
            diadiem.HorizontalTextAlignment = TextAlignment.Start;
            diadiem.FontAttributes = FontAttributes.Italic;
            diadiem.TextColor = Color.White;
            thongtinluuhanh.Children.Add(diadiem, 0, 1);

            Label boder = new Label()
            {
                BackgroundColor = Color.White
            };
            // Row 3 has a height of 1, so the white background shows as a thin divider.
            thongtinluuhanh.Children.Add(boder, 0, 3);

            viewcell.View = thongtinluuhanh;
            return viewcell;
        }
    }
}
