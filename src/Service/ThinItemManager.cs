using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using myvehicles.Models;

namespace myvehicles.Service
{
    /// <summary>
    /// The app's one way to its backend: GET {ThinItemsUrl} with the key "code❖arg❖...".
    /// </summary>
    public class ThinItemManager
    {
        HttpClient client = new HttpClient();

        /// <summary>
        /// Any failure gives a ThinItem whose Id is null; callers retry once and then show
        /// "no connection".
        /// </summary>
        public async Task<ThinItem> GetDataAsync(string key)
        {
            try
            {
                string url = string.Format(ConstantsUrl.ThinItemsUrl, Uri.EscapeDataString(key));
                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    ThinItem item = JsonConvert.DeserializeObject<ThinItem>(content);
                    if (item != null)
                    {
                        return item;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            return new ThinItem();
        }
    }
}
