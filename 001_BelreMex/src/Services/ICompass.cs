using System;

namespace BelreMex.Services
{
    /// <summary>
    /// 方位センサー。端末の向き (北から時計回りの度) を通知する
    /// </summary>
    public interface ICompass
    {
        event EventHandler<double> HeadingChanged;
        /// <summary>センサーが無ければFalse</summary>
        bool Start();
        void Stop();
    }
}
