/*
 * Exercises content components on a simulated engine, driving them through GameObjects,
 * Engine.Frame, a settable mouse position and captured Console.Error output. Each test builds its
 * own scene after the constructor's Engine.Reset: a camera tagged as main where rays or drawing
 * need one, then the component under test. Several components forward to a native-side interface
 * passed to Init, and small fakes of ISPInteractive and IUDP record each call as a string, so the
 * tests can check the forwarding order and the fallbacks used before Init. Many components also
 * have SaveFields and ReadFields, and the tests change fields between the two calls to see the
 * saved values come back.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using DraveRix;
using EasyAR;
using HutongGames.PlayMaker;
using UnityEngine;
using VeldeTorInterface;
using WelsaBex;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

// QRHelper, EasyARLauncher and the WelsaBex content components.
public class ContentTests
{
    public ContentTests() { Engine.Reset(); }

    /// <summary>
    /// Returns whatever action writes to Console.Error, which is how the components' logged errors
    /// are checked; the finally puts the old writer back even if action throws, and the exception
    /// still reaches the test.
    /// </summary>
    static string Errors(Action action)
    {
        TextWriter old = Console.Error;
        var sw = new StringWriter();
        Console.SetError(sw);
        try { action(); } finally { Console.SetError(old); }
        return sw.ToString();
    }

    /// <summary>
    /// The tag makes this camera the main camera that ray and drawing code looks for.
    /// </summary>
    static Camera MainCamera()
    {
        var go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        return go.AddComponent<Camera>();
    }

    [Fact]
    public void QRHelperEncodesTextThatZXingReadsBack()
    {
        const string text = "https://example.com/scene?id=1234567890";
        // A size of 256 wide by 200 high is not square, so swapped width and height would show.
        Color32[] pixels = QRHelper.Encode(text, 256, 200);
        Assert.Equal(256 * 200, pixels.Length);
        var gray = new byte[pixels.Length];
        // Pixel i sits in row i / 256 counted from the bottom, so its top-down row is 199 minus
        // that: pixel 0 goes to the start of row 199, and pixel 256 × 199 goes to row 0.
        for (int i = 0; i < pixels.Length; i++)
        {
            Color32 c = pixels[i];
            Assert.True((c.r == 0 && c.g == 0 && c.b == 0) || (c.r == 255 && c.g == 255 && c.b == 255));
            // Rows come bottom-up, as a texture takes them: read them top-down.
            gray[(199 - i / 256) * 256 + i % 256] = c.r;
        }
        var bitmap = new BinaryBitmap(new HybridBinarizer(new RGBLuminanceSource(gray, 256, 200, RGBLuminanceSource.BitmapFormat.Gray8)));
        // PURE_BARCODE tells ZXing that the whole image is the code, with nothing around it to
        // search through.
        var hints = new Dictionary<DecodeHintType, object> { { DecodeHintType.PURE_BARCODE, true } };
        Assert.Equal(text, new QRCodeReader().decode(bitmap, hints).Text);
    }

    [Fact]
    public void EasyARLauncherInitialisesWithTheKeyAndLogsTheRefusedBuild()
    {
        var go = new GameObject("EasyAR");
        // The object starts inactive so that the launcher's start-up runs only on SetActive(true),
        // after AppKey has been set.
        go.SetActive(false);
        var launcher = go.AddComponent<EasyARLauncher>();
        launcher.AppKey = "scene-key";
        // Activation hands the key to ARBuilder; the refused build is logged to Console.Error and
        // not thrown.
        string errors = Errors(() => go.SetActive(true));
        Assert.Equal("scene-key", ARBuilder.Instance.Key);
        Assert.Contains("fail to build AR", errors);
    }

    [Fact]
    public void PaintLineDrawsStrokesAndClearsTheLastOne()
    {
        MainCamera();
        var canvas = new GameObject("canvas");
        var paint = canvas.AddComponent<PaintLine>();
        // One frame before drawing lets the component start.
        Engine.Frame();
        // Each stroke starts at screen (640, 360), moves to x 900 on one frame and to x 910 on the
        // next.
        for (int stroke = 0; stroke < 2; stroke++)
        {
            Engine.MousePosition = new Vector3(640, 360, 0);
            paint.StartPaint();
            Engine.MousePosition = new Vector3(900, 360, 0);
            Engine.Frame();
            // Closer than DrawWidth / PaintSmoothDegree to the last point: skipped.
            Engine.MousePosition = new Vector3(910, 360, 0);
            Engine.Frame();
            paint.StopPaint();
        }
        // Each stroke leaves three children (the lines read below as body, head and tail), so two
        // strokes make six, and clearing the last stroke removes three.
        Assert.Equal(6, canvas.transform.childCount);
        paint.ClearLastStroke();
        Assert.Equal(3, canvas.transform.childCount);

        LineRenderer body = canvas.transform.GetChild(0).GetComponent<LineRenderer>();
        LineRenderer head = canvas.transform.GetChild(1).GetComponent<LineRenderer>();
        LineRenderer tail = canvas.transform.GetChild(2).GetComponent<LineRenderer>();
        // The body holds only the start point and the 900 point; the 910 point was skipped.
        Assert.Equal(2, body.positionCount);
        Assert.Equal(1.3f, body.GetPosition(0).z, 3);
        Assert.True(body.GetPosition(1).x > 0.4f);
        // The head's first point lies 0.5 below the body's start, and the tail starts at the
        // body's end and reaches 0.5 above it.
        Assert.Equal(body.GetPosition(0).y - 0.5f, head.GetPosition(0).y, 3);
        Assert.Equal(body.GetPosition(1).x, tail.GetPosition(0).x, 3);
        Assert.Equal(body.GetPosition(1).y + 0.5f, tail.GetPosition(1).y, 3);

        // Clearing all strokes removes every child, including those of the first stroke.
        paint.ClearPaintedStrokes();
        Assert.Equal(0, canvas.transform.childCount);
    }

    [Fact]
    public void RaycastHitInfoHitsABoxColliderAndMarksAMiss()
    {
        MainCamera();
        var box = new GameObject("box");
        // A box collider is one unit wide by default; centred at z 5, its near face is at z 4.5,
        // so a ray from the origin along +z hits it at distance 4.5 with a normal pointing back
        // along -z.
        box.transform.position = new Vector3(0, 0, 5);
        box.AddComponent<BoxCollider>();
        var info = new GameObject("ray").AddComponent<RaycastHitInfo>();

        info.RayFromMouse = false;
        info.RayOriginPoint = new Vector3(0, 0, 0);
        info.RayDirection = new Vector3(0, 0, 1);
        info.BuildRayHitInfo();
        Assert.Same(box, info.HitGameObject);
        Assert.Equal(4.5f, info.HitDistance, 3);
        Assert.Equal(-1f, info.HitNormal.z, 3);

        // With RayFromMouse set, the ray comes from the main camera through the mouse position:
        // (640, 360) goes through the box and (10, 10) misses it.
        info.RayFromMouse = true;
        Engine.MousePosition = new Vector3(640, 360, 0);
        info.BuildRayHitInfo();
        Assert.Same(box.transform, info.HitTranform);

        Engine.MousePosition = new Vector3(10, 10, 0);
        info.BuildRayHitInfo();
        // A miss clears the hit object, sets the distance and the triangle index to -1 and sets
        // the normal to (-1, -1, -1).
        Assert.Null(info.HitGameObject);
        Assert.Equal(-1f, info.HitDistance);
        Assert.Equal(new Vector3(-1, -1, -1), info.HitNormal);
        Assert.Equal(-1, info.HitTriangleIndex);
    }

    [Fact]
    public void RuntimeRenderTextureMakesTexturesFromSplitSizesAndLogsBadArgs()
    {
        var rrt = new GameObject("rt").AddComponent<RuntimeRenderTexture>();
        // Each split variant reads a width and a height separated by its own character, and the
        // texture gets a 24-bit depth buffer.
        rrt.GenRenderTextureWithCommaSplit("512,256");
        RenderTexture first = rrt.RenderTex;
        Assert.Equal(512, first.width);
        Assert.Equal(256, first.height);
        Assert.Equal(24, first.depth);
        rrt.GenRenderTextureWithColonSplit("128:64");
        // Making a new texture destroys the previous one, and a destroyed Unity object compares
        // equal to null.
        Assert.True(first == null);
        Assert.Equal(128, rrt.Tex.width);
        rrt.GenRenderTextureWithAsteriskSplit("32*16");
        Assert.Equal(16, rrt.RenderTex.height);

        RenderTexture kept = rrt.RenderTex;
        // Bad input is logged and not thrown: three parts log "Illegal args", a non-number logs
        // the FormatException, and neither call replaces the texture.
        Assert.Contains("Illegal args", Errors(() => rrt.GenRenderTextureWithCommaSplit("512,256,1")));
        Assert.Contains("FormatException", Errors(() => rrt.GenRenderTextureWithColonSplit("wide:256")));
        Assert.Same(kept, rrt.RenderTex);
        // Destroying the component's object also destroys the texture it made.
        UnityEngine.Object.Destroy(rrt.gameObject);
        Assert.True(kept == null);
    }

    /// <summary>
    /// A fake native side: each method records a short string in Calls, and each getter returns a
    /// fixed value the agent test expects to see passed through; the Enum properties return
    /// DayOfWeek values so that their names show up as strings.
    /// </summary>
    class Agent : ISPInteractive
    {
        public List<string> Calls = new List<string>();
        void Call(string s) { Calls.Add(s); }
        public bool SeriesBeenLoadedBefore { get { return true; } }
        public Enum SceneStatus { get { return DayOfWeek.Friday; } }
        public string CameraDeivce { get { return "back"; } }
        public Enum TouchStatus { get { return DayOfWeek.Monday; } }
        public Vector2 FingerOnePos { get { return new Vector2(1, 2); } }
        public Vector2 FingerTwoPos { get { return new Vector2(3, 4); } }
        public ARResetFlag ResetARFlag { get { return (ARResetFlag)1; } }
        public Vector2 MarkerSize { get { return new Vector2(20, 10); } }
        public Vector3 Gravity { get; set; }
        public float ShadowDistance { get; set; }
        public string Tag { get; set; }
        public string Message { get; set; }
        public string ShareTag { get; set; }
        public string ShareContent { get; set; }
        public string ShareTitle { get; set; }
        public string ShareThumbUrl { get; set; }
        public string ShareUrl { get; set; }
        public bool ShareSuccess { get { return true; } }
        public string SysLanguage { get { return "zh"; } }
        public string ScrOrientation { get { return "Portrait"; } }
        public string DeviceID { get { return "device"; } }
        public Color BrushColor { get { return Color.white; } }
        public float BrushWidth { get { return 3; } }
        public void setPaintObjectTransform(Transform t) { Call("paint " + t.name); }
        public void SetAppURLImpl(string s) { Call("appURL " + s); }
        public void SetDownloadURLImpl(string s) { Call("downloadURL " + s); }
        public void JumpToOtherAppWithLastThreeSplitImpl(string s) { Call("jump " + s); }
        public void JumpToOtherAppImpl() { Call("jump"); }
        public void ShowUIImpl() { Call("show"); }
        public void HideUIImpl() { Call("hide"); }
        public void OpenURLImpl(string s) { Call("open " + s); }
        public void SendClickEventWithLastThreeSplitImpl(string s) { Call("click " + s); }
        public void SendDurationEventWithLastThreeSplitImpl(string s) { Call("duration " + s); }
        public void ResetARContentImpl() { Call("reset"); }
        public void DismissARContentImpl() { Call("dismiss"); }
        public void TakePhotoImpl() { Call("photo"); }
        public void StartCaptureImpl() { Call("start capture"); }
        public void StopCaptureImpl() { Call("stop capture"); }
        public void ChangeCameraImpl() { Call("camera"); }
        public void PresentAlbumImpl() { Call("album"); }
        public void DialPhoneNumberImpl(string s) { Call("dial " + s); }
        public void SetARKitPanel(GameObject g) { Call("panel " + g.name); }
        /// <summary>
        /// Tag and Message are read at call time, so the agent must set them before the call.
        /// </summary>
        public void ShowBundleMessageTmpl() { Call("message " + Tag + "/" + Message); }
        public void ShareBundleMessageTmpl() { Call("share " + ShareTitle + "/" + ShareUrl); }
    }

    [Fact]
    public void SPAgentForwardsToTheAgentAndFallsBackWithoutOne()
    {
        // Before Init every call is ignored and every getter gives a fallback: zero gravity even
        // after a set, marker size (-1, -1), reset flag 0, "Unknown" language, null scene status
        // and a red brush of width 1.
        var agent = new GameObject("agent").AddComponent<SPAgent>();
        agent.ShowUI();
        agent.Gravity = new Vector3(0, -9.8f, 0);
        Assert.Equal(Vector3.zero, agent.Gravity);
        Assert.Equal(new Vector2(-1, -1), agent.MarkerSize);
        Assert.Equal(0, agent.ResetARFlag);
        Assert.Equal("Unknown", agent.SysLanguage);
        Assert.Null(agent.ARSceneStatus);
        Assert.Equal(Color.red, agent.BrushColor);
        Assert.Equal(1f, agent.BrushWidth);
        agent.SetTag("early");
        agent.SetMessage("early");

        var host = new Agent();
        // After Init, one frame passes the agent's own transform to setPaintObjectTransform, so
        // "paint agent" is the first call, and the ShowUI made before Init is not recorded.
        agent.Init(host);
        Engine.Frame();
        agent.ShowUI();
        agent.OpenURL("http://example.com");
        agent.JumpToOtherAppWithLastThreeSplit("a,b,c");
        agent.SetTag("t");
        agent.SetMessage("m");
        // The message and share calls carry the tag, message, title and URL set just before them,
        // not the "early" values set before Init.
        agent.SendMessageToNative();
        agent.SetShareTitle("title");
        agent.SetShareUrl("url");
        agent.ShareBundleMessage();
        agent.DialPhoneNumber("10086");
        agent.SetARPanel(new GameObject("panel"));
        agent.Gravity = new Vector3(0, -9.8f, 0);
        Assert.Equal(new[] { "paint agent", "show", "open http://example.com", "jump a,b,c", "message t/m",
            "share title/url", "dial 10086", "panel panel" }, host.Calls);
        Assert.Equal(-9.8f, host.Gravity.y);
        // Enum values from the host come back as their names.
        Assert.Equal("Friday", agent.ARSceneStatus);
        Assert.Equal("Monday", agent.TouchStatus);
        Assert.Equal(1, agent.ResetARFlag);
        Assert.Equal(new Vector2(20, 10), agent.MarkerSize);
        Assert.Equal(3f, agent.BrushWidth);
    }

    [Fact]
    public void AnimatorAndCameraWrappersSetAndRestoreTheirTargets()
    {
        var go = new GameObject("animated");
        Animator animator = go.AddComponent<Animator>();
        var anim = go.AddComponent<SPAnimatorWrapper>();
        // The split variants take a parameter name and a value: "Speed:3" sets Speed to 3, and
        // "Blend*0.5" must still give 0.5 under a culture that uses a decimal comma.
        anim.SetBoolTrue("Run");
        anim.SetIntegerWithColonSplit("Speed:3");
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");     // a device whose decimal separator is a comma
        try
        {
            anim.SetFloatWithAsteriskSplit("Blend*0.5");
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        // A name with no value logs "Illegal args" instead of throwing.
        Assert.Contains("Illegal args", Errors(() => anim.SetIntegerWithCommaSplit("Speed")));
        Assert.True(animator.GetBool("Run"));
        Assert.Equal(3, animator.GetInteger("Speed"));
        Assert.Equal(0.5f, animator.GetFloat("Blend"));
        // SaveFields keeps the target, so clearing it and then calling ReadFields brings it back.
        anim.SaveFields();
        anim.TargetAnimator = null;
        anim.ReadFields();
        Assert.Same(animator, anim.TargetAnimator);

        var lone = new GameObject("no camera").AddComponent<SPCameraWrapper>();
        // On an object without a camera, the added wrapper compares equal to null.
        Assert.True(lone == null);
        Camera main = MainCamera();
        var cam = main.gameObject.AddComponent<SPCameraWrapper>();
        // The wrapper's properties write to and read from whichever camera is the current target.
        cam.FieldOfView = 45;
        Assert.Equal(45f, main.fieldOfView);
        cam.SaveFields();
        Camera other = new GameObject("other").AddComponent<Camera>();
        other.farClipPlane = 50;
        cam.TargetCamera = other;
        Assert.Equal(50f, cam.FarClipPlane);
        cam.ReadFields();
        Assert.Same(main, cam.TargetCamera);
        // CopyFromCamera copies the other camera's settings onto the target, here its far clip
        // plane of 50.
        cam.CopyFromCamera(other);
        Assert.Equal(50f, main.farClipPlane);
    }

    [Fact]
    public void TextureInfoCountsChannelsAboveAndAtOrBelowThresholds()
    {
        var tex = new Texture2D(2, 2);
        tex.SetPixels(new[] { new Color(0.2f, 0.8f, 0.5f, 1), new Color(0.6f, 0.5f, 0.9f, 1),
            new Color(0.7f, 0.1f, 0.5f, 0.5f), new Color(0.9f, 0.9f, 0.1f, 0) });
        tex.Apply();
        var info = new GameObject("info").AddComponent<TextureInfo>();
        info.ColorThreshold = 0.5f;
        info.RedThreshold = 0.65f;
        info.TargetTexture2D = tex;
        // Red is counted against RedThreshold 0.65: 0.7 and 0.9 are high, 0.2 and 0.6 low. In the
        // other channels a value at the threshold counts as low: blue has only 0.9 high and 0.5,
        // 0.5 and 0.1 low, and alpha has the two 1s high and 0.5 and 0 low.
        Assert.Equal(4, info.PixelsNumber);
        Assert.Equal(new[] { 2, 2, 2, 2, 1, 3, 2, 2 }, new[] { info.RedHighNumber, info.RedLowNumber,
            info.GreenHighNumber, info.GreenLowNumber, info.BlueHighNumber, info.BlueLowNumber,
            info.AlphaHighNumber, info.AlphaLowNumber });

        // At mipmap level 1 a 2 × 2 texture is 1 × 1, so assigning the texture again counts a
        // single pixel.
        info.MipmapLevel = 1;
        info.TargetTexture = tex;
        Assert.Equal(1, info.PixelsNumber);

        info.SaveFields();
        info.MipmapLevel = 0;
        info.ColorThreshold = 0;
        info.ReadFields();
        Assert.Equal(1, info.MipmapLevel);
        Assert.Equal(0.65f, info.RedThreshold);
    }

    /// <summary>
    /// A fake UDP: the settings are plain properties the test reads back, the four actions are
    /// recorded in order and ReceivedString is always "pong".
    /// </summary>
    class Udp : IUDP
    {
        public List<string> Calls = new List<string>();
        public string IP { get; set; }
        public int PortNumber { get; set; }
        public Transform ReceivingHandler { get; set; }
        public string HandlingMethodName { get; set; }
        public string HandlingMethodParam { get; set; }
        public string ReceivedString { get { return "pong"; } }
        public void StartListeningImpl() { Calls.Add("listen"); }
        public void ConnectImpl() { Calls.Add("connect"); }
        public void SendMsgImpl(string msg) { Calls.Add("send " + msg); }
        public void DisconnectImpl() { Calls.Add("disconnect"); }
    }

    [Fact]
    public void NetworkUDPPushesItsSettingsToTheUDPOnInitAndAfter()
    {
        var go = new GameObject("net");
        var net = go.AddComponent<NetworkUDP>();
        net.IP = "127.0.0.1";
        net.PortNumber = 9000;
        net.HandlingMethodName = "OnReceive";
        // Before Init the component only stores settings: StartConnect does nothing and
        // ReceivedString is null.
        net.StartConnect();
        Assert.Null(net.ReceivedString);

        var udp = new Udp();
        // Init copies the stored IP and port into the UDP object, and settings changed afterwards
        // are forwarded at once.
        net.Init(udp);
        Assert.Equal("127.0.0.1", udp.IP);
        Assert.Equal(9000, udp.PortNumber);
        net.ReceivingHandler = go.transform;
        net.HandlingMethodParam = "param";
        net.PortNumber = 9001;
        Assert.Same(go.transform, udp.ReceivingHandler);
        Assert.Equal("param", udp.HandlingMethodParam);
        Assert.Equal(9001, udp.PortNumber);
        net.StartListening();
        net.StartConnect();
        net.SendMsg("ping");
        net.Disconnect();
        Assert.Equal(new[] { "listen", "connect", "send ping", "disconnect" }, udp.Calls);
        Assert.Equal("pong", net.ReceivedString);

        net.SaveFields();
        net.PortNumber = 1;
        net.ReceivingHandler = null;
        // ReadFields restores the port and handler that were saved after Init.
        net.ReadFields();
        Assert.Equal(9001, net.PortNumber);
        Assert.Same(go.transform, net.ReceivingHandler);
    }

    [Fact]
    public void GifAdaptorSetsTheFrameIndexAndSendsNewGifFrame()
    {
        var go = new GameObject("gif");
        var fsm = go.AddComponent<PlayMakerFSM>();
        // The FSM needs an int variable named curGifFrameIdx for the adaptor to write into.
        fsm.FsmVariables.IntVariables = new[] { new FsmInt("curGifFrameIdx") };
        go.AddComponent<GifAnimatorMessageAdaptorV1>().fsm = fsm;
        // SendMessage calls OnGIF_SetFrame on the object's components; the adaptor copies the
        // frame's _index into the variable and sends the NewGifFrame event.
        go.SendMessage("OnGIF_SetFrame", new zneGIF.Frame { _index = 7 });
        Assert.Equal(7, fsm.FsmVariables.GetFsmInt("curGifFrameIdx").Value);
        Assert.Equal(new[] { "NewGifFrame" }, fsm.SentEvents);
    }
}
