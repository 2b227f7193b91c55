/*
 * Read model for a household's card together with the household's name, address and type.
 */
namespace Domain.Views
{
    using Domain.Enums;
    using System;
    using System.Runtime.CompilerServices;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.ComponentModel.DataAnnotations;

    [Serializable]
    [Table("V_Card")]
    public class CardView
    {
        public string CardId { get; set; }

        public string HouseId { get; set; }

        public AlgMode AlgMode { get; set; }

        public string Data { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime LastModifyTime { get; set; }

        public string Name { get; set; }

        public string HouseAdress { get; set; }

        public HouseType HouseType { get; set; }
    }
}
