/*
 * Shows a live camera preview for a CameraPreview element on Android. OnElementChanged makes a
 * TextureView the native control, picks a camera id by lens facing and, when the camera permission
 * is held, opens that camera. CreateCameraPreviewSession needs both the opened CameraDevice and
 * the TextureView's SurfaceTexture. It is therefore called both from the device-opened callback
 * and from OnSurfaceTextureAvailable, and whichever runs once both are ready starts the session.
 * The capture session and device are shared fields, released through CloseDevice and Dispose.
 */
using Android.Content;
using Android.Graphics;
using Android.Hardware.Camera2;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using BelreMex.Droid.Renderers;
using BelreMex.Views;
using System;
using System.Collections.Generic;
using Android.OS;
using TextureView = Android.Views.TextureView;
using Size = Xamarin.Forms.Size;

[assembly: ExportRenderer(typeof(CameraPreview), typeof(CameraPreviewRenderer))]
namespace BelreMex.Droid.Renderers;

public class CameraPreviewRenderer : ViewRenderer, TextureView.ISurfaceTextureListener
{
    private TextureView mTextureView;
    private string mCameraId;
    private CameraCaptureSession mCaptureSession;
    private CameraDevice mCameraDevice;

    /// <summary>
    /// Looked up from the renderer's Context on every access rather than cached.
    /// </summary>
    private CameraManager Manager =>
        (CameraManager)base.Context.GetSystemService(Android.Content.Context.CameraService);

    /// <summary>
    /// Filled by OnSizeChanged with the view size in pixels and used to size the preview buffer;
    /// before the first size change it holds the default Size of 0 by 0.
    /// </summary>
    private Size PreviewSize;
    /// <summary>
    /// Read only in OnElementChanged, so a permission granted afterwards is not seen until the
    /// element changes again.
    /// </summary>
    private bool CameraPermissionsGranted;

    public CameraPreviewRenderer(Context context) : base(context)
    {
    }

    protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
    {
        base.OnElementChanged(e);
        // When the element is being detached (NewElement null) nothing is set up.
        if (e.NewElement == null)
            return;

        CameraPermissionsGranted = base.Context.CheckSelfPermission(Android.Manifest.Permission.Camera) ==
                                   Android.Content.PM.Permission.Granted;

        mTextureView = new TextureView(base.Context);
        // The renderer itself receives the surface callbacks, which is how
        // OnSurfaceTextureAvailable can start the session.
        mTextureView.SurfaceTextureListener = this;

        base.SetNativeControl(mTextureView);
        // GetCameraId reads Element, so this must run after base.OnElementChanged has set it.
        mCameraId = GetCameraId();
        // Without the camera permission, or with no camera facing the requested way, the preview
        // is skipped.
        if (!CameraPermissionsGranted || mCameraId == null)
            return;
        // The open is asynchronous and its results arrive on the listener; a null handler makes
        // the callbacks run on the calling thread's Looper.
        Manager.OpenCamera(mCameraId, new CameraStateListener
        {
            OnOpenedAction = (CameraDevice device) =>
            {
                // The device must be stored before the session is requested, because
                // CreateCameraPreviewSession returns early while mCameraDevice is null.
                this.mCameraDevice = device;
                this.CreateCameraPreviewSession();
            },
            OnDisconnectedAction = (CameraDevice device) => { this.CloseDevice(device); },
            OnErrorAction = (CameraDevice device, CameraError error) => { this.CloseDevice(device); },
            OnClosedAction = (CameraDevice device) => { this.CloseDevice(device); }
        }, null);
    }

    /// <summary>
    /// If the camera opened before the surface existed, this is the call that starts the preview.
    /// </summary>
    public void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height)
    {
        this.CreateCameraPreviewSession();
    }

    public bool OnSurfaceTextureDestroyed(SurfaceTexture surface)
    {
        // The session streaming to this surface is closed; the device stays open until Dispose,
        // so OnSurfaceTextureAvailable starts a new session on it. Returning true lets the
        // TextureView release the SurfaceTexture itself.
        this.CloseDevice(null);
        return true;
    }

    public void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height)
    {
    }

    public void OnSurfaceTextureUpdated(SurfaceTexture surface)
    {
    }

    /// <summary>
    /// The device passed in is closed (and forgotten when it is the open one), and any capture
    /// session is dropped. With null, only the session is closed.
    /// </summary>
    private void CloseDevice(CameraDevice inputDevice)
    {
        inputDevice?.Close();
        if (inputDevice == this.mCameraDevice)
        {
            this.mCameraDevice = null;
        }
        if (this.mCaptureSession != null)
        {
            this.mCaptureSession.Close();
            this.mCaptureSession = null;
        }
    }

    /// <summary>
    /// Returns the first id, in GetCameraIdList order, whose lens facing matches the requested
    /// side, or null when there is no camera or no match.
    /// </summary>
    private string GetCameraId()
    {
        var cameraIdList = Manager.GetCameraIdList();
        string FilterCameraByLens(LensFacing lensFacing)
        {
            foreach (var cameraId in cameraIdList)
            {
                var cameraCharacteristics = Manager.GetCameraCharacteristics(cameraId);
                if ((int)lensFacing == (int)cameraCharacteristics.Get(CameraCharacteristics.LensFacing))
                {
                    return cameraId;
                }
            }

            return null;
        }

        if (cameraIdList.Length == 0)
        {
            return null;
        }

        // Every option other than Front selects a back-facing camera.
        if ((base.Element as CameraPreview).Camera != CameraPreview.CameraOptions.Front)
        {
            return FilterCameraByLens(LensFacing.Back);
        }
        
        return FilterCameraByLens(LensFacing.Front);
    }

    protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
    {
        base.OnSizeChanged(w, h, oldw, oldh);
        PreviewSize = new Size(w, h);
    }

    private void CreateCameraPreviewSession()
    {
        // Returns with no side effect while the device or the SurfaceTexture is not ready; the
        // other trigger tries again later.
        if (!CameraPermissionsGranted || this.mCameraDevice == null)
            return;

        var surfaceTexture = mTextureView.SurfaceTexture;
        if (surfaceTexture == null || mCameraDevice == null)
        {
            return;
        }

        surfaceTexture.SetDefaultBufferSize((int)PreviewSize.Height, (int)PreviewSize.Width);

        var surface = new Surface(surfaceTexture);
        // The builder is captured by OnConfigured, which builds the request only once the session
        // is configured.
        var previewRequestBuilder = mCameraDevice?.CreateCaptureRequest(CameraTemplate.Preview);
        previewRequestBuilder.AddTarget(surface);
        var surfaceList = new List<Surface>
        {
            surface
        };
        // Session creation is asynchronous, and mCaptureSession is set only in OnConfigured. A
        // failed configuration leaves no session and no preview.
        this.mCameraDevice.CreateCaptureSession(surfaceList, new CameraCaptureStateListener
        {
            OnConfigureFailedAction = (captureSession) => { },
            OnConfiguredAction = (captureSession) =>
            {
                mCaptureSession = captureSession;
                // A repeating request keeps sending preview frames to the surface until the
                // session is closed.
                mCaptureSession?.SetRepeatingRequest(previewRequestBuilder.Build(), null, null);
            }
        }, null);
    }

    protected override void Dispose(bool disposing)
    {
        // The session is closed before the device; CloseDevice(null) on its own leaves the device
        // open.
        this.CloseDevice(null);
        if (this.mCameraDevice != null)
        {
            this.mCameraDevice.Close();
            this.mCameraDevice = null;
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Adapts the Camera2 device callbacks to assignable delegates, so OnElementChanged can give
    /// each state an inline handler.
    /// </summary>
    public class CameraStateListener : CameraDevice.StateCallback
    {
        public Action<CameraDevice> OnOpenedAction;
        public Action<CameraDevice> OnDisconnectedAction;
        public Action<CameraDevice, CameraError> OnErrorAction;
        public Action<CameraDevice> OnClosedAction;

        public override void OnOpened(CameraDevice camera)
        {
            OnOpenedAction?.Invoke(camera);
        }

        public override void OnDisconnected(CameraDevice camera)
        {
            OnDisconnectedAction?.Invoke(camera);
        }

        public override void OnError(CameraDevice camera, CameraError error)
        {
            OnErrorAction.Invoke(camera, error);
        }

        public override void OnClosed(CameraDevice camera)
        {
            OnClosedAction.Invoke(camera);
        }
    }

    /// <summary>
    /// Uses the same delegate adapter pattern for capture session configuration results.
    /// </summary>
    private class CameraCaptureStateListener : CameraCaptureSession.StateCallback
    {
        public Action<CameraCaptureSession> OnConfigureFailedAction;
        public Action<CameraCaptureSession> OnConfiguredAction;

        public override void OnConfigureFailed(CameraCaptureSession session)
        {
            OnConfigureFailedAction?.Invoke(session);
        }

        public override void OnConfigured(CameraCaptureSession session)
        {
            OnConfiguredAction?.Invoke(session);
        }
    }
}
