/*
 * Unpacks one camera status block. The thermal size is passed in, and each field is read from a
 * fixed byte offset of buff, multi-byte values high byte first, with a default whenever buff is
 * too short to hold it. The calibration set, made of case number, thresholds and coefficients, is
 * read from the block unless the case number reads zero, in which case all of it comes from the
 * AppConst defaults. CameraDisplayControl uses the size, FFC state, warming-up flag, U
 * temperature, FPA and housing temperatures, and the parallax shift, roll and scale.
 */
using System;

namespace PDCViewer
{
    class CameraStatusData
    {
        public int thermalWidth, thermalHeight;
        public byte[] ModuleSerialNum = new byte[16]; //Serial番号（ 16桁文字、終端NULL）
        public int FrameCount = 0; //フレームカウンタ
        public int FPA_Temp = 0; //レプトンアッセンブリ温度（ACC周辺の温度）
        public int Housing_Temp = 0; //レプトン筺体温度
        public int FFCState = 0; //0:FFC未実施, 1:FFC実施中, 2:FFC完了, 3:ステータスに該当せず（エラー）
        public int doneFFC; //最後に実施したFFCのフレームカウンタ値
        public double ShiftHor; //ホライゾンタルシフト値（補正量 -127～+127pixel）
        public double ShiftVer; //バーチカルシフト値（補正量 -127～+127pixel）
        public double Roll; //ロール（補正量-12.7～+12.7degree）
        public double Scale; //スケール（補正量-1.27～+1.27）
        public int TrimTop; //トップ切り取りライン本数
        public int TrimBottom; //ボトム切り取りライン本数
        public int TrimLeft; //レフト切り取りライン本数
        public int TrimRight; //ライト切り取りライン本数
        public int CaseNum = AppConst.initCaseLepton; //Lepton 使用形態（ケース1～6　0～5、ステータスに該当せず 3）
        public int[] Threshold = new int[4]; //閾値温度
        #region 設定無し　…の場合
        public int[] initThreLepton = {AppConst.initThreLepton1, AppConst.initThreLepton2, AppConst.initThreLepton3, AppConst.initThreLepton4}; //初期
        #endregion 設定無し
        public float[,] KLepton = new float[5, 3]; //温度補正係数 5行3列（①：正常温度範囲 ②：スイッチ制御温度範囲 ③：ファンスピード大OFF範囲 ④～⑤：スペア）
        #region 設定無し　…の場合
        public float[,] initKLepton = {{AppConst.initKLepton1_2, AppConst.initKLepton1_1, AppConst.initKLepton1_0},
                                       {AppConst.initKLepton2_2, AppConst.initKLepton2_1, AppConst.initKLepton2_0},
                                       {AppConst.initKLepton3_2, AppConst.initKLepton3_1, AppConst.initKLepton3_0},
                                       {AppConst.initKLepton4_2, AppConst.initKLepton4_1, AppConst.initKLepton4_0},
                                       {AppConst.initKLepton5_2, AppConst.initKLepton5_1, AppConst.initKLepton5_0}}; //初期
        #endregion 設定無し
        public bool WarmingUpFlg; //1:待機中, 0:運転中、
        public int WLepton; //Wind speed
        public int ULepton; //アッセンブリーのU温度

        public CameraStatusData(int tWidth, int tHeight, byte[] buff)
        {
            thermalWidth = tWidth;
            thermalHeight = tHeight;

            //① Serial番号（ 16桁文字、終端NULL）
            for (int b = 0; b < 16; b++)
            {
                // A byte beyond the end of buff is 0, so a 20-byte buff gives bytes 14 to 19 and
                // ten zeros.
                ModuleSerialNum[b] = (buff.Length >= 15 + b) ? buff[14 + b] : (byte)0;
            }

            //② フレームカウンタ
            FrameCount = buff.Length >= 48 ? (buff[47] << 16 | buff[44] << 8 | buff[45]) : 0;
            // Integer division, so a counter of 100 becomes 33.
            if (thermalWidth == AppConst.THERMAL_WIDTH_S) FrameCount = FrameCount / 3;

            //③ レプトンアッセンブリ温度（ACC周辺の温度）
            FPA_Temp = buff.Length >= 54 ? ((buff[52] << 8) | buff[53]) : 0;

            //④ レプトン筺体温度
            if (buff.Length >= 58)
            {
                // Big-endian 16-bit value from bytes 56 and 57.
                int temp_HT = (buff[56] << 8) | buff[57];
                Housing_Temp = temp_HT == 0 ? FPA_Temp : temp_HT; //筐体温度が 0の場合、FPA_Tempを適用する．
            }
            else
            {
                Housing_Temp = 0;
            }

            //⑤ FFC ステータス
            FFCState = buff.Length >= 12 ? (buff[11] & 0x30) >> 4 : 3;

            //⑥ 最後に実施したFFCのフレームカウンタ値
            doneFFC = buff.Length >= 324 ? ((buff[322] & 0xFF) << 8 | buff[323] & 0xFF) : 0;
            
            //⑦ シフト量
            ShiftHor = buff.Length >= 325 ? (sbyte)buff[324] : 0.0;
            // Shifts are signed bytes, so 0xFF reads as -1 pixel and the range is -128 to 127.
            ShiftVer = buff.Length >= 326 ? (sbyte)buff[325] : 0.0;
            // Example: byte 0xFB is -5, giving Roll -0.5 degrees; a Scale byte of 10 gives 1.10,
            // and a short buff leaves Scale at 1.0.
            Roll = buff.Length >= 327 ? (sbyte)buff[326] * 0.1 : 0.0;
            Scale = buff.Length >= 328 ? ((sbyte)buff[327] * 0.01) + 1 : 1.0;

            //⑧ トリミング量
            TrimTop = buff.Length >= 319 ? buff[318] : 0;
            // Trim counts are plain unsigned bytes 318 to 321.
            TrimBottom = buff.Length >= 320 ? buff[319] : 0;
            TrimLeft = buff.Length >= 321 ? buff[320] : 0;
            TrimRight = buff.Length >= 322 ? buff[321] : 0;
            
            //⑨ ケース番号 (ステータスに該当せず 3)
            int caseNum = buff.Length >= 250 ? (((buff[248] & 0xFF) << 8) | buff[249] & 0xFF) : AppConst.initCaseLepton; //Lepton 使用形態（ケース1～6　0～5、ステータスに該当せず 3）
            // When buff is shorter than 250 bytes, this test is made on initCaseLepton itself. A
            // zero takes every default and ignores bytes 250 to 317.
            if (caseNum == 0) //初期のオール0状態
            {
                CaseNum = AppConst.initCaseLepton;
                for (int i = 0; i < 4; i++) Threshold[i] = initThreLepton[i];
                for (int i = 0; i < 5; i++)
                {
                    KLepton[i, 0] = initKLepton[i,0];
                    KLepton[i, 1] = initKLepton[i, 1];
                    KLepton[i, 2] = initKLepton[i, 2];
                }
            }
            else //オール0状態でない場合
            {
                CaseNum = caseNum;
                //⑩ 閾値温度
                for (int i = 0; i < 4; i++)
                {
                    // Big-endian 16-bit values at 250, 252, 254 and 256; each falls back to its
                    // own default alone.
                    Threshold[i] = buff.Length >= 252 + 2 * i ? ((buff[250 + 2 * i] & 0xFF) << 8 | buff[251 + 2 * i] & 0xFF) : initThreLepton[i];
                }
                //⑪ 温度補正係数
                for (int i = 0; i < 5; i++)
                {
                    // Five rows of 12 bytes from byte 258, three big-endian 32-bit values per row,
                    // each times 0.000001; row 4 ends at byte 317, just before the trim bytes.
                    // Example: 00 0F 42 40 is 1000000, giving 1.0. A set top bit gives a negative
                    // int and so a negative coefficient.
                    KLepton[i, 0] = buff.Length >= 262 + 12 * i ? 0.000001f * ((buff[258 + 12 * i] & 0xFF) << 24 | (buff[259 + 12 * i] & 0xFF)<< 16 | (buff[260 + 12 * i] & 0xFF)<< 8 | buff[261 + 12 * i] & 0xFF) : initKLepton[i, 0];
                    KLepton[i, 1] = buff.Length >= 266 + 12 * i ? 0.000001f * ((buff[262 + 12 * i] & 0xFF) << 24 | (buff[263 + 12 * i] & 0xFF) << 16 | (buff[264 + 12 * i] & 0xFF) << 8 | buff[265 + 12 * i] & 0xFF) : initKLepton[i, 1];
                    KLepton[i, 2] = buff.Length >= 270 + 12 * i ? 0.000001f * ((buff[266 + 12 * i] & 0xFF) << 24 | (buff[267 + 12 * i] & 0xFF) << 16 | (buff[268 + 12 * i] & 0xFF) << 8 | buff[269 + 12 * i] & 0xFF) : initKLepton[i, 2];
                }
            }

            //⑫ 装置の稼動状態
            WarmingUpFlg = buff.Length >= 248 && ((buff[246] & 0xFF) << 8 | buff[247] & 0xFF) == 15;
            
            //⑬ Wind Speed
            if (buff.Length >= 246)
            {
                // The bytes are swapped before BitConverter, so on a little-endian machine byte
                // 244 is the high byte of a signed 16-bit value.
                WLepton = BitConverter.ToInt16(new byte[] { buff[245], buff[244] }, 0);
            }
            else
            {
                WLepton = 0;
            }

            //⑭ アッセンブリーのU温度
            if (buff.Length >= 244)
            {
                // Read the same way as WLepton, with byte 242 as the high byte.
                ULepton = BitConverter.ToInt16(new byte[] { buff[243], buff[242] }, 0);
            }
            else
            {
                ULepton = 0;
            }
        }
    }
}
