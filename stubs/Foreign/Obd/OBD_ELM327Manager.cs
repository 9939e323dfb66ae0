// Stand-in for an ELM327 OBD-II adapter (Bluetooth) and the program that talked to it. No adapter
// is connected: a request gets no reading, and ElmStatus says so.
using System.IO;
using System.Threading.Tasks;

namespace myvehicles.Models
{
    public class OBD_ELM327Manager
    {
        /// <summary>
        /// 0 while the VIN has not been read.
        /// </summary>
        public int GiTinh_6ConSo_17SoMa { get; set; }

        /// <summary>
        /// Queues the readings chosen in ObdCommands.
        /// </summary>
        public Task AddOBD_message(OBD_ELM327Manager obd)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sends the queued readings to the adapter. None is connected.
        /// </summary>
        public Task KetNoi_ObdMessage()
        {
            ObdRequestTask.ElmStatus = "Không có thiết bị OBD-II được kết nối";
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The last answers of the adapter.
    /// </summary>
    public static class ObdRequestTask
    {
        public static string ElmStatus = "";
        public static double ObdVoltage;
        public static string ObdVIN_1 = "";
        public static string ObdVIN_2 = "";
        public static string ObdVIN_3 = "";

        /// <summary>
        /// The adapter's socket; no adapter, so an empty stream.
        /// </summary>
        public static Stream mmInSocket = Stream.Null;
    }

    /// <summary>
    /// The trip reading of the adapter.
    /// </summary>
    public static class ObdConsumTrip
    {
        public static string Dist = "";
    }
}
