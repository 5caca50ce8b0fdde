/*
 * Holds fixed defaults and limits shared across the viewer: sensor frame sizes, temperature values
 * in hundredths of a degree, the initial segment thresholds and polynomial coefficients copied
 * into each CameraData, calibration steps, timing values and compile-time feature switches.
 */
namespace PDCViewer
{
	class AppConst
	{
		public const string initModuleSerial = "00000000-00000000-00000000-00000000";
        public const string CAM_BY_IP_NAME = "@CAM_IP_ADDR";

		/// <summary>
		/// Temperatures are kept as integers in hundredths of a degree, so -ABSOL_ZERO (-27315)
		/// serves as the marker for a value that has not been measured or set.
		/// </summary>
		public const int ABSOL_ZERO = 27315;			// 絶対零度：273.15℃ * 100

		public const int THERMAL_WIDTH = 160;
		public const int THERMAL_HEIGHT = 120;
		public const int THERMAL_WIDTH_S = 80;
		public const int THERMAL_HEIGHT_S = 60;
		
		public const int initDigitsTempBase = 0;
		public const int minDigitsTempBase = 3000;
		public const int maxDigitsTempBase = 3700;

		public const int initThermalRangeLow = 3150;
		public const int initThermalRangeMiddle = 3600;
		public const int initThermalRangeHigh = 3950;

		/// <summary>
		/// Three segments need only two boundaries, so only the first two thresholds are non-zero.
		/// Coefficient rows 1 to 3 match the 160-wide table built into
		/// BaseMonitorInfo.estimateCenter, and rows 4 and 5 stay zero.
		/// </summary>
		public const int initCaseLepton = 3;
		public const int initThreLepton1 = 1700;
		public const int initThreLepton2 = 2000;
		public const int initThreLepton3 = 0;
		public const int initThreLepton4 = 0;
        public const float initKLepton1_2 = 0.0066f;
		public const float initKLepton1_1 = -0.3298f;
		public const float initKLepton1_0 = 5.5758f;
		public const float initKLepton2_2 = 0.0045f;
		public const float initKLepton2_1 = -0.2575f;
		public const float initKLepton2_0 = 4.9799f;
		public const float initKLepton3_2 = 0.0013f;
		public const float initKLepton3_1 = -0.1090f;
		public const float initKLepton3_0 = 3.2656f;
		public const float initKLepton4_2 = 0f;
		public const float initKLepton4_1 = 0f;
		public const float initKLepton4_0 = 0f;
		public const float initKLepton5_2 = 0f;
		public const float initKLepton5_1 = 0f;
		public const float initKLepton5_0 = 0f;

		/// <summary>
		/// A step of 50 with limits of ±200 allows at most four steps each way, which matches
		/// tapLimitCalibration.
		/// </summary>
		public const int stepCalibration = 50;
		public const int tapLimitCalibration = 4;
		public const int limitCalibrationTop = 200;
		public const int limitCalibrationBottom = -200;

		public const int initWLepton = 0;
		public const int initULepton = 0;
		public const int initStepTempWLepton = 10;
		public const int initStepTimeWLepton = 180000;

		public const int LONG_PRESS_TIME_MS = 700;

		public const int LOG_TIMER_DEFAULT = 50;

		public const string DEFAULT_COLOR_MODE = "adapt";

		public const CascadeFile initCascadeFile = CascadeFile.Cascade_FrontalFace;
		public const CascadeFileFr initCascadeFileFr = CascadeFileFr.Cascade_FrDefault;

		public const double withinAdjustTime = 60.0;

		public const int DEFAULT_SEARCH_TIMEOUT_MS = 5000;	// Function モード
		public const int LONG_SEARCH_TIMEOUT_MS = 8000;		// Search 読み込み時の Timeout 用
	
		public const bool OUTPUT_LOG = false;
		public const bool USB_Relay = false;
		public const bool Face_Detect = false;
		public const bool Only_Natural = false;
	}
}
