using System;

namespace myvehicles.Services
{
    /// <summary>
    /// The device's in-app store. The implementation sets Settings.IsPro / BoQuaQuangCao before
    /// it raises the events.
    /// </summary>
    public interface IInAppService
    {
        void PurchaseProduct(string productId);
        void RestoreProducts();
        event Action OnPurchaseProduct;
        event Action OnRestoreProducts;
    }
}
