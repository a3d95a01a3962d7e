/*
 * Connects to a video management server through the VideoOS platform SDK, finds one camera by its
 * object id and subscribes to its live RGB bitmap stream. ConnectToServer registers credentials,
 * logs in and loads the server configuration. It then walks the camera tree with FindAllCameras,
 * drops repeated ids with RemoveDuplicates, opens a BitmapLiveSource and hooks its events. Each
 * incoming frame reaches LiveSourceLiveNotificationEvent, which throttles against the shared
 * FPSTimer and MinimumTimeBetweenFramesInMilliseconds. Disconnect and Dispose both stop
 * pending-frame processing, and Disconnect also unhooks and closes the live source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Runtime.InteropServices;

using VideoOS.Platform;
using VideoOS.Platform.Live;
using VideoOS.Platform.SDK.Media;
using VideoOS.Platform.SDK.Platform;

namespace LPRCommon.VideoSource.Milestone
{
    public class MilestoneServer : VideoSourceClass , IDisposable
    {

        /// <summary>
        /// The camera matched by ConnectToServer. It is reset to null on every successful login and
        /// stays null when no camera's object id matches.
        /// </summary>
        Item _selectItem1 = null;
        /// <summary>
        /// The live stream for the selected camera. It is null before connecting, after Disconnect,
        /// and when setting up the stream threw.
        /// </summary>
        private BitmapLiveSource _LiveSource = null;

        // This function copies blocks of memory
        [DllImport("kernel32.dll")]
        public static extern void CopyMemory(IntPtr dest, IntPtr src, uint count);

        protected Bitmap CurrentFrame = null;

        /// <summary>
        /// Started in the constructor and restarted whenever a frame is accepted, so its elapsed
        /// time is the time since the last accepted frame.
        /// </summary>
        protected Stopwatch FPSTimer;

        protected int TargetFPS;
        /// <summary>
        /// Set from TargetFPS by the FPS setter. Frames that arrive sooner than this after the last
        /// accepted one are dropped.
        /// </summary>
        protected int MinimumTimeBetweenFramesInMilliseconds;

        public int FPS
        {
            get
            {
                return this.TargetFPS;
            }
            set
            {
                // A zero or negative rate is clamped to 1, which also keeps the division below
                // from dividing by zero.
                if(value <= 0)
                {
                    TargetFPS = 1;
                }
                else
                {
                    TargetFPS = value;
                }

                // The result is truncated to whole milliseconds: 20 fps gives 1000/20 = 50 ms,
                // while 30 fps gives 33.33, which becomes 33 ms, so the effective rate can be
                // slightly above the target.
                MinimumTimeBetweenFramesInMilliseconds = (int)((1000.0)/ (double)TargetFPS);

            }
        }

        public MilestoneServer()
        {
            FPSTimer = new Stopwatch();
            FPSTimer.Start();
            // Goes through the setter, so the minimum interval is set to 50 ms at the same time.
            FPS = 20;
            
        }

        public void Dispose()
        {
            StopProcessingPendingFrames();
        }

        public bool ConnectToServer(string servername, string username, string password, string authentication, string cameraid)
        {
            bool loginOK = false;
            bool success = false;
            // The server name becomes the host, with an optional port, of a plain http URL. An
            // unparsable name makes the Uri constructor throw here, before any try block.
            Uri url = new Uri("http://" + servername + "/");            

            // Add the server we'd like to login to.
            NetworkCredential netCredential = new NetworkCredential(username, password);
            CredentialCache cc = new CredentialCache();
            // The authentication string is the scheme name that the credential cache pairs with
            // these credentials for this URL.
            cc.Add(url, authentication, netCredential);
            VideoOS.Platform.SDK.Environment.AddServer(url, cc, false);

            // Login now
            // Login as Basic as Windows use should be the user logged into the executing environment .. possible not the user that launched this plugin.
            try
            {
                VideoOS.Platform.SDK.Environment.Login(url, false); // This will throw an exception if it fails to login.
                loginOK = true;
            }
            catch (ServerNotFoundMIPException ex)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "Server not found.", ex);
            }
            catch (InvalidCredentialsMIPException ex)
            {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "Invalid credentials.", ex);
            }
            catch (Exception ex)
            {
                // In every failure case loginOK stays false, the method returns false and the
                // current live source is left untouched.
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "Error connecting to server.", ex);
            }


            if (loginOK)
            {
                // Runs only after a successful login, because the camera lookup below reads
                // Configuration.Instance.
                VideoOS.Platform.SDK.Environment.LoadConfiguration(url);

                // Clean-up old connection.
                if(_LiveSource != null)
                {
                    _LiveSource.LiveContentEvent -= LiveSourceLiveNotificationEvent;
                    _LiveSource.LiveStatusEvent -= LiveStatusNotificationEvent;
                    // Handlers are detached before Close, so the old source no longer calls into
                    // this object once a new one is set up.
                    _LiveSource.Close();
                    _LiveSource = null;
                }

                _selectItem1 = null;
                // Find our camera on the server
                List<Item> cameraList = MilestoneServer.RemoveDuplicates(FindAllCameras(Configuration.Instance.GetItemsByKind(Kind.Camera)));
                foreach (Item cameraitem in cameraList)
                {
                    CameraItem citem = cameraitem as CameraItem;
                    if (citem != null)
                    {
                        if (citem.FQID.ObjectId.ToString() == cameraid)
                        {
                            _selectItem1 = citem;
                            break;
                        }
                    }
                }

                if (_selectItem1 != null)
                {
                    // Setup reading of camera live video

                    if (_LiveSource != null) // Remove any existing event handlers
                    {
                        _LiveSource.LiveContentEvent -= LiveSourceLiveNotificationEvent;
                        _LiveSource.LiveStatusEvent -= LiveStatusNotificationEvent;
                        _LiveSource.Close();
                        _LiveSource = null;
                    }

                    _LiveSource = new BitmapLiveSource(_selectItem1, BitmapFormat.RGB);
                    
                    try
                    {
                        // Size, live mode, aspect ratio and key-frame settings are all applied
                        // before Init. With KeyFramesOnly set to false, every frame is requested,
                        // not only key frames.
                        _LiveSource.Width = 0;
                        _LiveSource.Height = 0;
                        _LiveSource.SetWidthHeight();
                        _LiveSource.LiveModeStart = true;
                        _LiveSource.SetKeepAspectRatio(false, false);
                        _LiveSource.KeyFramesOnly = false;

                        _LiveSource.Init();

                        // Handlers are attached only after Init has returned without throwing.
                        _LiveSource.LiveContentEvent += LiveSourceLiveNotificationEvent;
                        _LiveSource.LiveStatusEvent += LiveStatusNotificationEvent;

                        // Reached only when the whole setup succeeded; success is set right after
                        // this call.
                        StartProcessingPendingFrames();

                        success = true;
                    }
                    catch (Exception ex)
                    {
                        LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "Error connecting to camera.", ex);
                        // On failure the field is cleared and the method returns false.
                        _LiveSource = null;

                    }


                }
                else
                {
                    // Login worked but no camera matched cameraid, so the method returns false.
                    _selectItem1 = null;
                    LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "Unable to find selected camera.");

                }
            }

            return success;
        }

        /// <summary>
        /// Flattens the item tree recursively. Leaf items (FolderType.No) are kept only when they
        /// are cameras, while server, camera and folder nodes that are folders are descended
        /// through GetChildren. Folders of any other kind are skipped along with their children.
        /// Example: a server holding a folder with cameras A and B yields [A, B].
        /// </summary>
        private static List<Item> FindAllCameras(List<Item> folders)
        {
            List<Item> cameras = new List<Item>();
            foreach (Item folder in folders)
            {
                if (folder.FQID.FolderType == FolderType.No)
                {
                    if (folder.FQID.Kind == Kind.Camera)
                    {
                        cameras.Add(folder);
                    }
                }
                else if (folder.FQID.Kind == Kind.Server || folder.FQID.Kind == Kind.Camera || folder.FQID.Kind == Kind.Folder)
                {
                    cameras.AddRange(FindAllCameras(folder.GetChildren()));
                }
            }
            return cameras;
        }

        /// <summary>
        /// Keeps the first item for each ObjectId and drops later ones, preserving order. For
        /// example, [A, B, A2], where A2 shares A's ObjectId, gives [A, B]. The stored string
        /// matters only for being non-null.
        /// </summary>
        private static List<Item> RemoveDuplicates(List<Item> list)
        {
            Hashtable cameraTable = new Hashtable(); // A quick and dirty HashSet
            List<Item> resultItemList = new List<Item>();
            foreach(Item item in list)
            {
                if(cameraTable[item.FQID.ObjectId] == null) // This makes sure we skip duplicates
                {
                    cameraTable[item.FQID.ObjectId] = "AllReadyAdded";
                    resultItemList.Add(item); 
                }
            }
            return resultItemList;
        }

        /// <summary>
        /// Runs for every live content event. A frame closer than the minimum interval to the last
        /// accepted one is released and disposed at once. An accepted frame restarts the timer and
        /// is then also released and disposed. At 20 fps, a frame 30 ms after the last accepted one
        /// is dropped, and one at 55 ms is accepted and resets the timer to zero.
        /// </summary>
        private void LiveSourceLiveNotificationEvent(object sender, EventArgs e)
        {
            // This will limit the FPS
            if (FPSTimer.ElapsedMilliseconds < MinimumTimeBetweenFramesInMilliseconds)
            {
                LiveContentEventArgs skipArgs = e as LiveContentEventArgs;
                MediaLiveSourceBitmapContent skipContent = skipArgs != null ? skipArgs.LiveContent as MediaLiveSourceBitmapContent : null;
                if (skipContent != null)
                {
                    // Skipped content is still returned to the live source and disposed.
                    _LiveSource.ReleaseObject(skipContent);
                    skipContent.Dispose();
                }
                return;
     
            }
            // Restarting here means the interval is measured between accepted frames, not between
            // events.
            FPSTimer.Restart();

            try
            {
                LiveContentEventArgs args = e as LiveContentEventArgs;
                if (args != null && args.LiveContent != null)
                {
                    MediaLiveSourceBitmapContent content = args.LiveContent as MediaLiveSourceBitmapContent;

                    if (content != null)
                    {
                        _LiveSource.ReleaseObject(content);
                        content.Dispose();
                        content = null;
                    }
                }
            }
            catch(Exception ex)
            {
                // Exceptions are logged and not rethrown into the live source's event call.
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "Error in Milestone Server.", ex);
            }
        }

        private void LiveStatusNotificationEvent(object sender, EventArgs e)
        {
            // None required at present
            return;
        }

        /// <summary>
        /// Stops pending-frame processing first, then detaches the handlers and closes the source.
        /// When there is no live source, only the stop call runs.
        /// </summary>
        public void Disconnect()
        {
            StopProcessingPendingFrames();
            if (_LiveSource != null)
            {
                _LiveSource.LiveContentEvent -= LiveSourceLiveNotificationEvent;
                _LiveSource.LiveStatusEvent -= LiveStatusNotificationEvent;
                _LiveSource.Close();
                _LiveSource = null;
            }
        }

    }
}
