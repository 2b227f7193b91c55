/*
 * Read model for a link between a household and an entrance machine. It combines the link row with
 * the household's name, type and address and with the machine's name, number and login account,
 * plus the structure names.
 */
namespace Domain.Views
{
    using Domain.Enums;
    using System;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class HouseEntranceMachineView
    {
        public string HEM_ID { get; set; }

        public string HouseId { get; set; }

        public string EntranceMachineId { get; set; }

        public DateTime CreateTime { get; set; }

        public string HouseName { get; set; }

        public HouseType HouseType { get; set; }

        public string HouseAdress { get; set; }

        public string EmName { get; set; }

        public string Num { get; set; }

        public string LoginAccount { get; set; }

        public string StructName { get; set; }

        public string FullName { get; set; }
    }
}
