// Stand-in for the Azure backend of the OBD add-car program (another program of the same maker).
// No Azure service is there: choosing or updating a car does nothing, and the OBD kit check
// answers that the device cannot be identified.
using System.Threading.Tasks;

namespace myvehicles.Models
{
    public class AzureManager
    {
        public static AzureManager AzureManagerInstance { get; } = new AzureManager();

        public Task ChonOto(int idOto)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// 0 = kit known, 1 = kit known after a notice; -1 = the device cannot be identified.
        /// </summary>
        public Task<int> KiemTraOBD(string myUID)
        {
            return Task.FromResult(-1);
        }

        public Task updateOtos(string myUID, int idOto, string nhienLieu, string soKm)
        {
            return Task.CompletedTask;
        }
    }
}
