/*
 * Declares the managed view of an ActiveX viewer control so that .NET code can create the control
 * and call it through COM. Constructing CatbrowserClass makes the runtime create the COM object
 * registered under its Guid. Each extern method has no managed body and is forwarded to that
 * object. _DCatbrowser is the dispatch-only interface those calls travel through, so a member is
 * chosen by its DispId rather than by its position. The class repeats all 43 members with the same
 * DispIds. ClassInterface None stops the runtime from generating its own class interface, and
 * ComSourceInterfaces lets .NET event handlers subscribe to the control's events.
 */
namespace CATBROWSERLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.CustomMarshalers;
    using System.Runtime.CompilerServices;
    
    
    /// <summary>
    ///The CoClass Catbrowser.
    ///</summary>
    [ComImport()]
    [Guid("767C5E48-3173-4B4A-9ED8-922724697AC9")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(CATBROWSERLib._DCatbrowserEvents))]
    public partial class CatbrowserClass : _DCatbrowser, Catbrowser, CATBROWSERLib._DCatbrowserEvents_Event
    {
        
        // Methods
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void stop();
        
        /// <summary>
        /// The control allocates the returned name as a BSTR. Interop copies it into a managed
        /// string and frees the native copy, so the caller owns nothing unmanaged afterwards.
        /// </summary>
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern string ringName(short ring);
        
        /// <summary>
        /// Like ringName, this takes a 16-bit identifier and hands back a marshaled string. The
        /// DispId here must stay 3, as in _DCatbrowser, or the name lookup would dispatch to a
        /// different member.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(3)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern string cameraName(short camera);
        
        /// <summary>
        /// The argument is named offset, unlike the camera arguments elsewhere. The result is a
        /// short, so it can be passed straight into any of the camera parameters below without a
        /// cast.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern short cameraNumber(short offset);
        
        /// <summary>
        /// The point in time is split into six separate shorts instead of one date value. A
        /// DateTime's Year, Month, Day, Hour, Minute and Second each fit in a short, so they can be
        /// cast one by one. For example, 14:05:30 becomes hour 14, minute 5, second 30.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(5)]
        public virtual extern short gotoTime(short camera, short ring, short year, short month, short day, short hour, short minute, short second);
        
        /// <summary>
        /// This and the review calls that follow, up to reviewStepBwd, address playback by the same
        /// camera and ring pair that gotoTime uses. Each returns a short from the control.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(6)]
        public virtual extern short reviewHome(short camera, short ring);
        
        /// <summary>
        /// This shares the camera-and-ring signature of the other review calls. Only its DispId, 7,
        /// tells the dispatch layer which action to run.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(7)]
        public virtual extern short reviewPause(short camera, short ring);
        
        /// <summary>
        /// This is the counterpart of reviewHome, with the same camera and ring addressing and a
        /// short result.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(8)]
        public virtual extern short reviewEnd(short camera, short ring);
        
        /// <summary>
        /// The play calls come in a forward and backward pair, DispIds 9 and 10. Swapping either
        /// DispId would reverse the direction the control plays.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(9)]
        public virtual extern short reviewPlayFwd(short camera, short ring);
        
        /// <summary>
        /// This is the backward partner of reviewPlayFwd, with identical parameter types.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(10)]
        public virtual extern short reviewPlayBwd(short camera, short ring);
        
        /// <summary>
        /// The step calls mirror the play pair but take DispIds 11 and 12.
        /// </summary>
        [DispId(11)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern short reviewStepFwd(short camera, short ring);
        
        /// <summary>
        /// This is the backward partner of reviewStepFwd. It is the last of the camera-and-ring
        /// review controls.
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern short reviewStepBwd(short camera, short ring);
        
        /// <summary>
        /// The result comes back as one string, not an array. This declaration does not fix how
        /// several formats would be separated inside it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(13)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern string formatsForCamera(short camera);
        
        /// <summary>
        /// Here the return attribute is listed after DispId, unlike in formatsForCamera. Attribute
        /// order has no effect on marshaling.
        /// </summary>
        [DispId(14)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string resolutionsForCamera(short camera);
        
        /// <summary>
        /// format and res are marshaled as BSTRs, the same string type returned by formatsForCamera
        /// and resolutionsForCamera.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(15)]
        public virtual extern short startLive(short camera, [MarshalAs(UnmanagedType.BStr)] string format, [MarshalAs(UnmanagedType.BStr)] string res);
        
        /// <summary>
        /// This takes no arguments and returns nothing, so the caller gets no status value from it.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(16)]
        public virtual extern void updateConfig();
        
        /// <summary>
        /// This is the closing partner of connectUnit. Both return void.
        /// </summary>
        [DispId(17)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void disconnect();
        
        /// <summary>
        /// The count is a signed short, so it can report at most 32767 cameras.
        /// </summary>
        [DispId(18)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern short numCameras();
        
        /// <summary>
        /// The command and its two sub-command values are plain shorts. Their meaning is set by the
        /// control, not by this declaration.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(19)]
        public virtual extern short ptzCommand(short camera, short command, short sub_cmd0, short sub_cmd1);
        
        /// <summary>
        /// Pan, tilt and zoom travel in a single call, each as a signed short, so negative values
        /// are representable.
        /// </summary>
        [DispId(20)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern short ptzMove(short camera, short pan, short tilt, short zoom);
        
        /// <summary>
        /// This takes only the camera, with no motion values, and returns a short like ptzMove and
        /// ptzCommand.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(21)]
        public virtual extern short ptzStop(short camera);
        
        /// <summary>
        /// The version comes back as text, not as numbers, so comparing versions means parsing the
        /// string.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(22)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string version();
        
        /// <summary>
        /// Unlike requestCameraStatus and requestAudioConfig, which return nothing, this request
        /// returns a short. It takes a camera number as its only argument.
        /// </summary>
        [DispId(23)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern short requestRingsForCamera(short camera_number);
        
        /// <summary>
        /// ip, login and password are passed as BSTRs, and the port as a signed 16-bit short. Port
        /// values from 0 to 32767 fit without a cast. The call returns void, so it yields no
        /// success value of its own.
        /// </summary>
        [DispId(24)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void connectUnit([MarshalAs(UnmanagedType.BStr)] string ip, short port, [MarshalAs(UnmanagedType.BStr)] string login, [MarshalAs(UnmanagedType.BStr)] string password);
        
        /// <summary>
        /// This and disableReviewTime switch a setting that reviewTimeEnabled reports back.
        /// </summary>
        [DispId(25)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void enableReviewTime();
        
        /// <summary>
        /// This turns off the state that enableReviewTime turns on.
        /// </summary>
        [DispId(26)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void disableReviewTime();
        
        /// <summary>
        /// The managed bool is the read-back for the enable and disable pair above.
        /// </summary>
        [DispId(27)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool reviewTimeEnabled();
        
        /// <summary>
        /// This belongs to the trio enableCaptureRGBFrames, disableCaptureRGBFrames and
        /// capturingRGBFrames. It works the same way as the review-time trio, with DispIds 28 to
        /// 30.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(28)]
        public virtual extern void enableCaptureRGBFrames();
        
        /// <summary>
        /// This turns off the capture that enableCaptureRGBFrames starts.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(29)]
        public virtual extern void disableCaptureRGBFrames();
        
        /// <summary>
        /// The bool reports the state set by the two calls above.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(30)]
        public virtual extern bool capturingRGBFrames();
        
        /// <summary>
        /// This request takes no camera argument and returns nothing, so no result comes back from
        /// the call itself.
        /// </summary>
        [DispId(31)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void requestCameraStatus();
        
        /// <summary>
        /// The trigger is chosen by a short number. The method has no return value.
        /// </summary>
        [DispId(32)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void activateUserTrigger(short trigger_number);
        
        /// <summary>
        /// Like numCameras, the count is a signed short with a ceiling of 32767.
        /// </summary>
        [DispId(33)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern short numRings();
        
        /// <summary>
        /// Singular cameraFormat returns one string for a camera number. The plural
        /// formatsForCamera, DispId 13, is a separate member.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(34)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern string cameraFormat(short camera_number);
        
        /// <summary>
        /// The bool result lets the caller see whether dumping started. target_path and
        /// filename_prefix are BSTRs, and wrap_count is a short.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(35)]
        public virtual extern bool startDumpDisplayFrames([MarshalAs(UnmanagedType.BStr)] string target_path, [MarshalAs(UnmanagedType.BStr)] string filename_prefix, short wrap_count);
        
        /// <summary>
        /// This is the stopping partner of startDumpDisplayFrames and returns nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(36)]
        public virtual extern void stopDumpDisplayFrames();
        
        /// <summary>
        /// This takes no arguments and returns nothing, like requestCameraStatus.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(37)]
        public virtual extern void requestAudioConfig();
        
        /// <summary>
        /// audio_input is an unsigned 16-bit value from 0 to 65535, unlike the signed shorts
        /// elsewhere. compress is a 32-bit int. The bool result reports whether listening started.
        /// </summary>
        [DispId(38)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool startListen(ushort audio_input, int compress);
        
        /// <summary>
        /// This is the stopping partner of startListen.
        /// </summary>
        [DispId(39)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void stopListen();
        
        /// <summary>
        /// This mirrors startListen with an output channel instead of an input. It uses the same
        /// ushort and int parameter types and a bool result.
        /// </summary>
        [DispId(40)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool startCall(ushort audio_output, int compress);
        
        /// <summary>
        /// This is the stopping partner of startCall. It returns void, as stopListen does.
        /// </summary>
        [DispId(41)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void stopCall();
        
        /// <summary>
        /// Deinterlacing is switched by this pair only. No query method for it is declared.
        /// </summary>
        [DispId(42)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void enableDeinterlacing();
        
        /// <summary>
        /// This is the last DispId, 43. Any new member would need a DispId that is unused in both
        /// the class and the interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(43)]
        public virtual extern void disableDeinterlacing();
    }
    
    /// <summary>
    /// Because the interface is InterfaceIsIDispatch, every call goes through IDispatch::Invoke
    /// with the member's DispId. The order of these declarations therefore does not matter, but
    /// each DispId must match the control's and the copy in CatbrowserClass. FHidden and
    /// FDispatchable describe it as a hidden dispinterface.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    [Guid("A14035CB-89BA-4C62-8D70-56D72B47CAEA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport()]
    public interface _DCatbrowser
    {
        
        // Methods
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void stop();
        
        /// <summary>
        /// Each member from here repeats the coclass signature. A type change made on only one side
        /// would break the match between class and interface.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        string ringName(short ring);
        
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(3)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        string cameraName(short camera);
        
        [DispId(4)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short cameraNumber(short offset);
        
        /// <summary>
        /// The six time fields carry the same parameter order as the class version: year, month,
        /// day, hour, minute, second.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short gotoTime(short camera, short ring, short year, short month, short day, short hour, short minute, short second);
        
        [DispId(6)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short reviewHome(short camera, short ring);
        
        [DispId(7)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short reviewPause(short camera, short ring);
        
        [DispId(8)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short reviewEnd(short camera, short ring);
        
        [DispId(9)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short reviewPlayFwd(short camera, short ring);
        
        [DispId(10)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short reviewPlayBwd(short camera, short ring);
        
        [DispId(11)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short reviewStepFwd(short camera, short ring);
        
        [DispId(12)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short reviewStepBwd(short camera, short ring);
        
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(13)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        string formatsForCamera(short camera);
        
        [DispId(14)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string resolutionsForCamera(short camera);
        
        /// <summary>
        /// format and res must stay BSTR-marshaled here, as in the class, for the strings to reach
        /// the control correctly.
        /// </summary>
        [DispId(15)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short startLive(short camera, [MarshalAs(UnmanagedType.BStr)] string format, [MarshalAs(UnmanagedType.BStr)] string res);
        
        [DispId(16)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void updateConfig();
        
        [DispId(17)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void disconnect();
        
        [DispId(18)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short numCameras();
        
        [DispId(19)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short ptzCommand(short camera, short command, short sub_cmd0, short sub_cmd1);
        
        [DispId(20)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short ptzMove(short camera, short pan, short tilt, short zoom);
        
        [DispId(21)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short ptzStop(short camera);
        
        [DispId(22)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string version();
        
        [DispId(23)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short requestRingsForCamera(short camera_number);
        
        /// <summary>
        /// This declares the same signature as the class member. The port stays a signed short on
        /// both sides.
        /// </summary>
        [DispId(24)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void connectUnit([MarshalAs(UnmanagedType.BStr)] string ip, short port, [MarshalAs(UnmanagedType.BStr)] string login, [MarshalAs(UnmanagedType.BStr)] string password);
        
        [DispId(25)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void enableReviewTime();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(26)]
        void disableReviewTime();
        
        [DispId(27)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool reviewTimeEnabled();
        
        [DispId(28)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void enableCaptureRGBFrames();
        
        [DispId(29)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void disableCaptureRGBFrames();
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(30)]
        bool capturingRGBFrames();
        
        [DispId(31)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void requestCameraStatus();
        
        [DispId(32)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void activateUserTrigger(short trigger_number);
        
        [DispId(33)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short numRings();
        
        [DispId(34)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string cameraFormat(short camera_number);
        
        /// <summary>
        /// The return attribute is absent here, so the bool uses the default marshaling in both
        /// copies.
        /// </summary>
        [DispId(35)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool startDumpDisplayFrames([MarshalAs(UnmanagedType.BStr)] string target_path, [MarshalAs(UnmanagedType.BStr)] string filename_prefix, short wrap_count);
        
        [DispId(36)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void stopDumpDisplayFrames();
        
        [DispId(37)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void requestAudioConfig();
        
        /// <summary>
        /// The parameter types must stay ushort and int to match the class declaration with DispId
        /// 38.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(38)]
        bool startListen(ushort audio_input, int compress);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(39)]
        void stopListen();
        
        /// <summary>
        /// This must keep DispId 40 and the ushort and int parameters, identical to the class copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(40)]
        bool startCall(ushort audio_output, int compress);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(41)]
        void stopCall();
        
        [DispId(42)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void enableDeinterlacing();
        
        /// <summary>
        /// This is the final member, the matching pair of the class's disableDeinterlacing.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(43)]
        void disableDeinterlacing();
    }
}
