/*
 * Holds one legend entry for a group of pins or polygons. The constructor fixes every value except
 * IsToggled, which stays writable so the legend's switch can record whether the group is shown.
 * Tag carries any caller object along with the entry.
 */
using Xamarin.Forms;

namespace BelreMex.Items
{
    /// <summary>
    /// 地図の凡例の項目 (ピンやポリゴンの Group ごとの表示切替)
    /// </summary>
    public class MapPinItems
    {
        public MapPinItems(int id, string name, string detail, int order, string icon, Color color, bool isToggled, bool toggleVisible, object tag)
        {
            Id = id;
            Name = name;
            Detail = detail;
            Order = order;
            Icon = icon;
            Color = color;
            IsToggled = isToggled;
            ToggleVisible = toggleVisible;
            Tag = tag;
        }

        public int Id { get; }
        public string Name { get; }
        public string Detail { get; }
        /// <summary>
        /// Order is only stored here; the legend page sorts its rows by Id, not by this value.
        /// </summary>
        public int Order { get; }
        /// <summary>アイコンの画像名</summary>
        public string Icon { get; }
        public Color Color { get; }
        /// <summary>表示する (凡例のスイッチが書き換える)</summary>
        public bool IsToggled { get; set; }
        /// <summary>スイッチを表示する</summary>
        public bool ToggleVisible { get; }
        public object Tag { get; }
    }
}
