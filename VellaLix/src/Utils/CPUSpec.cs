/*
 * Reads the processor's name, top clock speed and core count from WMI in the constructor, and
 * takes the logical processor count from the runtime.
 */
using System;

namespace VellaLix.Utils
{
    /// <summary>The processor this client runs on, read once through WMI.</summary>
    public class CPUSpec
    {
        public string CPU_Name { get; }
        public int CPU_MaxClockSpeed { get; }
        public int CPU_NumberOfCores { get; }
        public int CPU_NumberOfLogicalProcessors { get; }

        public CPUSpec()
        {
            CPU_Name = SysInfoUtil.Query("Win32_Processor", "Name");
            // A failed WMI read gives an empty string, which TryParse turns into 0, so 0 means the
            // value is unknown.
            int.TryParse(SysInfoUtil.Query("Win32_Processor", "MaxClockSpeed"), out int speed);
            int.TryParse(SysInfoUtil.Query("Win32_Processor", "NumberOfCores"), out int cores);
            CPU_MaxClockSpeed = speed;
            CPU_NumberOfCores = cores;
            CPU_NumberOfLogicalProcessors = Environment.ProcessorCount;
        }
    }
}
