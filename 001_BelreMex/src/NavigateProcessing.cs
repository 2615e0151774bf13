/*
 * Debounces actions: RunPossible grants the first call, then refuses further calls for 0.3 seconds
 * until a timer clears the shared flag.
 */
using System;
using Xamarin.Forms;

namespace BelreMex
{
    /// <summary>
    /// 画面遷移が0.3秒以内に無いかを知るクラス
    /// </summary>
    public class NavigateProcessing
    {
        /// <summary>
        /// プロセス中か
        /// </summary>
        bool IsProcessing { get; set; } = false;

        /// <summary>
        /// プロセスを実行する
        /// </summary>
        /// <returns>プロセスが実行できる場合True</returns>
        public bool RunPossible()
        {
            if (this.IsProcessing)
            {
                return false;
            }
            else
            {
                this.IsProcessing = true;

                Device.StartTimer(TimeSpan.FromSeconds(0.3), () => {

                    this.IsProcessing = false;
                    // Returning false stops the timer, so each accepted call clears the flag
                    // exactly once.
                    return false;
                });

                return true;
            }
        }
    }
}
