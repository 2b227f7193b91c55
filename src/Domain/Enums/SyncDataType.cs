/*
 * Two sync data kinds with implicit values: CloudEntrance is 0, CloudHouseEntrance is 1.
 */
namespace Domain.Enums
{
    public enum SyncDataType
    {
        CloudEntrance,
        CloudHouseEntrance

    }
}
