// Stands in for the MiniJSON plug-in: the scripts only name its namespace (using MiniJSON;).
namespace MiniJSON
{
}
