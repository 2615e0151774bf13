namespace BelreMex.Items
{
    /// <summary>
    /// Profile answers given at the first launch.
    /// </summary>
    public class UserProfiles
    {
        public string UserId { get; set; }
        public int CityCode { get; set; }
        public int Sex { get; set; }
        public int BirthYear { get; set; }
        public int IsLocation { get; set; }
    }
}
