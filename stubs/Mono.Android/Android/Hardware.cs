// Stand-in for Android.Hardware(.Camera2) of Mono.Android: one back camera with a flash, whose torch mode is shown as a device effect (capture is compile-level), and a compass when the device host gives it a heading.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Hardware.Camera2
{
    public class CameraManager : Java.Lang.Object
    {
        // The device's cameras by id.
        static readonly Dictionary<string, CameraCharacteristics> cameras = new Dictionary<string, CameraCharacteristics>
        {
            ["0"] = new CameraCharacteristics(LensFacing.Back, true),
        };

        public string[] GetCameraIdList() => new List<string>(cameras.Keys).ToArray();

        public CameraCharacteristics GetCameraCharacteristics(string cameraId) =>
            cameras.TryGetValue(cameraId, out var camera) ? camera : throw new ArgumentException($"No camera with id {cameraId}");

        public void SetTorchMode(string cameraId, bool enabled)
        {
            if (!(bool)GetCameraCharacteristics(cameraId).Get(CameraCharacteristics.FlashInfoAvailable))
                throw new ArgumentException($"Camera {cameraId} has no flash unit");
            DeviceEffects.Report(enabled ? "torch: on" : "torch: off");
        }

        /// <summary>
        /// Does nothing here, so the callback is never called; on Android the camera is opened and
        /// OnOpened or OnError reaches the callback.
        /// </summary>
        public void OpenCamera(string cameraId, CameraDevice.StateCallback callback, Handler handler) { }
    }

    public class CameraCharacteristics : Java.Lang.Object
    {
        readonly Dictionary<Key, object> values;

        internal CameraCharacteristics(LensFacing facing, bool flash) =>
            values = new Dictionary<Key, object> { [LensFacing] = (int)facing, [FlashInfoAvailable] = flash };

        public static Key LensFacing { get; } = new Key();
        public static Key FlashInfoAvailable { get; } = new Key();

        public object Get(Key key) => values.TryGetValue(key, out var value) ? value : null;

        public sealed class Key : Java.Lang.Object { }
    }

    public enum LensFacing { Front = 0, Back = 1 }
    public enum CameraError { CameraInUse = 1 }
    public enum CameraTemplate { Preview = 1 }

    public abstract class CameraDevice : Java.Lang.Object
    {
        public abstract void Close();
        public abstract CaptureRequest.Builder CreateCaptureRequest(CameraTemplate templateType);
        public abstract void CreateCaptureSession(IList<Surface> outputs, CameraCaptureSession.StateCallback callback, Handler handler);

        public abstract class StateCallback : Java.Lang.Object
        {
            public abstract void OnOpened(CameraDevice camera);
            public abstract void OnDisconnected(CameraDevice camera);
            public abstract void OnError(CameraDevice camera, CameraError error);
            public virtual void OnClosed(CameraDevice camera) { }
        }
    }

    public abstract class CameraCaptureSession : Java.Lang.Object
    {
        public abstract void Close();
        public abstract int SetRepeatingRequest(CaptureRequest request, CaptureCallback listener, Handler handler);

        public abstract class StateCallback : Java.Lang.Object
        {
            public abstract void OnConfigured(CameraCaptureSession session);
            public abstract void OnConfigureFailed(CameraCaptureSession session);
        }

        public abstract class CaptureCallback : Java.Lang.Object { }
    }

    public sealed class CaptureRequest : Java.Lang.Object
    {
        CaptureRequest() { }

        public sealed class Builder : Java.Lang.Object
        {
            Builder() { }

            public void AddTarget(Surface outputTarget) { }
            public CaptureRequest Build() => new CaptureRequest();
        }
    }
}

namespace Android.Hardware
{
    public enum SensorType { Orientation = 3 }
    public enum SensorDelay { Ui = 2 }
    public enum SensorStatus { AccuracyHigh = 3 }

    public sealed class Sensor : Java.Lang.Object { internal Sensor() { } }

    public sealed class SensorEvent : Java.Lang.Object
    {
        internal SensorEvent(float[] values) { Values = values; }

        public IList<float> Values { get; }
    }

    public interface ISensorEventListener
    {
        void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy);
        void OnSensorChanged(SensorEvent e);
    }

    /// <summary>The orientation sensor exists while DeviceHost.Heading is set; a new listener gets the heading (azimuth, Values[0]) on the main thread.</summary>
    public class SensorManager : Java.Lang.Object
    {
        internal static readonly SensorManager Instance = new SensorManager();
        static readonly Sensor Orientation = new Sensor();

        public Sensor GetDefaultSensor(SensorType type) => Android.Runtime.DeviceHost.Heading == null ? null : Orientation;

        public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay rate)
        {
            if (sensor == null || !(Android.Runtime.DeviceHost.Heading is double heading)) return false;
            // A single event with the heading at registration; Android keeps delivering events at
            // about the requested rate until the listener is unregistered.
            Android.Runtime.DeviceHost.Post(() => listener.OnSensorChanged(new SensorEvent(new[] { (float)heading, 0f, 0f })));
            return true;
        }

        public void UnregisterListener(ISensorEventListener listener) { }
    }
}
