/*
 * Process-wide static flags: each one keeps its value until some code sets it again. All of them
 * start false, so nothing is asked for until a caller turns a flag on.
 */
namespace myvehicles.Models
{
    /// <summary>
    /// Which readings the next OBD-II request asks the adapter for; each flag turns one on.
    /// </summary>
    public static class ObdCommands
    {
        /// <summary>
        /// These are plain fields, so setting one sends no request and raises no change notice. A
        /// flag stays set for later requests unless the caller clears it.
        /// </summary>
        public static bool Do_VIN;
        public static bool Do_Voltage;
        public static bool Do_RunTime;
        public static bool Do_NhienLieuLaiXe;
        public static bool Do_Rpm;
        public static bool Do_Speed;
        public static bool Do_Online_Capacity;
        public static bool Do_Online_Consumption;
        public static bool Do_Protocol;
        public static bool Do_CellVol;
        public static bool Do_EngineHours;
        public static bool Do_LoadPercent;
        public static bool Do_Test;
        public static bool Do_NhienLieuDo;
        public static bool Do_MaF;
        public static bool Do_InTakeTemp;
        public static bool Do_Air;
        public static bool Do_Ect;
        public static bool Do_Load;
        public static bool Do_RemainCarTooSmall;
        public static bool Do_RemainCarSUV;
        public static bool Do_RemainCarBigLuxury;
        public static bool Do_TPS_Percent;
        public static bool Do_Intake_Manifold_Pressure;
        public static bool Do_Intake_Air_Temp;
        public static bool Do_Engine_Loa;
        public static bool Do_Engine_Coolant_Temp;
        public static bool Do_Maf_Air_Flow_Rate;
        public static bool Do_Throttle_Position;
        public static bool Do_Fuel_Type;
        public static bool Do_TinhToanDoLit;
    }
}
