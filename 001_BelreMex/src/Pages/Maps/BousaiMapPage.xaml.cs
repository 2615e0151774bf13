/*
 * Shows a disaster-prevention map that stacks shelter pins, evacuation-site polygons, optional
 * hazard tile overlays and an optional offline base map on one Google map. The constructor links
 * the BousaiMap and EvacuationSiteMap helpers to this page and map, centres the camera on the last
 * known position, and shows the hazard button only when a per-language hazard layer list loads
 * from local storage. LoadingAsync fills the helpers' map data once. Later handlers read the
 * helpers' toggled pins, polygons and toggle items to build the search lists and the legend.
 * Hazard and offline tiles are read from zip archives as each tile is requested, and both the add
 * and the remove paths find these layers on the map by their TileLayer Tag strings.
 */
using System;
using BelreMex.Views;
using BelreMex.Items;
using BelreMex.Localization;
using BelreMex.Common;
using BelreMex.Pages.Maps.Layers;
using BelreMex.Services;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using System.IO.Compression;
using System.Linq;
using Plugin.Geolocator;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;

namespace BelreMex.Pages.Maps
{
    /// <summary>
    /// 防災マップ画面
    /// </summary>
    public partial class BousaiMapPage : BaseContentPage
    {
        /// <summary>
        /// 地図レイヤーリスト
        /// </summary>
        public List<MapLayerItems> LayerItems { get; private set; }

        /// <summary>
        /// 防災地図オブジェクト
        /// </summary>
        /// <value>The bousai map service.</value>
        private BousaiMap BousaiMap { get; set; } = new BousaiMap();

        /// <summary>
        /// 避難場所オブジェクト
        /// </summary>
        /// <value>The evacuation site map service.</value>
        private EvacuationSiteMap EvacuationSiteMap { get; set; } = new EvacuationSiteMap();

        /// <summary>
        /// ハザードマップサービス
        /// </summary>
        private IUnLimitedTile HazardMapService = DependencyService.Get<IUnLimitedTile>();

        /// <summary>
        /// ハザードマップサービス
        /// </summary>
        private ITileMap TileMapService = DependencyService.Get<ITileMap>();

        /// <summary>
        /// ハザードマップ用スライドシートビュー
        /// </summary>
        HazardSheetView SheetView { get; set; } = new HazardSheetView();

        /// <summary>
        /// Set by LoadingAsync after the first load, so the helpers' ChangeMap calls run only once
        /// per page instance even if LoadingAsync is called again.
        /// </summary>
        bool IsInstance = false;

        /// <summary>
        /// 防災地図・避難所画面クラス
        /// イベントの登録や初期表示、二重起動の防止を行う
        /// </summary>
        public BousaiMapPage()
        {
            InitializeComponent();

            // The Clsoe toolbar item created by InitializeComponent is taken out of ToolbarItems
            // so it does not appear on this page.
            ToolbarItems.Remove(Clsoe);

            // The user setting is stored as an int, and Enum.ToObject turns it into a MapType
            // without checking that the value is a defined member.
            Map.MapType = (MapType)Enum.ToObject(typeof(MapType),App.User.MapTypeBousai);

            // The camera is set only when location services are both available and enabled and a
            // last fix exists; otherwise the map keeps its default camera. .Result waits
            // synchronously for the lookup.
            if (CrossGeolocator.Current.IsGeolocationAvailable && CrossGeolocator.Current.IsGeolocationEnabled) {
                Plugin.Geolocator.Abstractions.Position position;
                position = CrossGeolocator.Current.GetLastKnownLocationAsync ().Result;
                if (position != null) {
                    Map.InitialCameraUpdate = CameraUpdateFactory.NewCameraPosition (new CameraPosition 
                        (new Xamarin.Forms.GoogleMaps.Position (position.Latitude, position.Longitude), Constants.Zoom));
                }
            }

            // Both helpers need the page and the map before LoadingAsync calls their ChangeMap,
            // which draws onto this map.
            BousaiMap.Page = this;
            BousaiMap.Map = Map;

            EvacuationSiteMap.Page = this;
            EvacuationSiteMap.Map = Map;

            // Closing the hazard sheet runs SheetView_Finish, which removes the hazard layers and
            // resets the map padding.
            SheetView.Finish += SheetView_Finish;

            // The hazard button stays hidden unless "hazard/<Lang>.json" exists and deserializes;
            // for example, Lang "ja" reads ja.json. If deserializing fails, the LayerItems
            // property stays null.
            Hazard.IsVisible = false;
            if (App.FileService.ExistsFile("hazard", App.User.Lang + ".json")) {
                string LayerString = App.FileService.LoadData("hazard", App.User.Lang + ".json");
                // This local shadows the LayerItems property and is copied into it only after a
                // successful deserialize.
                List<MapLayerItems> LayerItems;
                if (Functions.DeserializeObject<List<MapLayerItems>>(LayerString, out LayerItems))
                {
                    this.LayerItems = LayerItems;
                    Hazard.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Applies the stored map type in the same way as the constructor.
        /// </summary>
        private void App_ChangeMapTypeBousai(object sender, EventArgs e) {
            Map.MapType = (MapType)Enum.ToObject (typeof(MapType), App.User.MapTypeBousai);
        }

        //地図データ読込
        protected async override Task<bool> LoadingAsync() {
            // The first call loads both helpers' data. Every later call only returns true.
            if (IsInstance == false) {
                EvacuationSiteMap.ChangeMap ();
                BousaiMap.ChangeMap ();
            }
            IsInstance = true;
            return await Task.FromResult (true);
        }

        void Map_CameraIdled(object sender, Xamarin.Forms.GoogleMaps.CameraIdledEventArgs e)
        {
            // The alert shows when at least one BousaiMap toggle item is on and the zoom is at or
            // below DrawLimitZoomLevel. If MapToggleItems is null, the lifted comparison of null
            // with 0 is false, so the alert is hidden.
            Alert.IsVisible = (BousaiMap.MapToggleItems?.Where(x => x.Value.IsToggled)?.Count() > 0 && Map.CameraPosition.Zoom <= BousaiMap.DrawLimitZoomLevel);
        }

        //地図検索処理
        void Handle_Search_Clicked (object sender, EventArgs e)
        {
            // Returns without doing anything if App.Processing reports that another action is
            // still running.
            if (!App.Processing.RunPossible()) { return; }

            //避難所検索リスト
            var searchItems = new ObservableCollection<MapSearchItems> ();
            //現在地から近いリスト
            var locationItems = new ObservableCollection<MapSearchItems> ();
            // When location is off, position stays null, so every distance is 0 and every distance
            // text is "-".
            Plugin.Geolocator.Abstractions.Position position = null;
            if (CrossGeolocator.Current.IsGeolocationEnabled && CrossGeolocator.Current.IsGeolocationAvailable) {
                position = CrossGeolocator.Current.GetLastKnownLocationAsync ().Result;
            }
            double distance;
            //表示中の避難所 絞り込み
            foreach (var pin in BousaiMap.MapPins.Where(x => x.IsToggled)) {
                var shelter = pin.Tag as ShelterItems;
                distance = 0;
                var distanceText = "-";
                if (position != null) {
                    distance = GeoMath.GetDistance (shelter.Latitude, shelter.Longitude, position.Latitude, position.Longitude);
                    distanceText = GeoMath.GetDistance4Text (distance);
                }
                searchItems.Add (new MapSearchItems {
                    Id = shelter.ShelterId.ToString (),
                    Text = shelter.ShelterName,
                    OrderId = shelter.Classification,
                    GroupName = Translate.Get ($"ShelterClass{shelter.Classification}"),
                    DistanceMeter = distance,
                    Detail = shelter.Address,
                    Latitude = shelter.Latitude,
                    Longitude = shelter.Longitude,
                    Tag = shelter
                });
                locationItems.Add (new MapSearchItems {
                    Id = shelter.ShelterId.ToString (),
                    Text = shelter.ShelterName,
                    OrderId = distance,
                    GroupName = Translate.Get ("MapSearchLocationTitle"),
                    DistanceMeter = distance,
                    Detail = distanceText,
                    Latitude = shelter.Latitude,
                    Longitude = shelter.Longitude,
                    Tag = shelter
                });
            }
            // Toggled evacuation-site polygons are handled the same way, but all of them share the
            // "ShelterClass9" group, are ordered by Code, and show Ward as detail.
            foreach (var pol in EvacuationSiteMap.MapPolygons.Where(x => x.IsToggled)) {
                var evacuationSite = pol.Tag as EvacuationSiteItems;
                distance = 0;
                var distanceText = "-";
                if (position != null) {
                    distance = GeoMath.GetDistance (evacuationSite.Latitude, evacuationSite.Longitude, position.Latitude, position.Longitude);
                    distanceText = GeoMath.GetDistance4Text (distance);
                }
                searchItems.Add (new MapSearchItems {
                    Id = evacuationSite.Code.ToString (),
                    Text = evacuationSite.Name,
                    OrderId = evacuationSite.Code,
                    GroupName = Translate.Get ("ShelterClass9"),
                    DistanceMeter = distance,
                    Detail = evacuationSite.Ward,
                    Latitude = evacuationSite.Latitude,
                    Longitude = evacuationSite.Longitude,
                    Tag = evacuationSite
                });
                locationItems.Add (new MapSearchItems {
                    Id = evacuationSite.Code.ToString (),
                    Text = evacuationSite.Name,
                    OrderId = distance,
                    GroupName = Translate.Get ("MapSearchLocationTitle"),
                    DistanceMeter = distance,
                    Detail = distanceText,
                    Latitude = evacuationSite.Latitude,
                    Longitude = evacuationSite.Longitude,
                    Tag = evacuationSite
                });
            }

            //検索ページ
            var search = new MapSearchView (Translate.Get ("ShelterType"), searchItems, true);
            //表示位置ページ
            var locationSearch = new MapSearchView (Translate.Get ("MapSearchLocation"), locationItems, true);
            // The search page gets two tabs of views, one by type and one by distance. A tap in
            // either view goes to SearchPage_ListItemTapped.
            var searchPage = new MapSearchPage (new MapSearchView[] { search, locationSearch });
            searchPage.ListItemTapped += SearchPage_ListItemTapped;

            // The page is wrapped in a NavigationPage so the modal has a themed title bar.
            Navigation.PushModalAsync (new Xamarin.Forms.NavigationPage (searchPage) { BarBackgroundColor = Constants.ThemeColor, BarTextColor = Constants.ThemeTitleColor }, App.Animation);
        }

        void SearchPage_ListItemTapped (object sender, ItemTappedEventArgs e)
        {
            //検索結果へカメラ移動
            var item = e.Item as MapSearchItems;
            // A tap that is not a MapSearchItems does nothing.
            if (item != null) {
                // The search modal closes without animation, then the map moves to the tapped item
                // at zoom 15.
                Map.Navigation.PopModalAsync(false);
                Map.MapPinMove (item.Latitude, item.Longitude, 15);
            }
        }

        //凡例表示
        void Handle_Legend_Clicked (object sender, EventArgs e)
        {
            if (!App.Processing.RunPossible()) { return; }

            // The toggle items of both helpers are merged into one dictionary. Dictionary.Add
            // throws ArgumentException if both helpers use the same key.
            Dictionary<string, MapPinItems> MapToggleItems = new Dictionary<string, MapPinItems> ();
            foreach (var item in BousaiMap.MapToggleItems) {
                MapToggleItems.Add (item.Key, item.Value);
            }
            foreach (var item in EvacuationSiteMap.MapToggleItems) {
                MapToggleItems.Add (item.Key, item.Value);
            }

            var legendPage = new MapLegendPage (Translate.Get ("Legend"),
                MapToggleItems.Values.ToList (),MapLegendPage.Order.Ascending,null);
            // When the legend closes, both helpers redraw so that toggles changed in the legend
            // appear on the map; the null arguments are passed as sender and event args.
            legendPage.Close += (sender2, e2) => { 
                BousaiMap.OnMarkerRefresh(null,null);
                EvacuationSiteMap.OnPolygonRefresh(null,null);
            };
            Navigation.PushPopupAsync (legendPage,false);
        }

        // openstreetmap出典
        void Handle_Click_Chiriin(object sender, EventArgs e) {
            if (!App.Processing.RunPossible()) { return; }
            Browser.OpenAsync (new Uri ("https://www.openstreetmap.org/copyright"));
        }

        void Handle_Hazard_Clicked(object sender, EventArgs e) {
            // The popup is built from LayerItems, which is loaded only when the hazard button is
            // visible.
            MapLayerPage layerSelectPage = new MapLayerPage(LayerItems);
            layerSelectPage.Changed += Handle_Layer_ChangeLayer;
            Device.BeginInvokeOnMainThread(() => Navigation.PushPopupAsync(layerSelectPage, App.Animation));
        }

        /// <summary>
        /// 地図レイヤーから地図を選択された時の処理
        /// ・現在表示中のハザードマップレイヤーを削除する
        /// ・新しく選択されたハザードマップを表示する
        /// </summary>
        /// <param name="sender">レイヤー情報</param>
        /// <param name="e">イベント引数</param>
        private void Handle_Layer_ChangeLayer(object sender, EventArgs e)
        {
            // 現在表示中のレイヤーを削除する
            string[] layers = LayerItems.Select(x => x.LayerName).ToArray();
            // First, the first tile layer whose Tag matches each hazard layer name is removed, so
            // the map is cleared of the previous hazard overlay before a new one is added.
            foreach(string layerName in layers)
            {
                TileLayer tileLayer = Map.TileLayers.Where(t => t.Tag.ToString().Equals(layerName))
                    .FirstOrDefault();
                if (tileLayer != null) 
                {
                    Map.TileLayers.Remove(tileLayer);
                }
            }

            MapLayerItems item = sender as MapLayerItems;
            // If sender is not a MapLayerItems, the method stops here, leaving no hazard overlay
            // on the map.
            if (item == null) { return; }

            // 選択されたハザードマップを表示する
            TileLayer layer = Map.TileLayers.Where(t => t.Tag.ToString().Equals(item.LayerName))
                .FirstOrDefault();
            if (layer == null)
            {
                // Each hazard layer reads from its own archive, "hazard/<Id>.zip".
                var tilePath = App.FileService.CreatePathToFile("hazard", $"{item.Id}.zip");
                // Hazardマップ描画
                TileLayer tileLayer = TileLayer.FromSyncImage((x, y, zoom) =>
                {
                    // GetHazardTile builds images at size 512 and treats zoom 16 as the deepest
                    // level stored in the archive. The 1024 is the tile size given to the layer.
                    return GetHazardTile(tilePath, x, y, zoom, 512, 16);
                }, 1024);
                
                tileLayer.ZIndex = item.Zindex;
                tileLayer.Tag = item.LayerName;
                // A transparency of 0.2 keeps the base map visible under the hazard tiles.
                tileLayer.Transparency = 0.2f;
                Map.TileLayers.Add(tileLayer);
                
                // スライダーバー表示
                SheetView.BindingContext = item;
                // The slide sheet is bound to the chosen layer and shown in ContentLayout.
                ShowSheetView(ContentLayout, SheetView);

                // 地図の下部余白を拡張して凡例を地図の外に表示させる
                Map.Padding = new Thickness(0, 0, 0, 60);
            }
        }

        void SheetView_Finish(object sender, EventArgs e)
        {
            // Reverses Handle_Layer_ChangeLayer: the padding is reset, the sheet is removed, each
            // hazard layer is removed by Tag, and the sheet's binding is cleared.
            Map.Padding = new Thickness(0, 0, 0, 0);

            // オーバーレイを削除
            RemoveSheetView(ContentLayout);

            // ハザードマップ削除
            string[] layers = LayerItems.Select(x => x.LayerName).ToArray();
            foreach(string layerName in layers)
            {
                TileLayer tileLayer = Map.TileLayers.Where(t => t.Tag.ToString().Equals(layerName))
                    .FirstOrDefault();
                if (tileLayer != null) {
                    Map.TileLayers.Remove(tileLayer);
                }
            }

            SheetView.BindingContext = null;
        }

        void SegControl_OnSegmentSelected(object sender, SegmentSelectEventArgs e)
        {
            // Any positive segment value turns on the offline map, and 0 or less turns it off.
            if (e.NewValue > 0)
            {
                // 新規にTileLayerを生成して挿入
                var tilePath = App.FileService.CreatePathToFile("offlinemap", "tiles.zip");
                TileLayer tileLayer = TileLayer.FromSyncImage((x, y, zoom) =>
                {
                    return GetTileMap(tilePath,x, y, zoom);
                }, 512);

                tileLayer.Tag = "OFFLINE_MAP";
                // The layer is inserted at index 0 so it sits ahead of the hazard layers in the
                // list. MapType None hides the online base map, and MaxZoom 15 limits zoom while
                // the offline map is shown.
                Map.TileLayers.Insert(0, tileLayer);
                Map.MaxZoom = 15f;
                Map.MapType = MapType.None;
            } else {
                // TileLayerを描画マップから削除
                TileLayer layer = Map.TileLayers.Where(t => t.Tag.ToString().Equals("OFFLINE_MAP"))
                    .FirstOrDefault();
                if (layer != null) {
                    Map.TileLayers.Remove(layer);
                }
                // Restores zoom up to 23 and the user's stored map type.
                Map.MaxZoom = 23f;
                Map.MapType = (MapType)Enum.ToObject(typeof(MapType), App.User.MapTypeBousai);
            }

            // 中央帯の表示/非表示処理
            ChirinPosChange(e.NewValue > 0, Map.Padding.Bottom);
        }

        /// <summary>
        /// 中央帯の表示位置変更処理
        /// 表示：Map下部の余白をなくし表示位置を上に動かす
        /// 非表示：Map下部の余白を元に戻し表示位置を下に動かす
        /// </summary>
        private void ChirinPosChange(bool isVisible, double paddingBottom)
        {
            if (isVisible)
            {
                // For example, with padding 60 the label's top is 86 above the parent's bottom; on
                // iOS the bottom safe-area inset is added to that.
                var bottomMargin = 26 + paddingBottom;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    Thickness area = this.On<iOS>().SafeAreaInsets();
                    bottomMargin += area.Bottom; // セーフエリアの高さ分余白追加
                }
                // Chiriin is added to the RelativeLayout again each time it is shown, at x 70 and
                // with its current width and height.
                ContentLayout.Children.Add(Chiriin,
                    Constraint.Constant(70),
                    Constraint.RelativeToParent((parent) =>
                    {
                        return parent.Height - bottomMargin; // 画面の高さ - bottomMargin にして下部に表示する
                    }),
                    Constraint.Constant(Chiriin.Width),
                    Constraint.Constant(Chiriin.Height)
                );
            }

            // The visibility change is queued on the main thread for both the show and the hide
            // case.
            Device.BeginInvokeOnMainThread(() => Chiriin.IsVisible = isVisible); // 表示状態変更
        }

        //地図レイヤ選択へ遷移
        void Handle_ChangeMap_Clicked (object sender, EventArgs e)
        {
            if (!App.Processing.RunPossible()) {
                return;
            }

            // ChangeMap is given as both callbacks, so either one applies the chosen type.
            var mapTypePage = new MapTypePage (Map.MapType,-1,ChangeMap,ChangeMap);
            Navigation.PushPopupAsync (mapTypePage, App.Animation);
        }


        void ChangeMap(object sender, EventArgs e) {
            MapType mapType;
            // The sender's string must parse as a MapType, either by name such as "Satellite" or
            // as a number; otherwise nothing changes. A valid type is applied, the area colour is
            // refreshed, and the type is saved as the user's setting.
            if (Enum.TryParse (sender.ToString (), out mapType)) {
                Map.MapType = mapType;
                Map.ChangeAreaColor ();
                App.User.ChangeMapTypeBousai ((int)mapType);
            }
        }


        /// <summary>
        /// 指定ズレベル、座標から地図データを返還する処理
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        /// <param name="zoom">Zoom.</param>
        private byte[] GetTileMap(string archives, int x, int y, int zoom)
        {
            // The archive is opened again for every tile request. Entries are looked up as
            // zoom/x/y.png, so zoom 14, x 14355, y 6451 reads "14/14355/6451.png".
            using (var zipArchive = ZipFile.OpenRead(archives))
            {
                string name = $"{zoom}/{x}/{y}.png";
                var entry = zipArchive.GetEntry(name);
                // A missing entry returns null, which gives no image for that tile.
                if (entry == null)
                {
                    return null;
                }

                using (var stream = entry.Open())
                using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    return memoryStream.ToArray();
                }
            }
        }

        /// <summary>
        /// ズームレベルが大きい（タイル座標が指定できない）場合は、拡大を行う
        /// (例: x,y共にzoomが16で額のタイル座標指定あり、z=17で2^(17-16)=2で割った値を取る
        /// zoom:17,x:114840 => x=57420
        /// ズームレベルが大きい場合はクリッピングを行う
        /// (例: x,y共にzoomが16で額のタイル座標指定あり、z=17で2^(17-16)=2で割って余りを取る
        /// zoom:17,x:114840 => 114840/2=57420 => 114840%2=0
        /// </summary>
        /// <param name="archives">Archives.</param>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        /// <param name="zoom">Zoom.</param>
        /// <param name="size">Size.</param>
        /// <param name="limitLevel">設定値:地図最大ズームレベル</param>
        private byte[] GetHazardTile(string archives, int x, int y, int zoom, int size, int limitLevel)
        {
            using (var zipArchive = ZipFile.OpenRead(archives))
            {
                // Above limitLevel, the parent tile stored at limitLevel is loaded and
                // TileMapService.ClipImage cuts out a part of it and scales it up. For example, at
                // zoom 17 with limit 16, powx is 2 and x 114840 gives mx 57420, so
                // "16/57420/<my>.png" is read.
                if (zoom > limitLevel)
                {
                    int powx = (int)Math.Pow(2, zoom - limitLevel); // 指定された地図拡大率から地図の拡大倍率を算出
                    int mx = (int)Math.Floor((double)x / (double)powx); // y = a % b だと a % b の商が求まらないためFloorを使用する
                    int my = (int)Math.Floor((double)y / (double)powx); // FloorとModで商が求まらない問題を解決する
                    int rx = x % mx; // 地図切り出し先のX座標
                    int ry = y % my; // 地図切り出し先のY座標
                    x = mx;
                    y = my;
                    string name = $"{limitLevel}/{x}/{y}.png";
                    var entry = zipArchive.GetEntry(name);
                    if (entry != null)
                    {
                        var stream = entry.Open();
                        return TileMapService.ClipImage(stream, powx, rx, ry, size);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // At or below limitLevel, the requested tile is read directly and
                    // TileMapService.Make turns it into an image of the given size.
                    string name = $"{zoom}/{x}/{y}.png";
                    var entry = zipArchive.GetEntry(name);
                    if (entry != null)
                    {
                        var stream = entry.Open();
                        return TileMapService.Make(stream, size);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }
    }
}
