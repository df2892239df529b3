/*
 * Holds integer constants: dialog button result codes, bit masks choosing which buttons a retry
 * dialog shows, and result codes for folder compare and copy steps.
 */
namespace AppWebcUpdate
{

    class AbResultCode
    {
        public const int ResultOK = 0;
        public const int Finish  = 8100;		//Finishボタンを押して処理を終了
        public const int Continue = 8200;		//Continueボタンを押して処理を継続
        public const int Retry = 8300;			//Retryボタンを押して処理を継続
        public const int Cancel = 8400;			//Cancelボタンを押して処理を終了
        public const int Ignore = 8500;			//Ignoreボタンを押して処理を継続
        public const int Suspend = 8600;		//Suspendボタンを押して処理を継続
        public const int Reboot = 8700;			//Rebootボタンを押して再起動
        public const int TimerCancel = 9000;	//タイマーキャンセル
        public const int NG = 10000;
        
    };
    
    class AbRetryMode
    {
        public const int AbRetryMsk = 0x00FF0000;            // リトライボタン表示の有無
        public const int AbSuspendMsk = 0x0000FF00;          // 一時停止ボタン表示の有無
        /// <summary>
        /// Gives 0x00FFFF00. The two masks cover separate bytes, so the OR keeps both.
        /// </summary>
        public const int AbRtModeMsk = (AbRetryMsk | AbSuspendMsk);
        /// <summary>
        /// This bit is in the low byte, outside AbRtModeMsk, so it can be set together with the
        /// retry and suspend bits.
        /// </summary>
        public const int AbReberoot = 0x00000002;            // リブートボタン表示の有無の設定
    };

    class FolderCompareCode
    {
        public const int FolderEx = 0;
        public const int FolderMake = 2;
        public const int CompareOK = 4;
        public const int CompareNG = 8;
        /// <summary>
        /// Copy results reuse the compare values (4 and 8), so a copy result and a compare result
        /// cannot be told apart by value alone.
        /// </summary>
        public const int CopyOK = CompareOK;
        public const int CopyNG = CompareNG;
        public const int CopyImperfect = 16;
    };



}
