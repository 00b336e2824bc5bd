using System;
using System.Collections.Specialized;
using System.Linq;
using SharedCore.Maps;
using SharedCore.Model;
using SharedResources.AutomationIds;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace SharedUI.Maps
{
    /// <summary>
    /// Map control that pins the latest of the bound target positions under TargetName. UpdatedAt
    /// and IsTargetSupported follow that position, so labels can bind to them. A read-only map can
    /// not be scrolled or zoomed; a preview map is shorter.
    /// </summary>
    public class MapController : ContentView
    {
        /// <summary>
        /// Radius of the region FocusOnTarget shows around the target when its accuracy is
        /// unknown or smaller.
        /// </summary>
        private const double MinimumFocusRadiusMeters = 100;

        public static readonly BindableProperty TargetLocationProperty =
            BindableProperty.Create(nameof(TargetLocation), typeof(ConcurrentObservableList<IMapLocation>), typeof(MapController), null, propertyChanged: OnTargetLocationChanged);

        private readonly Map map;
        private IMapLocation latestLocation;

        public event EventHandler<MapClickedEventArgs> MapTapped;

        public MapController(bool isReadOnly, bool showDeviceMovement, bool isPreview)
        {
            AutomationId = AutomationIds.Shared.MapController.MapControl;

            map = new Map
            {
                AutomationId = AutomationIds.Shared.MapController.Map,
                IsShowingUser = showDeviceMovement,
                HasScrollEnabled = !isReadOnly,
                HasZoomEnabled = !isReadOnly,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            map.MapClicked += (sender, e) => MapTapped?.Invoke(this, e);

            if (isPreview)
            {
                HeightRequest = 200;
            }

            Content = map;
        }

        public string TargetName { get; set; } = string.Empty;

        public ConcurrentObservableList<IMapLocation> TargetLocation
        {
            get { return (ConcurrentObservableList<IMapLocation>)GetValue(TargetLocationProperty); }
            set { SetValue(TargetLocationProperty, value); }
        }

        /// <summary>
        /// When the latest target position was taken; null without a position.
        /// </summary>
        public DateTime? UpdatedAt => latestLocation?.UpdatedAt;

        /// <summary>
        /// True while the target has a position to show.
        /// </summary>
        public bool IsTargetSupported => latestLocation != null;

        /// <summary>
        /// Moves the map to the latest target position; does nothing without one.
        /// </summary>
        public void FocusOnTarget()
        {
            if (latestLocation == null)
            {
                return;
            }

            var radius = Math.Max(latestLocation.Accuracy ?? 0, MinimumFocusRadiusMeters);
            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(latestLocation.Lat, latestLocation.Long), Distance.FromMeters(radius)));
        }

        private static void OnTargetLocationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var controller = (MapController)bindable;
            if (oldValue is INotifyCollectionChanged oldList)
            {
                oldList.CollectionChanged -= controller.TargetLocation_CollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newList)
            {
                newList.CollectionChanged += controller.TargetLocation_CollectionChanged;
            }
            controller.UpdateTarget();
        }

        private void TargetLocation_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The list may change on any thread; the map is only touched on the main thread.
            Device.BeginInvokeOnMainThread(UpdateTarget);
        }

        private void UpdateTarget()
        {
            var hadTarget = latestLocation != null;
            latestLocation = TargetLocation?.ToList().OrderBy(location => location, new MapLocationSorter(descending: true)).FirstOrDefault();

            map.Pins.Clear();
            if (latestLocation != null)
            {
                map.Pins.Add(new Pin
                {
                    Label = TargetName,
                    Position = new Position(latestLocation.Lat, latestLocation.Long)
                });
            }

            OnPropertyChanged(nameof(UpdatedAt));
            OnPropertyChanged(nameof(IsTargetSupported));

            // The first position brings the map to the target.
            if (!hadTarget)
            {
                FocusOnTarget();
            }
        }
    }
}
