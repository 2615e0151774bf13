namespace BelreMex.Services
{
    /// <summary>
    /// ライトの種類 (番号は OnToolLightPlay{n} の文言に使われる)
    /// </summary>
    public enum FlashType
    {
        Torch,
        Screen,
        FlashLight,
        Sos,
        SosFlash
    }
}
