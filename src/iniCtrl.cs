/*
 * Keeps the game's settings in two integer tables, one for system options and one for key mapping,
 * and moves them to and from a Windows INI file through the kernel32 profile functions. The
 * constructor stores the file path and fills both tables with built-in defaults. load then
 * replaces each entry with the value stored under its key name, and falls back to the default when
 * the key is absent. save writes every entry back. Each entry is reached by an enum index into
 * parallel arrays, so the value, default and key-name arrays must match the enum's order and
 * length.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace ProjectFinalApocalypse_Config
{
    public class iniCtrl
    {
        /// <summary>
        /// Each value indexes iSystem, iSystemDefault and system_key at the same position.
        /// INI_KEY_COUNT must stay last because it sizes the arrays, so a new setting goes before
        /// it and needs a default and a key name at the matching index.
        /// </summary>
        public enum INI_SYSTEM_KEY_NAME
        {
            INI_KEY_SCREEN_WIDTH = 0,
            INI_KEY_SCREEN_HEIGHT = 1,
            INI_KEY_BIT_DEPTH = 2,
            INI_KEY_AUTO_FREAM_SKIP = 3,
            INI_KEY_ANTI_ALIAS = 4,
            INI_KEY_FULL_SCREEN = 5,
            INI_KEY_WAIT_TYPE = 6,
            INI_KEY_TRIPLE_BUFFER = 7,            
            INI_KEY_BGM_VOL = 8,
            INI_KEY_SE_VOL = 9,
            INI_KEY_EFFECT_SIMPLE = 10,
            INI_KEY_DEMOCAMERACANCEL = 11,
            INI_KEY_USE_XINPUT = 12,
            INI_KEY_COUNT = 13,
        };

        /// <summary>
        /// Indexes iKeyMapping, iKeyMappingDefault and key_mapping in parallel. INI_KEY_COUNT sizes
        /// them and must remain the last member.
        /// </summary>
        public enum INI_KEY_MAP_KEY_NAME
        {
            INI_KEY_DECIDE = 0,
            INI_KEY_CANCEL = 1,
            INI_KEY_JUMP = 2,
            INI_KEY_CANCEL2 = 3,
            INI_KEY_BOOST = 4,
            INI_KEY_W_CHANGE = 5,
            INI_KEY_LW_CHANGE = 6,
            INI_KEY_L_WEAPON = 7,
            INI_KEY_RW_CHANGE = 8,
            INI_KEY_R_WEAPON = 9,
            INI_KEY_BACK = 10,
            INI_KEY_PAUSE = 11,
            INI_KEY_L_LOCK = 12,
            INI_KEY_R_LOCK = 13,
            INI_KEY_COUNT = 14,
        };

        /// <summary>
        /// These counts size the value arrays and bound every loop. If a default or key-name array
        /// were shorter than its count, initialize, load and save would throw
        /// IndexOutOfRangeException.
        /// </summary>
        private const int iSystemParamCnt = (int)INI_SYSTEM_KEY_NAME.INI_KEY_COUNT;
        private const int iKeyMappingParamCnt = (int)INI_KEY_MAP_KEY_NAME.INI_KEY_COUNT;
            
        /// <summary>
	    /// システム情報
	    /// </summary>	
        public int[] iSystem = new int[iSystemParamCnt];

        /// <summary>
        /// システム情報デフォルト値
	    /// </summary>	
        private int[] iSystemDefault = new int[]
        {
            1280,   //INI_KEY_SCREEN_WIDTH = 0,
            720,    //INI_KEY_SCREEN_HEIGHT = 1,
            1,      //INI_KEY_BIT_DEPTH = 2,
            0,      //INI_KEY_AUTO_FREAM_SKIP = 3,
            0,      //INI_KEY_ANTI_ALIAS = 4,
            0,      //INI_KEY_FULL_SCREEN = 5,
            0,      //INI_KEY_WAIT_TYPE = 6,
            1,      //INI_KEY_TRIPLE_BUFFER = 7,
            100,    //INI_KEY_BGM_VOL = 8,
            100,    //INI_KEY_SE_VOL = 9,
            0,      //INI_KEY_EFFECT_SIMPLE = 10,
            0,      //INI_KEY_DEMOCAMERACANCEL = 11,
            0,      //INI_KEY_USE_XINPUT = 12,
        };

        /// <summary>
    	/// キーマッピング情報
	    /// </summary>	
        public int[] iKeyMapping = new int[iKeyMappingParamCnt];

        /// <summary>
    	/// キーマッピングデフォルト値
	    /// </summary>	
        private int[] iKeyMappingDefault = new int[]
        {
            0,      //INI_KEY_DECIDE = 0,
            1,      //INI_KEY_CANCEL = 1,
            0,      //INI_KEY_JUMP = 2,
            0,      //INI_KEY_CANCEL2 = 3,
            2,      //INI_KEY_BOOST = 4,
            0,      //INI_KEY_W_CHANGE = 5,
            4,      //INI_KEY_LW_CHANGE = 6,
            5,      //INI_KEY_L_WEAPON = 7,
            6,      //INI_KEY_RW_CHANGE = 8,
            7,      //INI_KEY_R_WEAPON = 9,
            0,      //INI_KEY_BACK = 10,
            9,      //INI_KEY_PAUSE = 11,
            10,     //INI_KEY_L_LOCK = 12,
            11      //INI_KEY_R_LOCK = 13,
        };

        /// <summary>
        /// システム情報キー
        /// </summary>
        private string[] system_key = new string[]
        {
            /* INI_KEY_SCREEN_WIDTH						=> */        "SCREEN_WIDTH",
            /* INI_KEY_SCREEN_HEIGHT					=> */        "SCREEN_HEIGHT",
            /* INI_KEY_BIT_DEPTH						=> */        "BIT_DEPTH",
            /* INI_KEY_AUTO_FREAM_SKIP					=> */        "AUTO_FREAM_SKIP",
            /* INI_KEY_ANTI_ALIAS						=> */        "ANTI_ALIAS",
            /* INI_KEY_FULL_SCREEN						=> */        "FULL_SCREEN",
            /* INI_KEY_WAIT_TYPE						=> */        "WAIT_TYPE",
            /* INI_KEY_TRIPLE_BUFFER					=> */        "TRIPLE_BUFFER",		
            /* INI_KEY_BGM_VOL							=> */        "BGM_VOL",
            /* INI_KEY_SE_VOL							=> */        "SE_VOL",
            /* INI_KEY_EFFECT_SIMPLE					=> */        "EFFECT_SIMPLE",
            /* INI_KEY_DEMOCAMERACANCEL					=> */        "DEMO_CAMERA_CANCEL",
            /* INI_KEY_USE_XINPUT						=> */        "USE_XINPUT",
        };

        /// <summary>
	    /// キーマッピング設定キー
	    /// </summary>	

        private string[] key_mapping = new string[]
        {
            /* INI_KEY_DECIDE	 		=> */        "DECIDE",
	        /* INI_KEY_CANCEL	 		=> */        "CANCEL",
	        /* INI_KEY_JUMP	 		    => */        "JUMP",
	        /* INI_KEY_CANCEL2 		    => */        "CANCEL2",
	        /* INI_KEY_BOOST 		    => */        "BOOST",
	        /* INI_KEY_W_CHANGE		    => */        "W_CHANGE",
	        /* INI_KEY_LW_CHANGE		=> */        "LW_CHANGE",
	        /* INI_KEY_L_WEAPON	        => */        "L_WEAPON",
	        /* INI_KEY_RW_CHANGE		=> */        "RW_CHANGE",
	        /* INI_KEY_R_WEAPON		    => */        "R_WEAPON",
	        /* INI_KEY_BACK 		    => */        "BACK",
	        /* INI_KEY_PAUSE		    => */        "PAUSE",
	        /* INI_KEY_L_LOCK		    => */        "L_LOCK",
	        /* INI_KEY_R_LOCK		    => */        "R_LOCK"
        };
        /// <summary>
        /// INIファイル名
        /// </summary>
        private string filename;


        /// <summary>
        /// The section names that getIniData and setIniData compare against. load and save use
        /// SCT_SYSTEM and SCT_KEY_MAP as the INI section headers.
        /// </summary>
        public const string SCT_SYSTEM = "SYSTEM";
        public const string SCT_GAME_CFG = "GAME_CONFIG";
        public const string SCT_KEY_MAP = "KEY_MAPPING";
        
        /// <summary>
        /// 使用ファイル名指定コンストラクタ
        /// </summary>
        /// <param name="filename"></param>
        public iniCtrl(string filename)
        {
            // The path is stored before initialize runs. initialize never reads the file, so after
            // construction both tables hold defaults until load is called.
            this.filename = filename;
            this.initialize();
        }

        #region API
        /// <summary>
        /// Copies the key's text into the buffer, truncated to nSize minus one characters. If the
        /// section or key is missing, it copies lpDefault instead. Returns the number of characters
        /// copied.
        /// </summary>
        [DllImport("KERNEL32.DLL")]
        public static extern uint GetPrivateProfileString(
            string lpAppName,
            string lpKeyName,
            string lpDefault,
            StringBuilder lpReturnedString,
            uint nSize,
            string lpFileName);

        /// <summary>
        /// Bound to the ANSI entry point, so the value comes back as raw bytes rather than as a
        /// managed string.
        /// </summary>
        [DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileStringA")]
        public static extern uint GetPrivateProfileStringByByteArray(
            string lpAppName,
            string lpKeyName,
            string lpDefault,
            byte[] lpReturnedString,
            uint nSize,
            string lpFileName);

        /// <summary>
        /// Returns the key's value parsed as an integer, or nDefault when the key is missing.
        /// </summary>
        [DllImport("KERNEL32.DLL")]
        public static extern uint GetPrivateProfileInt(
            string lpAppName,
            string lpKeyName,
            int nDefault,
            string lpFileName);

        /// <summary>
        /// Creates the file, section or key as needed and overwrites an existing value. Returns
        /// nonzero on success.
        /// </summary>
        [DllImport("KERNEL32.DLL")]
        public static extern uint WritePrivateProfileString(
            string lpAppName,
            string lpKeyName,
            string lpString,
            string lpFileName);
        #endregion

        #region Function
        /// <summary>
        /// INIデータ取得
        /// </summary>
        /// <param name="section"></param>
        /// <param name="iKey"></param>
        /// <returns></returns>
        public int getIniData(string section, int iKey)
        {
            // Zero is returned when the section matches neither known name.
            int param = 0;

            // The comparison is ordinal and case-sensitive, so "system" matches nothing. iKey is
            // not range-checked, and an index outside the table throws. For example,
            // getIniData("SYSTEM", 8) reads the BGM_VOL entry, which is 100 by default.
            if (SCT_SYSTEM.Equals(section))
            {
                param = iSystem[iKey];
            }
            if (SCT_KEY_MAP.Equals(section))
            {
                param = iKeyMapping[iKey];
            }
            return param;
        }

        /// <summary>
        /// INIデータ設定
        /// </summary>
        /// <param name="section"></param>
        /// <param name="iKey"></param>
        /// <param name="param"></param>
        public void setIniData(string section, int iKey, int param)
        {
            // An unrecognised section name is ignored silently and nothing is stored.
            if (SCT_SYSTEM.Equals(section))
            {
                iSystem[iKey] = param;
            }
            if (SCT_KEY_MAP.Equals(section))
            {
                iKeyMapping[iKey] = param;
            }
        }

        
        /// <summary>
        /// INIファイルロード
        /// </summary>
        public void load()
        { 
            for (int index = 0; index < iSystemParamCnt; index++)
            {
                // A fresh 16-character buffer is used for each key, so a stored value longer than
                // 15 characters is cut short before parsing.
                StringBuilder buff = new StringBuilder(16);
                // The built-in default is passed as text, so a missing key yields, for example,
                // "1280" for SCREEN_WIDTH and parses back to the same number.
                GetPrivateProfileString(SCT_SYSTEM, system_key[index], this.iSystemDefault[index].ToString(), buff, 16, this.filename);
                // Int32.Parse throws FormatException on non-numeric text, such as "abc" or a key
                // present with an empty value. The method then stops partway, and entries before
                // the bad key are already updated while the later ones keep their previous values.
                iSystem[index] = System.Int32.Parse(buff.ToString()); 
            }

            // Same read, fall back and parse pattern as the system loop, but for the KEY_MAPPING
            // section. For example, a missing PAUSE key loads its default of 9.
            for (int index = 0; index < iKeyMappingParamCnt; index++)
            {
                StringBuilder buff = new StringBuilder(16);
                GetPrivateProfileString(SCT_KEY_MAP, key_mapping[index], this.iKeyMappingDefault[index].ToString(), buff, 16, this.filename);
                iKeyMapping[index] = System.Int32.Parse(buff.ToString()); 
            }
        }

        /// <summary>
        /// INIファイルセーブ
        /// </summary>
        public void save()
        {
            // Every entry is written, including unchanged defaults, so after a save the file lists
            // all 13 system keys and all 14 mapping keys. Each value is a separate call that
            // updates the file on disk.
            for (int index = 0; index < iSystemParamCnt; index++)
            {
                WritePrivateProfileString(SCT_SYSTEM, system_key[index], iSystem[index].ToString(), this.filename);
            }
            // Key mapping values go under their own section with the names from key_mapping, in
            // enum order.
            for (int index = 0; index < iKeyMappingParamCnt; index++)
            {
                WritePrivateProfileString(SCT_KEY_MAP, key_mapping[index], iKeyMapping[index].ToString(), this.filename);
            }
        }

        /// <summary>
        /// ライブラリ初期化
        /// </summary>
        public void initialize()
        {
            // Only the in-memory tables are reset to the defaults and the file is left untouched.
            // Calling save afterwards writes the defaults out, replacing whatever the file held.
            for (int index = 0; index < iSystemParamCnt; index++)
            {
                iSystem[index] = this.iSystemDefault[index];
            }
            for (int index = 0; index < iKeyMappingParamCnt; index++)
            {
                iKeyMapping[index] = this.iKeyMappingDefault[index];
            }
        }
        #endregion

    }
}
