/*
 * Applies command-line settings to an INI file through iniCtrl, then prints every system and
 * key-mapping entry. The file is loaded first, so keys not named on the command line keep their
 * file values, or the defaults if the file is missing. Changes are written with save before the
 * printout reads the values back from memory.
 */
using System;

namespace ProjectFinalApocalypse_Config.Example
{
    /// <summary>
    /// Loads FILE with iniCtrl, sets each SECTION KEY VALUE given (or the defaults), saves it and
    /// prints every entry as it reads back.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With no FILE argument, the usage goes to standard error and the exit code is 1.
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: example FILE [SECTION KEY VALUE]... | FILE defaults");
                return 1;
            }
            iniCtrl ini = new iniCtrl(args[0]);
            ini.load();
            // The word defaults only counts when it is the sole argument after FILE; anywhere else
            // it would be parsed as a section name.
            if (args.Length == 2 && args[1] == "defaults")
            {
                ini.initialize();
            }
            else
            {
                // A trailing partial triple is ignored: with 6 arguments, index 1 takes arguments
                // 1 to 3, then 4 + 2 < 6 fails, so arguments 4 and 5 are dropped.
                for (int index = 1; index + 2 < args.Length; index += 3)
                {
                    // KEY is a numeric index, not a name; a non-numeric KEY or VALUE throws
                    // FormatException before anything is saved.
                    ini.setIniData(args[index], int.Parse(args[index + 1]), int.Parse(args[index + 2]));
                }
            }
            ini.save();

            // Casting the loop index back to the enum prints the member name, with INI_KEY_COUNT
            // as the exclusive bound.
            for (int index = 0; index < (int)iniCtrl.INI_SYSTEM_KEY_NAME.INI_KEY_COUNT; index++)
            {
                Console.WriteLine($"{iniCtrl.SCT_SYSTEM} {(iniCtrl.INI_SYSTEM_KEY_NAME)index} {ini.getIniData(iniCtrl.SCT_SYSTEM, index)}");
            }
            for (int index = 0; index < (int)iniCtrl.INI_KEY_MAP_KEY_NAME.INI_KEY_COUNT; index++)
            {
                Console.WriteLine($"{iniCtrl.SCT_KEY_MAP} {(iniCtrl.INI_KEY_MAP_KEY_NAME)index} {ini.getIniData(iniCtrl.SCT_KEY_MAP, index)}");
            }
            return 0;
        }
    }
}
