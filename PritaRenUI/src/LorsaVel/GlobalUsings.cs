/*
 * Makes the Android view and widget namespaces available to every file here.
 */
global using Android.Views;
global using Android.Widget;

namespace LorsaVel
{
    internal class GlobalUsings
    {
    }
}
