/*
 * Read model for a household combined with its room link and structure names. It holds the
 * household's audit state, its cloud and remote-intercom account, and the resident's identity
 * details. It implements IRemoteIntercomable and IRealcertificatable, so code written against
 * those interfaces can use a view row in place of the entity.
 */
namespace Domain.Views
{
    using Domain;
    using Domain.Enums;
    using System;
    using System.Runtime.CompilerServices;

    public class HouseView : IRemoteIntercomable, IRealcertificatable
    {
        public string HouseId { get; set; }

        public HouseType HouseType { get; set; }

        public ElevatorScope ElevatorScope { get; set; }
        public AuditState AuditState { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime LastModifyTime { get; set; }

        public bool CloudEnable { get; set; }

        public string CloudAccount { get; set; }
        public string IntercomUserId { get; set; }

        public string IntercomLoginToken { get; set; }

        public IdentityType IdentityType { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Marked with StringTrimFlag, unlike the other text fields in this view.
        /// </summary>
        [StringTrimFlag]
        public string Telephone { get; set; }
        public Gender Gender { get; set; }

        public string Nation { get; set; }

        public DateTime BirthDay { get; set; }

        public string HouseAdress { get; set; }

        public string CitizenshipNumber { get; set; }

        /// <summary>
        /// The identity document image is stored inline as Base64 text, not as a file reference.
        /// </summary>
        public string CitizenshipImageBase64 { get; set; }

        public string Interviewed { get; set; }

        /// <summary>
        /// HR_ID, StructName and FullName come from the household-room link and its structure.
        /// </summary>
        public string HR_ID { get; set; }

        public string StructName { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// Nullable, so a row can leave the room flag unknown.
        /// </summary>
        public bool? IsRoom { get; set; }
    }
}
