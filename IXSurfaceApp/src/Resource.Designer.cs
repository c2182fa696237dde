using Android.Runtime;

namespace IXSurfaceApp;

/// <summary>
/// This is the C# version of the Android auto-generated package Resource.Designer.cs snapshot file
/// </summary>
public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant
{
}
