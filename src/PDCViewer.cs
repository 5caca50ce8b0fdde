/*
 * Holds the value sets for view mode, alert threshold and duration, frame rate, image rotation and
 * face-detection classifier choice; none of them carries behaviour.
 */
namespace PDCViewer
{
	public enum ViewMode
	{
		Temp_Only = 0,
		Temp_Natural = 1, //カメラの動画 + 室温（改良)
		Temp_Edge = 2,    //エッジ抽出 + 室温（改良)
		Temp_Digits = 3   //カメラの動画 + 輝度（CdcViewer 互換)
	}
	public enum AlertTemp
	{
		/// <summary>
		/// Each value is the degree figure in its name times 100, e.g. 2.5 gives 250.
		/// </summary>
		AlertTemp_1_5deg = 150
		, AlertTemp_2_0deg = 200
		, AlertTemp_2_5deg = 250
		, AlertTemp_3_0deg = 300
		, AlertTemp_3_5deg = 350
	}
	/// <summary>警報音の持続時間</summary>
	public enum AlertTime
	{
		/// <summary>
		/// Values are seconds, except Manual, which uses -1.
		/// </summary>
		AlertTime_Immediate = 0
		, AlertTime_5sec = 5
		, AlertTime_10sec = 10
		, AlertTime_60sec = 60
		, AlertTime_Manual = -1
    }

	public enum FrameRate
	{
		High = 0
		, Mid = 1
		, Low = 2
    }

    /// <summary>画像の回転角度</summary>
    public enum ImageAngle
    {
        Angle0 = 0,
        Angle90 = 90,
        Angle180 = 180,
        Angle270 = 270
    }

	/// <summary>画像処理 Face detection で利用する分類器のファイル名</summary>
	public enum CascadeFile
	{
		Cascade_FrontalFace = 0
		, Cascade_ProfileFace = 1
		, Cascade_ProfileFaceReverse = 2
		, Cascade_ProfileFaceBoth = 3
		, Cascade_FrontalProfileBoth = 4
	}
	public enum CascadeFileFr
	{
		/// <summary>
		/// Unnumbered, so these run 0 to 4 in declaration order.
		/// </summary>
		Cascade_FrDefault
		, Cascade_FrAlt
		, Cascade_FrLbp
		, Cascade_FrLbpImp
		, Cascade_FrVisionAry
	}
}
