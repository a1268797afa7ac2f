/*
 * Public static fields hold one window's size, position and state, shared by all code in the
 * process.
 */
using System.Windows.Controls;
using System.Windows;

namespace TechTool
{
    public class MainWindowInfo
    {
        public static double WindowWidth;
        public static double WindowHeight;
        public static double WindowTop;
        public static double WindowLeft;
        public static WindowState State;

        /// <summary>
        /// Preferred size of 1500 by 900, kept apart from the current width and height above.
        /// </summary>
        public static double DesiredWidth   = 1500; 
        public static double DesiredHeight  = 900;

    }
}
