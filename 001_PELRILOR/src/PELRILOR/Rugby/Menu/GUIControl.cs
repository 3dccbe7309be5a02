using System.Collections.Generic;
using InputLib;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// Reads the menu inputs of every pad (GameInput's named buttons and axes, which
    /// GlobalControllerManager maps to pads and keys) and hands each to the screen in focus.
    /// WidgetOverlayStack gives focus to the screen it puts on top; a screen that takes no input
    /// (one with no actions registered, like the help bar) passes it to the screen focused before.
    /// Inside the screen, the selected widget of its WidgetPanel has the first go, then that
    /// widget's parentWidget chain, then the widgets on the screen's own object.
    /// </summary>
    public class GUIControl : MonoBehaviour
    {
        private const int MAX_CONTROLLERS = 4;

        /// <summary>
        /// As the pad sticks are bound to the named axes LeftRight and UpDown.
        /// </summary>
        private const float STICK_DEAD_ZONE = 0.2f;

        private static readonly InputType[] buttonTypes =
        {
            InputType.aButton, InputType.bButton, InputType.xButton, InputType.yButton, InputType.startButton,
            InputType.l1, InputType.l2, InputType.r1, InputType.r2, InputType.r3
        };

        private static readonly string[] buttonNames =
        {
            "aButton", "bButton", "xButton", "yButton", "startButton",
            "l1Button", "l2Button", "r1Button", "r2Button", "r3Button"
        };

        /// <summary>
        /// Screens in the order they were given focus; a null entry stands for SetFocusOnWidget(null),
        /// which holds all input back until a screen is focused again.
        /// </summary>
        private readonly List<Widget> focusHistory = new List<Widget>();

        private readonly Vector2[] lastDPad = new Vector2[MAX_CONTROLLERS];
        private readonly Vector2[] lastStick = new Vector2[MAX_CONTROLLERS];

        public void SetFocusOnWidget(Widget widget)
        {
            if (widget == null)
            {
                focusHistory.Add(null);
                return;
            }

            focusHistory.RemoveAll(w => w == null || w == widget);
            focusHistory.Add(widget);

            WidgetPanel panel = widget.GetComponent<WidgetPanel>();
            if (panel != null)
            {
                panel.SelectDefaultWidget();
            }
        }

        /// <summary>
        /// Destroys the widget's object, and it stops taking input at once.
        /// </summary>
        public void SafeDestroyWidget(Widget widget)
        {
            if (widget != null)
            {
                focusHistory.Remove(widget);
                Destroy(widget.gameObject);
            }
        }

        /// <summary>
        /// The screen the next input goes to, or null.
        /// </summary>
        public Widget GetInputScreen()
        {
            for (int i = focusHistory.Count - 1; i >= 0; i--)
            {
                Widget widget = focusHistory[i];
                if (object.ReferenceEquals(widget, null))
                {
                    return null;
                }

                if (widget == null)
                {
                    focusHistory.RemoveAt(i);
                    continue;
                }

                if (widget.gameObject.activeInHierarchy && TakesInput(widget))
                {
                    return widget;
                }
            }
            return null;
        }

        /// <summary>
        /// Hands one input to the screen in focus. A stick push that nothing takes is offered
        /// again as a pad push, so the keys on the stick's axes also move through menus that only
        /// listen to the pad.
        /// </summary>
        public void SendInput(InputData data)
        {
            Widget screen = GetInputScreen();
            if (screen == null)
            {
                return;
            }

            if (!SendInput(screen, data) && data.type == InputType.analogStickOne)
            {
                data.type = InputType.dPad;
                SendInput(screen, data);
            }
        }

        private static bool SendInput(Widget screen, InputData data)
        {
            WidgetPanel panel = screen.GetComponent<WidgetPanel>();
            if (panel != null)
            {
                panel.SelectDefaultWidget();

                // The depth bound stops a parentWidget loop.
                Widget widget = panel.CurrentSelected;
                for (int depth = 0; widget != null && depth < 16; depth++)
                {
                    if (widget.HandleInput(data))
                    {
                        return true;
                    }
                    widget = widget.parentWidget;
                }
            }

            foreach (Widget widget in screen.GetComponents<Widget>())
            {
                if (widget.HandleInput(data))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool TakesInput(Widget screen)
        {
            foreach (Widget widget in screen.GetComponentsInChildren<Widget>())
            {
                if (widget.HasInputActions)
                {
                    return true;
                }
            }
            return false;
        }

        private void Update()
        {
            // Input waits while a loading icon shows or the application flow changes state.
            bool blocked = StaticLoadingScreen.ShouldLoadingBlockInput();

            // Keys count for every controller index, so each input goes out once, for the first
            // controller that reports it (keys for the first).
            for (int b = 0; b < buttonTypes.Length; b++)
            {
                for (int i = 0; i < MAX_CONTROLLERS; i++)
                {
                    if (GameInput.GetButtonDown(buttonNames[b], new SystemControllerIndex(i)))
                    {
                        if (!blocked)
                        {
                            SendInput(new InputData { type = buttonTypes[b], controllerId = i });
                        }
                        break;
                    }
                }
            }

            SendAxis(InputType.dPad, "DPadLeftRight", "DPadUpDown", lastDPad, blocked);
            SendAxis(InputType.analogStickOne, "LeftRight", "UpDown", lastStick, blocked);
        }

        /// <summary>
        /// Sends the push of the first controller whose axes are off centre, every frame it is held,
        /// with the controller's push of the frame before as oldAxis. Each pad is read on its own;
        /// the named axes (keys, and any pad) stand for the first controller when no pad is off centre.
        /// </summary>
        private void SendAxis(InputType type, string xName, string yName, Vector2[] last, bool blocked)
        {
            Vector2[] axes = new Vector2[MAX_CONTROLLERS];
            bool anyPad = false;
            for (int i = 0; i < MAX_CONTROLLERS; i++)
            {
                axes[i] = ReadPad(type, i);
                anyPad |= axes[i] != Vector2.zero;
            }
            if (!anyPad)
            {
                axes[0] = new Vector2(GameInput.GetAxis(xName), GameInput.GetAxis(yName));
            }

            bool sent = false;
            for (int i = 0; i < MAX_CONTROLLERS; i++)
            {
                if (axes[i] != Vector2.zero && !sent && !blocked)
                {
                    SendInput(new InputData { type = type, axis = axes[i], oldAxis = last[i], controllerId = i });
                    sent = true;
                }
                last[i] = axes[i];
            }
        }

        /// <summary>
        /// The d-pad (-1, 0 or 1 a side) or the left stick (zero inside STICK_DEAD_ZONE) of pad i;
        /// zero for a pad that is missing or not connected.
        /// </summary>
        private static Vector2 ReadPad(InputType type, int i)
        {
            GamePadDevice device = GameInput.Controller;
            if (device == null || i >= device.NumberOfControllers)
            {
                return Vector2.zero;
            }
            IPadState pad = device.GetState(i);
            if (pad == null || !pad.IsConnected)
            {
                return Vector2.zero;
            }
            if (type == InputType.dPad)
            {
                return new Vector2(Held(pad.DPad.Right) - Held(pad.DPad.Left), Held(pad.DPad.Up) - Held(pad.DPad.Down));
            }
            GamePadState.Stick stick = pad.ThumbSticks.Left;
            return new Vector2(Mathf.Abs(stick.X) < STICK_DEAD_ZONE ? 0f : stick.X, Mathf.Abs(stick.Y) < STICK_DEAD_ZONE ? 0f : stick.Y);
        }

        private static float Held(ButtonState state)
        {
            return state == ButtonState.Down || state == ButtonState.Pressed ? 1f : 0f;
        }
    }
}
