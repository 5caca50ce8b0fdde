/*
 * Tracks one monitored point's temperature readings and derives values from them. Each reading
 * passed to setPrevVal updates a moving average and a standard deviation over the last five
 * values. Each reading passed to setCautionBuf records flags against the base temperature, and a
 * status is settled only when all five recent flags share a bit; checkAlert turns that status into
 * an alert type. The estimateCenter overloads convert a monitor value into an estimated centre
 * temperature using piecewise cubic coefficients plus the display offset mDelta.
 */
using System;
using System.Windows;
using System.Runtime;

namespace PDCViewer
{
	class BaseMonitorInfo
	{
        private const bool _OUTPUT_LOG = false;	// Log用

		public enum CautionTempStatus
		{
			None = 0,
			Lower = 1,
			Higher = 2,
			Low1 = 3,
			High1 = 4,
			Low2 = 5,
			High2 = 6
		};

		private enum LOW_THRE
		{
			Lepton25 = 500,
			Lepton35 = 1000
		};

		private const int THERMAL_WIDTH = 160;
		private const int THERMAL_WIDTH_S = 80;

		public System.Windows.Point MonitoringPoint = new System.Windows.Point(MONITORING_POS_X, MONITORING_POS_Y);
		/// <summary>
		/// All temperature fields are in hundredths of a degree, and -ABSOL_ZERO marks a value that
		/// has not been set; isSetBeforeFFCAve and setCautionBuf test for exactly that marker.
		/// </summary>
		int mTempValue = -AppConst.ABSOL_ZERO;	// モニタ値
		int mBaseTempValue = -AppConst.ABSOL_ZERO;	// 基準温度 Live：ベース 地球：測定温度
		int mDelta = 0;							// 表示上の補正値
		public System.DateTime FFCStartTime = System.DateTime.MinValue;
		int mBeforeFFCAve = -AppConst.ABSOL_ZERO;
		int mBeforeFFCCenter = -AppConst.ABSOL_ZERO;

		public int mULepton = 0;

		// モニタ値の移動平均 Live 用
		public const int MONITORING_PREV_NUM_MAX = 5;
		/// <summary>
		/// Window of the latest readings with index 0 newest. mPrevNum counts valid entries up to
		/// five, and mAve and mStdDev stay -1 until the first reading arrives.
		/// </summary>
		int mPrevNum = 0;
		int[] mPrevVal = new int[MONITORING_PREV_NUM_MAX];
		double mAve = -1.0;
		double mStdDev = -1.0;

		// 温度異常検出 Live 用
		public const int CAUTION_BUF_NUM_MAX = 5;
		/// <summary>
		/// Flag bytes for the latest readings, newest first. The status is evaluated only once
		/// mCautionBufNum reaches five.
		/// </summary>
		int mCautionBufNum = 0;
		byte[] mCautionBuf = new byte[CAUTION_BUF_NUM_MAX];
		CautionTempStatus mCautionStatus = CautionTempStatus.None;

		// 補正の割合
		public const long AFTER_FFC_TIME = 30000;
		public const double AFTER_FFC_DIFF_WEIGHT = 0.8;

		public const int MONITORING_LOW_TEMP = 1500;			// 監視対象下限 15℃
		public const int MONITORING_HIGH_TEMP = 3500;			// 監視対象上限 35℃
		public const int CAUTION_LOW1 = -500;					// この値以下は Caution レベル1×2
		public const int CAUTION_HIGH1 = 500;					// ------"-------------------×3
		public const int CAUTION_LOW2 = -1000;					// この値以下は Caution レベル2×4
		public const int CAUTION_HIGH2 = 1000;					// ------"-------------------×5 

		/// <summary>
		/// Each caution state has its own bit, so ANDing the five buffered flags leaves only the
		/// bits that every reading shares.
		/// </summary>
		public const byte CAUTION_NONE_BIT = 0x40;
		public const byte CAUTION_LOWER_BIT = 0x20;
		public const byte CAUTION_HIGHER_BIT = 0x10;
		public const byte CAUTION_LOW1_BIT = 0x08;
		public const byte CAUTION_HIGH1_BIT = 0x04;
		public const byte CAUTION_LOW2_BIT = 0x02;
		public const byte CAUTION_HIGH2_BIT = 0x01;

		private const int MONITORING_POS_X = 3;
		private const int MONITORING_POS_Y = 3;

		public BaseMonitorInfo()
		{
			for (int i = 0; i < MONITORING_PREV_NUM_MAX; i++)
			{
				mPrevVal[i] = -AppConst.ABSOL_ZERO;
				mCautionBuf[i] = CAUTION_NONE_BIT;
			}

			MonitoringPoint = new System.Windows.Point(MONITORING_POS_X, MONITORING_POS_Y);
		}

		/// <summary>
		/// モニタ値
		/// </summary>
		public int getTempValue()
		{
			return mTempValue;
		}

		/// <summary>
		/// モニタ値
		/// </summary>
		public void setTempValue(int temp)
		{
			// A point with a negative coordinate means monitoring is off, so the unset marker is
			// stored instead of the reading.
			if(isSetPoint())
			{
				mTempValue = temp;
			}
			else
			{
				//	 モニタリングオフの時
				mTempValue = -AppConst.ABSOL_ZERO;
			}
		}

		/// <summary>
		/// 基準温度
		/// Live：ベース温度 地球モード：測定時の温度
		/// </summary>
		public int getBaseTempValue()
		{
			return mBaseTempValue;
		}

		/// <summary>
		/// 基準温度
		/// Live：ベース温度 地球モード：測定時の温度
		/// </summary>
		public void setBaseTempValue(int temp)
		{
			mBaseTempValue = temp;
		}

		/// <summary>
		/// 温度表示上の補正値
		/// </summary>
		public int getDelta()
		{
			return mDelta;
		}

		/// <summary>
		/// 温度表示上の補正値
		/// </summary>
		public void setDelta(int thermal)
		{
			mDelta = thermal;
		}

		/// <summary>
		/// 温度表示上の補正値
		/// </summary>
		public void addDelta(int diff)
		{
			mDelta += diff;
		}

		/// <summary>
		/// シャッター合図前の平均値
		/// </summary>
		public int getBeforeFFCAve()
		{
			return mBeforeFFCAve;
		}

		/// <summary>
		/// 平均値をシャッター前の平均値としてメンバ変数に格納。
		/// </summary>
		public void setBeforeFFCAve()
		{
			// Truncates the current moving average toward zero. If no reading has been added yet,
			// mAve is -1 and -1 is stored.
			mBeforeFFCAve = (int)mAve;
		}

		/// <summary>
		/// 中心値
		/// </summary>
		public int getBeforeFFCCenter()
		{
			return mBeforeFFCCenter;
		}

		/// <summary>
		/// 中心値
		/// </summary>
		public void setBeforeFFCCenter(int thermal)
		{
			mBeforeFFCCenter = thermal;
		}

		public void setBeforeFFCAve(int thermal)
		{
			mBeforeFFCAve = thermal;
		}

		public bool isSetFFCStartTime()
		{
			return FFCStartTime != System.DateTime.MinValue;
		}

		public void resetFFCStartTime()
		{
			FFCStartTime = System.DateTime.MinValue;
		}

		public bool isFFCWaiting()
		{
			if (isSetFFCStartTime())
			{
				// True only during the 30000 ms after FFCStartTime was set. Once that time has
				// passed, or when no start time is set, the result is false.
				if ((System.DateTime.Now - FFCStartTime).TotalMilliseconds > AFTER_FFC_TIME)
				{
					return false;
				}

				return true;
			}

			return false;
		}

		public int getAfterFFCDiff()
		{
			// Example: an average of 3100 against a saved pre-shutter average of 3000 gives
			// (int)(0.8 * 100) = 80. The cast truncates toward zero.
			return (int)(AFTER_FFC_DIFF_WEIGHT * (mAve - mBeforeFFCAve));	// 80%以下の値で補正に使用
		}

		public int getPrevNum()
		{
			return mPrevNum;
		}

		public int getPrevVal()
		{
			return mPrevVal[0];
		}

		public void setPrevVal(int val)
		{
			int sum = 0;
			
			// Readings below absolute zero are ignored, and the window, average and deviation stay
			// as they were.
			if (val < -AppConst.ABSOL_ZERO)
			{
				return;
			}

			// 一つ前から値を移動
			for (int i = 0; i < mPrevNum; i++)
			{
				int work = mPrevNum - 1 - i;
				// Shifts from the oldest entry down to index 1, so nothing is overwritten before
				// it is copied. When the window is full, index 4 fails this test, so the oldest
				// value is dropped and left out of the sum.
				if (work < MONITORING_PREV_NUM_MAX - 1)
				{
					mPrevVal[work + 1] = mPrevVal[work];
					sum += mPrevVal[work];
				}
			}

			mPrevVal[0] = val;
			sum += mPrevVal[0];
			mPrevNum++;
			if (mPrevNum > MONITORING_PREV_NUM_MAX)
			{
				mPrevNum = MONITORING_PREV_NUM_MAX;
			}

			// The sum holds the kept values plus the new one, so the average covers the current
			// window only. The deviation below divides by the count, not by the count minus one.
			// Example: readings 3000 then 3100 give mAve 3050 and mStdDev 50.
			mAve = (double)sum / mPrevNum;

			// 標準偏差
			double dblAdd = 0.0;
			for (int i = 0; i < mPrevNum; i++)
			{
				dblAdd += (mPrevVal[i] - mAve) * (mPrevVal[i] - mAve);
			}
			mStdDev = Math.Sqrt(dblAdd / mPrevNum);
		}

        public void setCautionBuf(int val)
		{
			if(val < -AppConst.ABSOL_ZERO)
            {
				return;
            }

			// 一つ前から値を移動
			for (int i = 0; i < mCautionBufNum; i++)
			{
				int work = mCautionBufNum - 1 - i;
				if (work < CAUTION_BUF_NUM_MAX - 1)
				{
					mCautionBuf[work + 1] = mCautionBuf[work];
				}
			}

			// The new flag starts empty and gets a low or high bit only when the reading is more
			// than 1000 below or above the base. With no base set, every new flag becomes
			// CAUTION_NONE_BIT.
			mCautionBuf[0] = 0;
			if(mBaseTempValue != -AppConst.ABSOL_ZERO)
            {
				// 温度異常侯補
				if (val < mBaseTempValue + CAUTION_LOW2)
				{
					// Caution その2 低い
					mCautionBuf[0] |= CAUTION_LOW2_BIT;
				}

				if (val > mBaseTempValue + CAUTION_HIGH2)
				{
					// Caution その2 高い
					mCautionBuf[0] |= CAUTION_HIGH2_BIT;
				}
			}
			
			if(mCautionBuf[0] == 0)
			{
				mCautionBuf[0] = CAUTION_NONE_BIT;
			}

			mCautionBufNum++;
			if (mCautionBufNum > CAUTION_BUF_NUM_MAX)
			{
				mCautionBufNum = CAUTION_BUF_NUM_MAX;
			}

			// The status is recomputed only once five flags are buffered, from the bits common to
			// all five. Example: with base 3600, five readings under 2600 leave CAUTION_LOW2_BIT
			// and give Low2. If any of the five is CAUTION_NONE_BIT, the AND is zero, no branch
			// matches and the previous status is kept.
			if (mCautionBufNum == CAUTION_BUF_NUM_MAX)
            {
				byte tmp = mCautionBuf[0];
				for (int i = 1; i < mCautionBufNum; i++)
				{
					tmp = (byte)((tmp & mCautionBuf[i])&0xff);
				}

				// The checks run in a fixed priority: None first, then Lower, Higher, the level-2
				// bits and finally the level-1 bits.
				if((tmp & CAUTION_NONE_BIT) == CAUTION_NONE_BIT)
				{
					mCautionStatus = CautionTempStatus.None;
				}
				else if ((tmp & CAUTION_LOWER_BIT) == CAUTION_LOWER_BIT)
				{
					mCautionStatus = CautionTempStatus.Lower;
				}
				else if ((tmp & CAUTION_HIGHER_BIT) == CAUTION_HIGHER_BIT)
				{
					mCautionStatus = CautionTempStatus.Higher;
				}
				else if ((tmp & CAUTION_LOW2_BIT) == CAUTION_LOW2_BIT)
                {
					mCautionStatus = CautionTempStatus.Low2;
				}
				else if ((tmp & CAUTION_HIGH2_BIT) == CAUTION_HIGH2_BIT)
                {
					mCautionStatus = CautionTempStatus.High2;
				}
				else if ((tmp & CAUTION_LOW1_BIT) == CAUTION_LOW1_BIT)
                {
					mCautionStatus = CautionTempStatus.Low1;
				}
				else if ((tmp & CAUTION_HIGH1_BIT) == CAUTION_HIGH1_BIT)
                {
					mCautionStatus = CautionTempStatus.High1;
				}
			}

			return;
		}

		// 移動平均値を取得
		public double getAve()
		{
			return mAve;
		}

		public bool isSetBeforeFFCAve()
		{
			if (mBeforeFFCAve == -AppConst.ABSOL_ZERO)
			{
				return false;
			}

			return true;
		}

		public void resetBeforeFFC()
		{
			mBeforeFFCAve = -AppConst.ABSOL_ZERO;
			mBeforeFFCCenter = -AppConst.ABSOL_ZERO;

			return;
		}

		public void resetInfo()
		{
			// Negative coordinates switch monitoring off, so setTempValue stores the unset marker
			// until a new point is assigned. The base temperature, the pre-shutter centre value
			// and the caution buffer are kept.
			MonitoringPoint.X = -1;
			MonitoringPoint.Y = -1;
			mDelta = 0;

			mBeforeFFCAve = -AppConst.ABSOL_ZERO;

			mPrevNum = 0;
			for (int i = 0; i < MONITORING_PREV_NUM_MAX; i++)
			{
				mPrevVal[i] = -AppConst.ABSOL_ZERO;
			}
			mAve = -1;
			mStdDev = -1;

			FFCStartTime = System.DateTime.MinValue;
		}

		/// <summary>
		/// Unlike resetInfo, this clears only the moving-average window and leaves the point, the
		/// offset and the shutter state as they are.
		/// </summary>
		public void clearInfo()
		{
			mPrevNum = 0;
			for (int i = 0; i < MONITORING_PREV_NUM_MAX; i++)
			{
				mPrevVal[i] = -AppConst.ABSOL_ZERO;
			}
			mAve = -1;
			mStdDev = -1;
		}

		public bool isSetPoint()
		{
			if (MonitoringPoint.X < 0 || MonitoringPoint.Y < 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 係数による温度補正。センサ中心の温度を算出。
		/// </summary>
		/// <param name="monitor">モニタ値</param>
		public int estimateCenter(int monitor, int thermal_width)
		{
			// Row 0 of each table serves 80-wide sensors with five segments and four thresholds.
			// Row 1 serves other widths with three segments.
			int[] caseNum = { 5, 3 };
			int[,] ThreHold = { { 900, 1200, 1700, 2200 }, { 1700, 2000, 0, 0 } };
			double[,,] kLepton = { { { 0.0880, -1.7586, 11.9180 }, 
									 { 0.0384, -1.0438,  9.4639 }, 
									 { 0.0061, -0.2991,  5.1705 }, 
									 { 0.0028, -0.1805,  4.1072 }, 
									 { 0.0000, -0.0405,  2.4015 } },
									 { { 0.0066, -0.3298,  5.5758 }, 
									   { 0.0045, -0.2575,  4.9799 }, 
									   { 0.0013, -0.1090,  3.2656 }, 
									   { 0.0000,  0.0000,  0.0000 }, 
									   { 0.0000,  0.0000,  0.0000 } } };
			// Cubic a*v^3+b*v^2+c*v in degrees, back to hundredths, plus mDelta. Example,
			// 160-wide, reading 1500 (v=15): segment 0 gives (0.0066*15-0.3298)*15+5.5758 =
			// 2.1138, *15 = 31.707 -> 3170.
			double val = monitor / 100.0;	// 理論値を算出するため、浮動小数に変換

			int width = (thermal_width == THERMAL_WIDTH_S ? 0 : 1);
			int idx;
			// Picks the first segment whose threshold is at or above the reading, or the last
			// segment when none is. For row 1 the loop tests only the first two thresholds, so its
			// zero entries are never compared.
			for(idx = 0; idx < caseNum[width] - 1; idx++)
            {
				if(monitor <= ThreHold[width, idx])
                {
					break;
                }
            }

			return (int)((((kLepton[width, idx, 0] * val + kLepton[width, idx, 1]) * val + kLepton[width, idx, 2]) * val) * 100) + mDelta;
		}

		public int estimateCenter(int monitor, CameraData cameraData)
		{
			double val = monitor / 100.0;	// 理論値を算出するため、浮動小数に変換
			int thre, thre1;

			// The lower bound thre1 is mULepton times 100 when mULepton is positive, so 15 gives
			// 1500. Otherwise it sits 600 below the first threshold when that threshold exceeds
			// 1200, or else takes a fixed floor chosen by the Lepton version.
			if (mULepton <= 0)
			{
				if (cameraData.LeptonVer == "2.5")
				{
					if (cameraData.ThreLepton[0] > 1200)
					{
						thre1 = cameraData.ThreLepton[0] - 600;
					}
					else
					{
						thre1 = (int)LOW_THRE.Lepton25;
					}
				}
				else
				{
					if (cameraData.ThreLepton[0] > 1200)
					{
						thre1 = cameraData.ThreLepton[0] - 600;
					}
					else
					{
						thre1 = (int)LOW_THRE.Lepton35;
					}
				}
			}
			else
			{
				thre1 = mULepton * 100;
			}

			// Readings below the bound are evaluated at the bound with segment 0. Example with the
			// default first threshold 1700, which gives a bound of 1100: a reading of 900 uses v =
			// 11.0 and gives (int)(30.2126 * 100) = 3021, plus mDelta.
			if (monitor < thre1)
			{
				val = thre1 / 100.0;
				thre = 0;
			}
			else
			{
				int idx;
				// Segment choice works as in the width-based overload but uses the camera's
				// CaseLepton and ThreLepton. With the defaults, 1800 picks segment 1 and 2500
				// picks segment 2.
				for (idx = 0; idx < cameraData.CaseLepton - 1; idx++)
				{
					if (monitor <= cameraData.ThreLepton[idx])
					{
						break;
					}
				}
				thre = idx;
			}

			return (int)((((cameraData.KLepton[thre, 0] * val + cameraData.KLepton[thre, 1]) * val + cameraData.KLepton[thre, 2]) * val) * 100) + mDelta;
		}

		public int estimateCenter(int monitor, CameraStatusData cameraStatusData)
		{
			double val = monitor / 100.0;
			int thre, thre1;

			if (mULepton <= 0)
			{
				// Same steps as the CameraData overload, except that sensor width picks the
				// fallback floor, with 80-wide getting the lower one. The thresholds, segment
				// count and coefficients come from the status data.
				if (cameraStatusData.thermalWidth == THERMAL_WIDTH_S)
				{
					if (cameraStatusData.Threshold[0] > 1200)
					{
						thre1 = cameraStatusData.Threshold[0] - 600;
					}
					else
					{
						thre1 = (int)LOW_THRE.Lepton25;
					}
				}
				else
				{
					if (cameraStatusData.Threshold[0] > 1200)
						{
						thre1 = cameraStatusData.Threshold[0] - 600;
					}
					else
					{
						thre1 = (int)LOW_THRE.Lepton35;
					}
				}
			}
			else
			{
				thre1 = mULepton * 100;
			}

			if (monitor < thre1)
			{
				val = thre1 / 100.0;
				thre = 0;
			}
			else
			{
				int idx;
				for (idx = 0; idx < cameraStatusData.CaseNum - 1; idx++)
				{
					if (monitor <= cameraStatusData.Threshold[idx])
						{
						break;
					}
				}
				thre = idx;
			}
			
			return (int)((((cameraStatusData.KLepton[thre, 0] * val + cameraStatusData.KLepton[thre, 1]) * val + cameraStatusData.KLepton[thre, 2]) * val) * 100) + mDelta;
		}

		public CameraDisplayControl.AlertType checkAlert()
		{
			// Low and high at the same level map to one alert type per level, and None gives NONE.
			CameraDisplayControl.AlertType type = CameraDisplayControl.AlertType.NONE;
			switch (mCautionStatus)
			{
				case CautionTempStatus.Lower:
				case CautionTempStatus.Higher:
					type = CameraDisplayControl.AlertType.TOO_LOW_HIGH;
					break;
				case CautionTempStatus.Low1:
				case CautionTempStatus.High1:
					type = CameraDisplayControl.AlertType.PLUS_MINUS1;
					break;
				case CautionTempStatus.Low2:
				case CautionTempStatus.High2:
					type = CameraDisplayControl.AlertType.PLUS_MINUS2;
					break;
			}

			return type;
		}
	}
}
