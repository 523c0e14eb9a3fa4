/*
 * Keeps a window's width-to-height ratio fixed while the user drags its border, by hooking the
 * window's Win32 message procedure: WM_SIZING records which edge is being dragged, and the
 * following WM_WINDOWPOSCHANGING has its proposed size rewritten from the ratio captured at
 * registration. The partial class also registers the ScaleValue dependency property, a static
 * stage counter and a set of parameterless or string-taking delegate types.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Interop;
using SELNOVIA;
using SELNOVIA.Controller.MMC100;
using System.Windows.Media.Media3D;
using LiveCharts.Helpers;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;
using System.Runtime.InteropServices;

namespace WPF_MA10
    {
        public partial class mainMicos : Window
        {
            /// <summary>
            /// Defaults to 1.0; every assigned value first passes through OnCoerceScaleValue, and
            /// OnScaleValueChanged runs after a change.
            /// </summary>
            public static readonly DependencyProperty ScaleValueProperty =
                DependencyProperty.Register(
                    name: "ScaleValue", 
                    propertyType: typeof(double), 
                    ownerType: typeof(mainMicos), 
                    typeMetadata: new UIPropertyMetadata(
                        defaultValue: 1.0, 
                        propertyChangedCallback: new PropertyChangedCallback(OnScaleValueChanged), 
                        coerceValueCallback: new CoerceValueCallback(OnCoerceScaleValue)));
            /// <summary>
            /// Static, so one count is shared by every mainMicos instance.
            /// </summary>
            public static int stage_count = 0;

            internal class WindowAspectRatio
            {
                private double xRatio = 1.0;
                private double yRatio = 1.0;
                /// <summary>
                /// Holds the wParam of the last WM_SIZING, which is the Win32 code of the dragged
                /// edge; it starts at 0, which matches no case below.
                /// </summary>
                private int sizingEdge = 0;

                private const int WMSZ_RIGHT = 2;
                private const int WMSZ_TOP = 3;
                private const int WMSZ_TOPLEFT = 4;
                private const int WMSZ_TOPRIGHT = 5;
                private const int WMSZ_BOTTOM = 6;
                private const int WMSZ_BOTTOMLEFT = 7;
                private const int WMSZ_BOTTOMRIGHT = 8;
                private const int WMSZ_LEFT = 1;

                internal enum WM
                {
                    WINDOWPOSCHANGING = 0x0046,
                    SIZING = 0x0214,
                }

                [Flags]
                public enum SWP
                {
                    NoMove = 0x0002,
                }

                internal struct WINDOWPOS
                {
                    public IntPtr hwnd;
                    public IntPtr hwndInsertAfter;
                    public int x;
                    public int y;
                    public int cx;
                    public int cy;
                    public int flags;
                }

                /// <summary>
                /// The ratios are taken once from Width and Height, so later changes to the
                /// window's size do not change the enforced ratio. FromVisual returns null if the
                /// window has no presentation source yet, so registration must come after the
                /// window's handle exists.
                /// </summary>
                private WindowAspectRatio(Window window)
                {
                    xRatio = window.Width / window.Height;
                    yRatio = window.Height / window.Width;
                    HwndSource hwndSource = (HwndSource)HwndSource.FromVisual(window);
                    hwndSource.AddHook(DragHook);
                }

                /// <summary>
                /// The new instance is not stored; the delegate passed to AddHook is what refers to
                /// it.
                /// </summary>
                public static void Register(Window window)
                {
                    new WindowAspectRatio(window);
                }

                private IntPtr DragHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
                {

                    if (msg == (int)WM.SIZING)
                    {
                        sizingEdge = wParam.ToInt32();
                    }
                    if (msg == (int)WM.WINDOWPOSCHANGING)
                    {
                        WINDOWPOS wp = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));

                        // A position change carrying SWP_NOMOVE, or one arriving before the window
                        // has a root visual, is passed through with its size left as proposed.
                        if ((wp.flags & (int)SWP.NoMove) != 0 ||
                                 HwndSource.FromHwnd(hwnd).RootVisual == null)
                            return IntPtr.Zero;

                        switch (sizingEdge)
                        {
                            case WMSZ_TOP:
                            case WMSZ_TOPRIGHT:
                            case WMSZ_BOTTOM:
                                // For an 800x600 window xRatio is about 1.333, so dragging the
                                // bottom edge to cy 900 gives cx 1200.
                                wp.cx = (int)(wp.cy * xRatio);
                                break;

                            case WMSZ_LEFT:
                            case WMSZ_RIGHT:
                            case WMSZ_BOTTOMLEFT:
                            case WMSZ_BOTTOMRIGHT:
                                // With yRatio 0.75, dragging the right edge to cx 1000 gives cy
                                // 750; the cast truncates any fraction.
                                wp.cy = (int)(wp.cx * yRatio);
                                break;

                            case WMSZ_TOPLEFT:
                                wp.cx = (int)(wp.cy * xRatio);
                                break;
                        }

                        // Writes the edited struct back into lParam so Windows applies the
                        // adjusted size, and handled stops further hooks from processing the
                        // message.
                        Marshal.StructureToPtr(wp, lParam, true);
                        handled = true;
                    }
                    return IntPtr.Zero;
                }
            }

            private delegate void delHideProgressBar();
            private delegate void delProcessMsg(string sMsg);
            private delegate void delQueryAvailableSerialPorts();
            private delegate void delRequestPosition();
            private delegate void delUpdateByteStatus();
            private delegate void delUpdateConnStatus(string status);
            private delegate void delUpdateLoopMovement();
            private delegate void delUpdateStage();
            private delegate void delUpdateStageProperties();
            private delegate void delUpdateTestMovement();
        }
    }
