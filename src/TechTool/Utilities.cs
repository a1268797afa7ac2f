/*
 * Declares an internal class named Utilities with no fields or methods.
 */
using System.Windows;
using System.Windows.Controls;

namespace TechTool
{
    class Utilities
    {
    }
}
