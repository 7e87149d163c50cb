// Stand-in for XInputDotNetPure (XInput gamepads): no pad is connected unless the host or a test sets a state.
namespace XInputDotNetPure
{
    public enum PlayerIndex { One, Two, Three, Four }
    public enum ButtonState { Released, Pressed }

    public struct GamePadButtons
    {
        public ButtonState Start, Back, LeftStick, RightStick, LeftShoulder, RightShoulder, Guide, A, B, X, Y;
    }

    public struct GamePadDPad { public ButtonState Up, Down, Left, Right; }

    public struct GamePadThumbSticks
    {
        public struct StickValue { public float X, Y; }
        public StickValue Left, Right;
    }

    public struct GamePadTriggers { public float Left, Right; }

    public struct GamePadState
    {
        public bool IsConnected;
        public GamePadButtons Buttons;
        public GamePadDPad DPad;
        public GamePadThumbSticks ThumbSticks;
        public GamePadTriggers Triggers;
    }

    public static class GamePad
    {
        static readonly GamePadState[] states = new GamePadState[4];
        static readonly float[,] vibration = new float[4, 2];
        public static GamePadState GetState(PlayerIndex playerIndex) => states[(int)playerIndex];
        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor) { vibration[(int)playerIndex, 0] = leftMotor; vibration[(int)playerIndex, 1] = rightMotor; }
        // Host/test side: plug a pad in (state.IsConnected true) or pull it out, and read the motors back.
        public static void SetState(PlayerIndex playerIndex, GamePadState state) => states[(int)playerIndex] = state;
        public static float GetVibration(PlayerIndex playerIndex, bool right) => vibration[(int)playerIndex, right ? 1 : 0];
    }
}
