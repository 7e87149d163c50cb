// Input: the default bindings GlobalInputManager writes, where a key came from, the keyboard profile's interface
// reads that menus use, ButtonSystem's forced keys, and the splash scene's resolution choice.
using UnityEngine;
using XInputDotNetPure;
using Xunit;

public class InputTests : GameTest
{
    public InputTests() { Load("GlobalGameManagerScene"); }

    static GlobalInputManagerData Data { get { return GlobalInputManager.instance.inputData; } }

    // One player on the keyboard, a second ready on joystick 2 with a PS4 pad; four profiles each, in InputType order.
    [Fact]
    public void DefaultInputData()
    {
        Assert.Equal(1, Data.numberOfPlayers);
        var p1 = Data.playersInputList[0];
        var p2 = Data.playersInputList[1];
        Assert.Equal(InputType.Keyboard, p1.currentInputType);
        Assert.Equal(InputType.Ps4, p2.currentInputType);
        Assert.Equal(new[] { 1, 2 }, new[] { p1.joystickNumber, p2.joystickNumber });
        Assert.Equal(new[] { 0, 1 }, new[] { p1.playerNum, p2.playerNum });
        foreach (var p in Data.playersInputList)
            Assert.Equal(new[] { InputType.Keyboard, InputType.Ps4, InputType.XboxOne, InputType.Joycons }, p.inputType.ConvertAll(i => i.myInputType));
        var keys = Data.GetInputProfile(0);
        Assert.Equal(InputType.Keyboard, keys.myInputType);
        Assert.Equal(new[] { KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D }, new[] { keys.up, keys.down, keys.left, keys.right });
        Assert.Equal(new[] { KeyCode.E, KeyCode.Space, KeyCode.LeftControl, KeyCode.Escape }, new[] { keys.interact, keys.dash, keys.guard, keys.pause });
        var pad = Data.GetInputProfile(1);
        Assert.Equal(InputType.Ps4, pad.myInputType);
        Assert.Equal(KeyCode.Joystick2Button3, pad.interact);
        Assert.Equal(KeyCode.Joystick2Button1, pad.dash);
        Assert.Equal(KeyCode.JoystickButton3, p1.inputType[1].interact);
    }

    // A keyboard key is the keyboard; a joystick key names its pad number, whose name tells PS4 from Xbox; 5..8 are XInput.
    [Theory]
    [InlineData(KeyCode.Return, InputType.Keyboard, 0)]
    [InlineData(KeyCode.Joystick2Button1, InputType.Ps4, 2)]
    [InlineData(KeyCode.Joystick1Button0, InputType.XboxOne, 1)]
    [InlineData(KeyCode.Joystick3Button0, InputType.XboxOne, 3)]
    [InlineData(KeyCode.Joystick6Button0, InputType.XboxOne, 6)]
    public void DetectWhereInputCameFrom(KeyCode key, InputType device, int joy)
    {
        StubEngine.SetJoystickNames("Xbox Controller", "Wireless Controller", "Generic Pad");
        var used = InputType.Joycons;
        int num = -1;
        GlobalInputManager.instance.DetectWhereInputCameFrom(key, ref used, ref num);
        Assert.Equal(device, used);
        Assert.Equal(joy, num);
    }

    // An Xbox pad is given to the joystick it pressed on: pad 3 pressed on joystick 1, then pad 2 on joystick 2 (a
    // second player joining) leaves joystick 1 with pad 3, whose trigger it still reads.
    [Fact]
    public void ASecondXboxPadLeavesTheFirstJoystickItsPad()
    {
        StubEngine.SetJoystickNames("Xbox Controller", "Xbox Controller");
        var pressed = new GamePadState { IsConnected = true };
        pressed.Buttons.A = ButtonState.Pressed;
        var idle = new GamePadState { IsConnected = true };
        try
        {
            var used = InputType.Keyboard;
            int num = 0;
            GamePad.SetState(PlayerIndex.Three, pressed);
            GlobalInputManager.instance.DetectWhereInputCameFrom(KeyCode.Joystick1Button0, ref used, ref num);
            GamePad.SetState(PlayerIndex.Three, idle);
            GamePad.SetState(PlayerIndex.Two, pressed);
            GlobalInputManager.instance.DetectWhereInputCameFrom(KeyCode.Joystick2Button0, ref used, ref num);
            GamePad.SetState(PlayerIndex.Two, idle);
            idle.Triggers.Right = 1f;
            GamePad.SetState(PlayerIndex.Three, idle);
            Assert.Equal(1f, GlobalInputManager.instance.GetXInputTriggers(1, "XboxOneRT"));
            Assert.Equal(0f, GlobalInputManager.instance.GetXInputTriggers(2, "XboxOneRT"));
        }
        finally
        {
            for (int i = 0; i < 4; i++) GamePad.SetState((PlayerIndex)i, new GamePadState());
        }
    }

    // What menus read from the keyboard profile: arrows or the profile's WASD as axes, Return/Space to confirm,
    // Escape to go back; held confirm also takes the keyboard profile's dash and interact keys.
    [Fact]
    public void KeyboardProfileInterfaceInput()
    {
        var keys = Data.GetInputProfile(0);
        var ps4 = Data.playersInputList[0].inputType[1];
        void Held(KeyCode k, bool on) { StubEngine.SetKey(k, on); }
        Assert.Equal(0f, keys.VerticalAxisInterface());
        Held(KeyCode.UpArrow, true); Assert.Equal(1f, keys.VerticalAxisInterface()); Held(KeyCode.UpArrow, false);
        Held(KeyCode.S, true); Assert.Equal(-1f, keys.VerticalAxisInterface()); Held(KeyCode.S, false);
        Held(KeyCode.LeftArrow, true); Assert.Equal(-1f, keys.HorizontalAxisInterface()); Held(KeyCode.LeftArrow, false);
        Held(KeyCode.D, true); Assert.Equal(1f, keys.HorizontalAxisInterface()); Held(KeyCode.D, false);
        Held(KeyCode.RightArrow, true); Assert.Equal(1f, ps4.HorizontalAxisInterface()); Held(KeyCode.RightArrow, false);
        Frames(1);

        Held(KeyCode.Return, true);
        Assert.True(keys.PositiveInterfaceButtonDown());
        Assert.False(keys.PositiveInterfaceButtonDown(false, false));
        Assert.True(keys.PositiveInterfaceButton());
        Held(KeyCode.Return, false);
        Frames(1);
        Held(KeyCode.E, true);
        Assert.True(keys.PositiveInterfaceButton());
        Assert.False(ps4.PositiveInterfaceButton());
        Assert.False(keys.PositiveInterfaceButtonDown());
        Assert.True(keys.TertiaryInterfaceButtonDown());
        Held(KeyCode.Escape, true);
        Assert.True(keys.NegativeInterfaceButtonDown());
        Assert.True(PopupManager.instance.QuitPopupInput());
        Frames(1);
        Assert.False(keys.NegativeInterfaceButtonDown());
    }

    // Forced keys (on-screen buttons) count on mobile, with an Xbox pad, or when asked between scenes; real keys always.
    [Fact]
    public void ButtonSystemForcedKeys()
    {
        try
        {
            ButtonSystem.forceGetKey.Add(KeyCode.X);
            ButtonSystem.forceGetKeyDown.Add(KeyCode.X);
            Assert.False(ButtonSystem.GetKey(KeyCode.X));
            Assert.False(ButtonSystem.GetKeyDown(KeyCode.X));
            Assert.True(ButtonSystem.GetKey(KeyCode.X, true));
            GlobalInputManager.instance.isSomeoneUsingXbox = true;
            Assert.True(ButtonSystem.GetKey(KeyCode.X));
            GlobalInputManager.instance.isSomeoneUsingXbox = false;
            GlobalGameManager.instance.mobile = true;
            Assert.True(ButtonSystem.GetKeyDown(KeyCode.X));
            GlobalGameManager.instance.mobile = false;
            StubEngine.SetKey(KeyCode.Z, true);
            Assert.True(ButtonSystem.GetKey(KeyCode.Z) && ButtonSystem.GetKeyDown(KeyCode.Z));
            StubEngine.SetKey(KeyCode.Z, false);
            Assert.True(ButtonSystem.GetKeyUp(KeyCode.Z));
        }
        finally
        {
            ButtonSystem.forceGetKey.Clear();
            ButtonSystem.forceGetKeyDown.Clear();
        }
    }

    // The saved width steps down while the display's last listed width is below it, and is set at 16:9;
    // a width outside the list changes nothing.
    [Theory]
    [InlineData(1920, 1920, 1920, 1080)]
    [InlineData(1366, 1920, 1280, 720)]
    [InlineData(1024, 1920, 800, 450)]
    [InlineData(640, 1920, 400, 225)]
    [InlineData(1920, 2560, 2560, 1440)]
    [InlineData(1920, 1000, 1, 1)]
    public void CheckBestResolutionFitsTheSavedSizeToTheDisplay(int display, int saved, int width, int height)
    {
        PlayerPrefs.SetInt("Resolution", saved);
        Screen.resolutions = new[] { new Resolution { width = 1024, height = 768 }, new Resolution { width = display, height = 768 } };
        Screen.SetResolution(1, 1, false);
        try { Build.Obj("Splash").AddComponent<SplashScreenScene>().CheckBestResolution(); }
        finally { Screen.resolutions = new[] { Screen.currentResolution }; }
        Assert.Equal(new[] { width, height }, new[] { Screen.width, Screen.height });
    }
}
