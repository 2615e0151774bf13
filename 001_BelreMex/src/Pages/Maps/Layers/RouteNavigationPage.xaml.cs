/*
 * Guides the user from the current GPS position to one destination stored in the binding context.
 * The constructor pins the destination and shows a loading popup. LoadingAsync then checks
 * location services, fetches a first route, fits the camera to it and closes the popup in its
 * finally block. Reroute is shared by the initial load, the reroute button and the segment
 * control. It fills the distance, arrival time and step list, and redraws the route line through
 * DrawRoute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AiForms.Effects;
using BelreMex.Common;
using BelreMex.Converter;
using BelreMex.Directions;
using BelreMex.Items;
using BelreMex.Localization;
using BelreMex.Views;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Plugin.Geolocator;

namespace BelreMex.Pages.Maps.Layers
{
    public partial class RouteNavigationPage : BaseContentPage
    {
        public RouteNavigationPage(RouteNavigationItems items)
        {
            InitializeComponent();
            AutoReload = false;
            // Reroute reads this back with an "as" cast, so a binding context of any other type
            // leaves it with a null item.
            BindingContext = items;
            // The destination pin is tagged with the item and anchored at its bottom centre so the
            // marker tip sits on the coordinates.
            Map.Pins.Add(new Pin()
            {
                Type = PinType.Place,
                Label = items.Name,
                Address = items.Address,
                Position = new Position(items.Latitude, items.Longitude),
                Icon = BitmapDescriptorFactory.FromPath(ImageResourceConverter.Convert("ic_marker_goal", null, null)),
                Anchor = new Point(0.5, 1.0),
                Tag = items, 
            });

            TargetPlace.Text = items.Name;
            Compass.IsVisible = App.MyDevice.HasCompass;
            // The popup is pushed without awaiting, and LoadingAsync closes it in its finally
            // block, whatever the loading result.
            LoadingPage pop = new LoadingPage(Translate.Get("RouteSearching"));
            Navigation.PushPopupAsync(pop, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribing here and unsubscribing in OnDisappearing keeps one handler attached,
            // however often the page reappears.
            SegControl.OnSegmentSelected += SegControl_OnSegmentSelected;
            // The compass sensors run only while the page is visible.
            Compass.StartCompassSensors();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            SegControl.OnSegmentSelected -= SegControl_OnSegmentSelected;
            Compass.StopCompassSensors();
        }

        //ルート再取得
        async void Handle_Rerote_Clicked(object sender, EventArgs e)
        {
            // A tap is ignored when App.Processing.RunPossible returns false.
            if (!App.Processing.RunPossible()) { return; }
            await RerouteUser();
        }

        //ルートタイプ切替
        private async void SegControl_OnSegmentSelected(object sender, SegmentSelectEventArgs e)
        {
            // The newly selected segment becomes the route mode passed to Reroute.
            await RerouteUser();
        }

        /// <summary>
        /// Fetches a route for the selected segment, then overlays a toast on the map body saying
        /// whether a route came back. The toast stays fully visible for one second, fades out over
        /// two seconds and is then removed. The method always returns true.
        /// </summary>
        private async Task<bool> RerouteUser()
        {
            DirectionItems routes = await Reroute(SegControl.SelectedSegment);

            //表示テキスト編集
            Label toast = new Label()
            {
                Opacity = 1.0,
                BackgroundColor = Color.FromHex("#FFFFFF"),
                FontSize = 13,
                FontAttributes = FontAttributes.Bold,
                Padding = new Thickness(13.0, 5.0),
                Text = (routes != null) ? Translate.Get("RouteUpdated") : Translate.Get("RouteFailed"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            Border.SetOn(toast, true);
            Border.SetRadius(toast, 13d);
            MapBody.Children.Add(toast);

            await Task.Delay(1000);
            // The ContinueWith continuation may run off the UI thread, so the toast is removed on
            // the main thread.
            await toast.FadeTo(0.0, 2000).ContinueWith(arg =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    MapBody.Children.Remove(toast);
                });
            });
            return true;
        }

        /// <summary>
        /// Returns false only when location services are unavailable or disabled. A missing route
        /// still returns true after showing a message.
        /// </summary>
        protected override async Task<bool> LoadingAsync()
        {
            try
            {
                //GPSチェック
                if (!CrossGeolocator.Current.IsGeolocationAvailable || !CrossGeolocator.Current.IsGeolocationEnabled)
                {
                    Functions.ModalErrorMessage(this,
                        Translate.Get("AppName"),
                        Translate.Get("LocationPermission"),
                        true);
                    return false;
                }

                //ルート再取得
                DirectionItems routes = await Reroute(0);
                if (routes == null)
                {
                    //特にエラー終了にしない
                    Functions.ModalErrorMessage(this,
                            Translate.Get("AppName"),
                            Translate.Get("RouteNotFound"),
                            false);
                    return true;
                }

                // The view fits the first route's bounds with 40 units of padding.
                Device.BeginInvokeOnMainThread(() =>
                {
                    //指定のルートへ移動する
                    Directions.Bounds bounds = routes.Routes.FirstOrDefault().Bounds;
                    Map.MoveCamera(CameraUpdateFactory.NewBounds(new Xamarin.Forms.GoogleMaps.Bounds(new Position(bounds.Southwest.Latitude, bounds.Southwest.Longitude),
                        new Position(bounds.Northeast.Latitude, bounds.Northeast.Longitude)), 40));
                });

                //ルートの付近に行くとか、何かアナウンスを流す
                Functions.ModalErrorMessage(this,
                    Translate.Get("AppName"),
                    Translate.Get("RouteAlert"),
                    false);
                return true;
            }
            finally
            {
                // This runs on every exit, including exceptions, so the constructor's loading
                // popup is dismissed.
                if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PopPopupAsync(false);
                    });
                }
            }
        }

        /// <summary>
        /// Returns null when location services are off, when no position arrives within three
        /// seconds, or when the directions lookup returns no positions. In that last case a
        /// straight line is still drawn first.
        /// </summary>
        private async Task<DirectionItems> Reroute(int mode)
        {
            RouteNavigationItems item = BindingContext as RouteNavigationItems;
            if (!CrossGeolocator.Current.IsGeolocationAvailable || !CrossGeolocator.Current.IsGeolocationEnabled) { return null; }
            Plugin.Geolocator.Abstractions.Position current = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromMilliseconds(3000));
            if (current == null) { return null; }

            DirectionItems route = await Directions.Core.Route(mode, current.Latitude, current.Longitude, item.Latitude, item.Longitude);
            // In the fallback the route has exactly two positions, from the current location to
            // the destination. The distance is computed directly, the arrival time shows "--", and
            // the step list keeps its old contents. Returning null makes RerouteUser show the
            // failure toast even though a line is drawn.
            if (route == null || route.Positions == null || route.Positions.Count() < 1)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    route = new DirectionItems();
                    route.Positions = new List<Xamarin.Forms.GoogleMaps.Position>();
                    route.Positions.Add(new Xamarin.Forms.GoogleMaps.Position(current.Latitude, current.Longitude));
                    route.Positions.Add(new Xamarin.Forms.GoogleMaps.Position(item.Latitude, item.Longitude));
                    DistanceRoute.Text = GeoMath.GetDistance4Text(current.Latitude, current.Longitude, item.Latitude, item.Longitude);
                    ArrivalTime.Text = "--";
                    DrawRoute(route, new Xamarin.Forms.GoogleMaps.Position(current.Latitude, current.Longitude), "e.ToName", new Xamarin.Forms.GoogleMaps.Position(item.Latitude, item.Longitude), "0");
                });
                return null;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                // Only the first leg of the first route fills the labels and the step list.
                Leg leg = route.Routes[0].Legs.FirstOrDefault();
                DistanceRoute.Text = leg.Distance.Text;
                ArrivalTime.Text = leg.Duration.Text;
                List.ItemsSource = leg.Steps;
                DrawRoute(route, new Xamarin.Forms.GoogleMaps.Position(current.Latitude, current.Longitude), "e.ToName", new Xamarin.Forms.GoogleMaps.Position(item.Latitude, item.Longitude), "0");
            });
            return route;
        }

        /// <summary>
        /// Builds the blue polyline from every route position, then on the main thread swaps it in
        /// for the previous route line. It also points the compass from the current position toward
        /// the destination.
        /// </summary>
        void DrawRoute(DirectionItems routes, Position current, String toName, Position toPosition, String toAltitude)
        {
            Polyline polyline = new Polyline()
            {
                StrokeColor = Color.Blue,
                StrokeWidth = 3,
                ZIndex = 10,
            };

            //ルートに色を付ける(黄色か赤かかっこいいらしいが 青いほうが地図色と被らないので見つけやすいと思うのであえて青に)
            foreach (Position pos in routes.Positions) { polyline.Positions.Add(pos); }
            Device.BeginInvokeOnMainThread(() =>
            {
                // Removing the untagged (route) lines first keeps the city lines and only one route line.
                foreach (var line in Map.Polylines.Where(x => x.Tag == null).ToList()) { Map.Polylines.Remove(line); }
                Map.Polylines.Add(polyline);
                // The compass receives the destination first and the current position second.
                Compass.UpdateTarget(toPosition, current);
            });
        }

        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection at once lets the same step be tapped again and leaves no
            // highlighted row.
            List.SelectedItem = null;

            // Items that are not a Step are ignored.
            Step step = e.Item as Step;
            if (step != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The camera centres on the step's start location at zoom 16.
                    Map.MoveCamera(CameraUpdateFactory.NewPositionZoom(new Position(step.StartLocation.Latitude, step.StartLocation.Longitude), 16));
                });
            }
        }
    }
}
