/*
 * Base class for map layers. A derived layer fills the two concurrent queues with pins and
 * polygons. This class puts on the map only those that are toggled on, inside the camera's visible
 * region and above the zoom thresholds. ChangeMap clears the layer, hooks CameraIdled and runs the
 * derived Initialize. Each camera stop then runs OnCameraIdled, which syncs Map.Pins and
 * Map.Polygons with the queues and ends with the CameraIdleFinish hook. OnMarkerRefresh and
 * OnPolygonRefresh copy legend toggles from MapToggleItems onto items by group. Dispose unhooks
 * the map and sets IsDisposed, which every add or remove on the map checks.
 */
using HtmlAgilityPack;
using Newtonsoft.Json;
using BelreMex.Items;
using BelreMex.Views;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace BelreMex.Pages.Maps.Layers
{
    /// <summary>
    /// 画面で使えるレイヤーの親クラス
    /// </summary>
    public abstract class AbstructLayer : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// マップはTabbedPageのためインスタンスによっては、Mapがない場合もあるのでその制御にこれを使う
        /// MAPがないペ―ジにいった後にレイヤーを消したら落ちた・・
        /// </summary>
        public bool IsDisposed { get; protected set; } = false;

        /// <summary>
        /// 画面のレイアウト
        /// </summary>
        public RelativeLayout Layout { get; set; }

        /// <summary>
        /// ページ
        /// </summary>
        public BaseContentPage Page { get; set; }

        /// <summary>
        /// マップ
        /// </summary>
        public BaseMapView Map { get; set; }

        /// <summary>
        /// 凡例用
        /// </summary>
        public Dictionary<string, MapPinItems> MapToggleItems = new Dictionary<string, MapPinItems>();

        public AbstructLayer()
        {
        }

        /// <summary>
        /// Hook run at the end of an OnCameraIdled pass while not disposed, including the early
        /// return taken when no polygons are loaded; it does nothing here.
        /// </summary>
        protected virtual void CameraIdleFinish()
        {
            //派生先で使用
        }

        /// <summary>
        /// レイヤとセグメント以下のコントロールの表示が違うけど共通にするために差し込むもの
        /// </summary>
        public BottomSheetView SheetView { get; protected set; }

        /// <summary>
        /// トークンキャンセル
        /// </summary>
        public CancellationTokenSource Cts { get; protected set; }

        /// <summary>
        /// ジオメトリを非表示にするズームレベルの上限
        /// </summary>
        public int DrawLimitZoomLevel { get; protected set; } = 2;

        /// <summary>
        /// 施設シェルター避難所等のピン情報
        /// </summary>
        public ConcurrentQueue<Pin> MapPins { get; protected set; } = new ConcurrentQueue<Pin>();

        /// <summary>
        /// ポリゴン情報
        /// </summary>
        public ConcurrentQueue<Polygon> MapPolygons { get; protected set; } = new ConcurrentQueue<Polygon>();

        /// <summary>
        /// レイヤを使うときはタブ所属か単独かでマップがないページからでは初期化してはいけない
        /// </summary>
        public void ChangeMap()
        {
            // The derived layer drops its previous content before Initialize fills it again.
            Clear();

            // Removing before adding keeps exactly one subscription when ChangeMap is called more
            // than once on the same map.
            Map.CameraIdled -= OnCameraIdled;
            Map.CameraIdled += OnCameraIdled;

            // The finally block resets Cts to null, so Cts is non-null only during the synchronous
            // Initialize call, and only then can Dispose cancel it.
            Cts = new CancellationTokenSource();
            try
            {
                // Any exception from Initialize is caught and ignored, so ChangeMap itself never
                // throws from that call.
                IsDisposed = false;
                Initialize(Cts.Token);
            }
            catch (Exception)
            {
            }
            finally
            {
                Cts = null;
            }
        }

        /// <summary>
        /// 最新情報で地図を更新する
        /// </summary>
        public async Task<bool> RefreshMap()
        {
            return await LoadAndRefresh();
        }

        /// <summary>
        /// カメラ停止時の処理を再実行する
        /// </summary>
        public void CameraIdleRefresh()
        {
            // Passing null args makes OnCameraIdled read Map.CameraPosition instead of a position
            // from the event.
            OnCameraIdled(null, null);
        }

        /// <summary>
        /// ズーム変化時・啓開切り替えの使う
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">カメラ停止イベント情報</param>
        protected virtual void OnCameraIdled(object sender, CameraIdledEventArgs e)
        {
            // Without a visible region no bounds can be computed, so pins and polygons are left as
            // they are and CameraIdleFinish is not called.
            if (Map.Region == null)
            {
                return;
            }

            //そういえば今何を表示してんだっけ
            var position = e == null ? Map.CameraPosition : e.Position;

            // With the default PointLimitZoomLevel of 13.0, a zoom of 12.5 hides every pin, even
            // toggled ones.
            var pinsShown = position.Zoom >= PointLimitZoomLevel;//ピン表示

            //パネルの四つ角座標
            var minLongitude = Math.Min(Math.Min(Map.Region.NearLeft.Longitude, Map.Region.FarRight.Longitude), Math.Min(Map.Region.NearRight.Longitude, Map.Region.FarLeft.Longitude));
            // These lines and the one above take the extremes over all four region corners, giving
            // an axis-aligned box that still contains the view when the map is rotated or tilted.
            var minLatitude = Math.Min(Math.Min(Map.Region.NearLeft.Latitude, Map.Region.FarRight.Latitude), Math.Min(Map.Region.NearRight.Latitude, Map.Region.FarLeft.Latitude));
            var maxLongitude = Math.Max(Math.Max(Map.Region.NearLeft.Longitude, Map.Region.FarRight.Longitude), Math.Max(Map.Region.NearRight.Longitude, Map.Region.FarLeft.Longitude));
            var maxLatitude = Math.Max(Math.Max(Map.Region.NearLeft.Latitude, Map.Region.FarRight.Latitude), Math.Max(Map.Region.NearRight.Latitude, Map.Region.FarLeft.Latitude));

            // This must run before the pin loop, because it updates GeometryHidden, which the loop
            // reads.
            CheckZoomVisible(position);

            foreach (var pin in MapPins)//Pins
            {
                //必要座標だけを残す設定変更
                if (!GeometryHidden && pin.IsToggled && pinsShown)
                {
                    // The bounds are inclusive, so a pin lying exactly on an edge of the box
                    // counts as visible.
                    pin.IsVisible = pin.Position.Longitude >= minLongitude && pin.Position.Latitude >= minLatitude && pin.Position.Longitude <= maxLongitude && pin.Position.Latitude <= maxLatitude;

                    // The Contains check stops a pin from being added again on repeated camera
                    // stops.
                    if (!IsDisposed && pin.IsVisible && !Map.Pins.Contains(pin))
                    {
                        Map.Pins.Add(pin);
                    }
                }
                else
                {
                    // Pins that are hidden, untoggled or below the zoom limit are both marked
                    // invisible and taken off the map.
                    pin.IsVisible = false;

                    if (!IsDisposed && Map.Pins.Contains(pin))
                    {
                        Map.Pins.Remove(pin);
                    }
                }

            }

            // No polygons are loaded yet. Pins have been synced, but polygon syncing is skipped.
            if (MapPolygons.Count == 0)
            {
                //地図要素ポリゴン準備完了前
                if (!IsDisposed)
                {
                    CameraIdleFinish();
                }
                return;
            }

            //ポリゴン
            var inLongitudeRange = MapPolygons.Where(q => q.IsToggled && q.Positions.Select(p => p.Longitude).Any(lon => lon >= Map.Region.NearLeft.Longitude && lon <= Map.Region.FarRight.Longitude)).ToArray();
            // Only vertices are tested, and each axis separately. A polygon passes if any vertex
            // longitude lies between the NearLeft and FarRight longitudes and any vertex latitude
            // lies between their latitudes, not necessarily on the same vertex. GeometryHidden and
            // zoom are not checked for polygons.
            var visiblePolygons = inLongitudeRange.Where(q => q.IsToggled && q.Positions.Select(p => p.Latitude).Any(lat => lat >= Map.Region.NearLeft.Latitude && lat <= Map.Region.FarRight.Latitude)).ToArray();

            var visibleKeys = visiblePolygons.Select(t => t.Key).ToList();
            // Polygons are matched by Key, so a polygon is not added again if one with the same
            // Key is already shown.
            var shownKeys = Map.Polygons.Select(t => t.Key).ToList();

            // ToList fixes both sets before Map.Polygons is changed. Removal covers everything on
            // Map.Polygons whose key is not visible, including polygons this layer did not add.
            var polygonsToAdd = visiblePolygons.Where(t => !shownKeys.Contains(t.Key)).ToList();
            var polygonsToRemove = Map.Polygons.Where(t => !visibleKeys.Contains(t.Key)).ToList();

            foreach (var polygon in polygonsToAdd)
            {
                if (!IsDisposed)
                {
                    Map.Polygons.Add(polygon);
                }
            }
            foreach (var polygon in polygonsToRemove)
            {
                if (!IsDisposed)
                {
                    Map.Polygons.Remove(polygon);
                }
            }

            //カメラ移動終わりの際にやりたいこと。
            if (!IsDisposed)
            {
                CameraIdleFinish();
            }
        }

        /// <summary>
        /// セグメントコントロールを地図上部に配置する
        /// </summary>
        /// <param name="segment">Segment.</param>
        /// <param name="marginTop">Margin top.</param>
        /// <param name="width">Width.</param>
        protected void SetSegmentControl(SegmentedControl segment, double marginTop = 0, double width = 300)
        {
            // The control is centered horizontally at parent width / 2 − width / 2 (parent 400,
            // width 300 gives x 50), and y is 30 plus marginTop.
            Layout.Children.Add(segment
                , Constraint.RelativeToParent(parent => (parent.Width / 2) - (width / 2))
                , Constraint.Constant(30 + marginTop)
                , Constraint.Constant(width));
        }

        #region "ポリゴン・ピン切り替え"
        /// <param name="sender">Sender.</param>
        /// <param name="e">System.EventArgs.</param>
        public void OnMarkerRefresh(object sender, System.EventArgs e)
        {
            // Each legend entry's IsToggled is copied onto every pin whose Group equals its key.
            // Pins whose group has no entry keep their current flag.
            foreach (var toggleItem in MapToggleItems)
            {
                var pins = MapPins.Where(x => x.Group.Equals(toggleItem.Key));

                //地図附属の設定
                foreach (var pin in pins)
                {
                    pin.IsToggled = toggleItem.Value.IsToggled;
                }
            }

            //再描画してほしい
            OnCameraIdled(null, null);
        }

        /// <param name="sender">Sender.</param>
        /// <param name="e">System.EventArgs.</param>
        public void OnPolygonRefresh(object sender, System.EventArgs e)
        {
            // This works like OnMarkerRefresh but for polygons; the OnCameraIdled call below then
            // redraws with the new flags.
            foreach (var toggleItem in MapToggleItems)
            {
                var polygons = MapPolygons.Where(x => x.Group.Equals(toggleItem.Key));

                //地図附属の設定
                foreach (var polygon in polygons)
                {
                    polygon.IsToggled = toggleItem.Value.IsToggled;
                }
            }

            //再描画してほしい
            OnCameraIdled(null, null);
        }
        #endregion

        #region "初期化及びリロード"
        /// <summary>
        /// 表示設定
        /// </summary>
        /// <param name="cameraPosition">Camera position.</param>
        private void CheckZoomVisible(CameraPosition cameraPosition)
        {
            // At or below DrawLimitZoomLevel (default 2), GeometryHidden becomes true only if some
            // legend item is toggled on; otherwise it keeps its previous value. Above the limit,
            // or when Map is null, it is cleared.
            if (Map != null && cameraPosition.Zoom <= DrawLimitZoomLevel)
            {
                if ((MapToggleItems == null ? 0 : MapToggleItems.Where(x => x.Value.IsToggled).Count()) > 0)
                {
                    GeometryHidden = true;
                }
            }
            else
            {
                GeometryHidden = false;
            }

            // This fires on every call, even when the value has not changed.
            OnPropertyChanged("GeometryHidden");

        }
        /// <summary>
        /// Initialize runs synchronously inside ChangeMap with its token. Clear is called by both
        /// ChangeMap and Dispose.
        /// </summary>
        protected abstract void Initialize(CancellationToken token);
        protected abstract void Clear();

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// When true, OnCameraIdled removes every pin; polygons are not affected.
        /// </summary>
        public bool GeometryHidden { get; protected set; } = false;

        /// <summary>
        /// 地図添付ピンなどの表示ズームレベル
        /// </summary>
        /// <value>The point limit zoom level.</value>
        protected double PointLimitZoomLevel { get; set; } = 13.0;

        /// <summary>
        /// ポリゴン表示を行い始めるズームレベル
        /// </summary>
        /// <value>The area limit zoom level.</value>
        protected double AreaLimitZoomLevel { get; set; } = 10.0;

        /// <summary>
        /// データを読み込み画面を更新する
        /// </summary>
        /// <returns></returns>
        protected abstract Task<bool> LoadAndRefresh();

        public bool IsVisibleToggleItems => MapToggleItems.Where(x => x.Value.IsToggled).Count() > 0;

        /// <summary>
        /// 凡例を表示する
        /// </summary>
        /// <param name="callback">Callback.</param>
        public virtual void ShowLegend(EventHandler callback)
        {

        }

        public virtual void ShowTable()
        {
        }

        public virtual void ShowSearch()
        {
        }

        public virtual void ShowLegend()
        {
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Without subscribers, the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// google map　ページから出るときの処理
        /// </summary>
        public void Dispose()
        {
            if (Cts != null)
            {
                Cts.Cancel();
            }

            // Map must still be set here, or this line throws.
            Map.CameraIdled -= OnCameraIdled;
            Clear();
            // After this, OnCameraIdled still computes visibility but skips every add or remove on
            // the map.
            IsDisposed = true;
        }
        #endregion

    }
}
