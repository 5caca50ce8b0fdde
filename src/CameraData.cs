/*
 * Holds one camera's saved settings and runtime flags as a serializable object; temperature fields
 * are in hundredths of a degree. The segment count, thresholds and polynomial coefficients start
 * from AppConst and are read by BaseMonitorInfo.estimateCenter. SetWLeptonParam derives the
 * correction step and its interval from a single rate value.
 */
using System;

namespace PDCViewer
{
	[Serializable()]
	public class CameraData
	{
		public int CamDispCtrlIndex = -1;
		/// <summary>
		/// NonSerialized keeps the recording and IP-connection flags out of the saved settings, so
		/// they come back false after loading.
		/// </summary>
		[NonSerialized]
		public bool isRec = false;
		[NonSerialized]
		public bool isIPConnect = false;
		public int notExistCount = 0;
		public bool isExist = false;
		public bool isReverse = false;
		public ImageAngle angle = ImageAngle.Angle0;
		public bool CloudPiEnable = false;
		public int monitoringDelta = 0;
		public bool cautionFFC = false;
		public bool enableAlert = false;
		public bool enableAlertRec = false;

		public string ModuleSerial = AppConst.initModuleSerial;
		public string Serial = "";
		public string CameraName = "";
		public string LeptonVer = "";
		public string CloudPiUid = "";
		public int CloudPiPort = -1;
		public string CloudPiPass = "";
		public ViewMode viewMode = ViewMode.Temp_Natural;
		public int[] ThermalRange = { AppConst.initThermalRangeLow, AppConst.initThermalRangeMiddle, AppConst.initThermalRangeHigh };
		public int TrimTop = 0;
		public int TrimBottom = 0;
		public int TrimLeft = 0;
		public int TrimRight = 0;
		public int monitoringTemp = -AppConst.ABSOL_ZERO;
		public int alertDiffTemp = 250;
		public int alertTime = 5;
		public int CaseLepton = AppConst.initCaseLepton;
		public int[] ThreLepton = { AppConst.initThreLepton1, AppConst.initThreLepton2, AppConst.initThreLepton3, AppConst.initThreLepton4 };
		/// <summary>
		/// Five rows of three coefficients, cubic term first. estimateCenter picks a row by segment
		/// index, so rows beyond CaseLepton - 1 are not used.
		/// </summary>
		public float[,] KLepton = {	{AppConst.initKLepton1_2, AppConst.initKLepton1_1, AppConst.initKLepton1_0},
									{AppConst.initKLepton2_2, AppConst.initKLepton2_1, AppConst.initKLepton2_0},
									{AppConst.initKLepton3_2, AppConst.initKLepton3_1, AppConst.initKLepton3_0},
									{AppConst.initKLepton4_2, AppConst.initKLepton4_1, AppConst.initKLepton4_0},
									{AppConst.initKLepton5_2, AppConst.initKLepton5_1, AppConst.initKLepton5_0} };
		public int WLepton = AppConst.initWLepton;	//（仕様追加用）Lepton温度補正パラメータ
		public int digitsTempBase = AppConst.initDigitsTempBase;	// Digits測定温度補正制御（-3.00℃～＋3.00℃）

		public int stepTempWLepton = AppConst.initStepTempWLepton;	//（仕様追加用）温度補正パラメータ
		public int stepTimeWLepton = AppConst.initStepTimeWLepton;	//（仕様追加用）時間補正パラメータ

		public double[] WaterPoint = { 166.0, 186.0 };

		public CascadeFile cascadeFile = AppConst.initCascadeFile;
		public CascadeFileFr cascadeFileFr = AppConst.initCascadeFileFr;

		public CameraData()
			: this("", "")
		{
		}
		
		public CameraData(String serial, String camName)
		{
			Serial = serial;

			CameraName = camName;
		}

		/// <summary>
		/// Lepton温度補正パラメータ
		/// </summary>
		/// <param name="wlepton"></param>
		public void SetWLeptonParam(int wlepton)
		{
			WLepton = wlepton;
			// 制御用温度補正
			if (WLepton < 0)
			{
				stepTempWLepton = -10;
				// The step takes the sign of the rate, so the interval comes out positive: WLepton
				// -5 gives round(-36000000 / -5) = 7200000, and 20 on the last branch gives
				// 1800000. A zero rate skips the division and restores the default 180000.
				stepTimeWLepton = (int)Math.Round((double)(3600000 * stepTempWLepton) / WLepton);
			}
			else if(WLepton == 0)
			{
				stepTempWLepton = 0;
				stepTimeWLepton = AppConst.initStepTimeWLepton;
			}
			else
			{
				stepTempWLepton = 10;
				stepTimeWLepton = (int)Math.Round((double)(3600000 * stepTempWLepton) / WLepton);
			}
		}
	}
}
