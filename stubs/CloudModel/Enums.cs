// Stand-in for the cloud MQTT protocol model "CloudModel": the namespace CloudModel.Enums, which HouseService imports
// but takes nothing from (the protocol enums it once held are used through "using CloudModel;").
namespace CloudModel.Enums
{
    internal static class EnumsNamespace
    {
    }
}
