/*
 * Plain destination record for route guidance; Altitude is kept as text, like the shelter data's
 * altitude field.
 */
namespace BelreMex.Items
{
    /// <summary>
    /// ルート案内の目的地
    /// </summary>
    public class RouteNavigationItems
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>標高</summary>
        public string Altitude { get; set; }
    }
}
