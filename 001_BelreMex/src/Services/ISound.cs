namespace BelreMex.Services
{
    /// <summary>
    /// 音の再生 (止めるまで繰り返す)
    /// </summary>
    public interface ISound
    {
        void Initialize();
        void Play(string fileName);
        void Stop();
    }
}
