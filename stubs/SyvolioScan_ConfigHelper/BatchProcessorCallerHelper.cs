// Stand-in for the maker's SyvolioScan_ConfigHelper assembly (not to be had): the flag that tells
// the batch processor GaldeTia called it, saved in a small settings file in the current directory.
using System.IO;

namespace SyvolioScan_ConfigHelper
{
    public static class BatchProcessorCallerHelper
    {
        public static bool GaldeTiaCaller;

        public static void Save()
        {
            File.WriteAllText(Path.Combine(Directory.GetCurrentDirectory(), "BatchProcessorCaller.ini"), GaldeTiaCaller.ToString());
        }
    }
}
