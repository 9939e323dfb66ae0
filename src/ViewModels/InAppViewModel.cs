using System;
using System.Collections.Generic;
using myvehicles.StaticClasses;

namespace myvehicles.ViewModels
{
    /// <summary>
    /// Keeps the purchase state (V.I.P, skip ads) in Application.Properties: saved when the app
    /// sleeps and read back before any page is built. A product once owned stays owned: the
    /// settings store may hold a purchase made after the last save, so restoring never clears a flag.
    /// </summary>
    public class InAppViewModel
    {
        public void RestoreState(IDictionary<string, object> dictionary)
        {
            if (dictionary.ContainsKey("IsPro") && Convert.ToBoolean(dictionary["IsPro"]))
            {
                Settings.IsPro = true;
            }
            if (dictionary.ContainsKey("BoQuaQuangCao") && Convert.ToBoolean(dictionary["BoQuaQuangCao"]))
            {
                Settings.BoQuaQuangCao = true;
            }
        }

        public void SaveState(IDictionary<string, object> dictionary)
        {
            dictionary["IsPro"] = Settings.IsPro;
            dictionary["BoQuaQuangCao"] = Settings.BoQuaQuangCao;
        }
    }
}
