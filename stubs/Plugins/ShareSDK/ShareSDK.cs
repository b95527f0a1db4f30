// Stands in for ShareSDK for Unity: the scripts only name its namespace (using cn.sharesdk.unity3d;).
namespace cn.sharesdk.unity3d
{
}
