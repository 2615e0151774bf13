/*
 * Platform control of screen brightness (read, set, maximize) and of the torch (on, off, toggle).
 */
namespace BelreMex.Services
{
    /// <summary>
    /// ライトと画面の明るさ
    /// </summary>
    public interface IFlashLight
    {
        float GetBrightness();
        void SetBrightness(float brightness);
        void SetMaxBrightness();
        void TorchModeOn();
        void TorchModeOff();
        void TorchToggle();
    }
}
