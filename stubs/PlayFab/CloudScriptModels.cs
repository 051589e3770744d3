// Stand-in for PlayFab.CloudScriptModels: imported by CustomAnalyticsData.cs, which uses nothing from it.
namespace PlayFab.CloudScriptModels
{
}
