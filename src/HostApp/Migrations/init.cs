/*
 * Creates the whole relational schema on an empty database, and removes it again. Up creates
 * twenty-four tables, then adds every index once all tables exist; Down drops the same twenty-four
 * tables. Tables that others point at (house, roomstruct, announcement, entrancemachine) are
 * created before the tables whose foreign keys name them, and Down drops in the reverse direction
 * so no table is dropped while another still references it. Every primary key is a string id of at
 * most 50 characters with no database-side value generation declared, so each insert must supply
 * its own id. Every foreign key cascades on delete, so removing a principal row also removes the
 * rows that hang off it.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

namespace HostApp.Migrations
{
    public partial class init : Migration
    {
        /// <summary>
        /// EF Core runs Up when the migration is applied, and the statements run in the order
        /// written. The eleven tables with no foreign keys come first. Next come the tables that
        /// reference house, announcement and roomstruct, including entrancemachine. The three
        /// tables that reference entrancemachine come last. Keep this order when adding a table:
        /// its principals must already be created above it. All CreateIndex calls come after the
        /// last CreateTable, so any index may name any table.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Stores machineid and machinename as plain columns with no foreign key. The database
            // therefore never checks machineid against a machine table, and deleting a machine
            // leaves these rows in place. alarmtime and createtime are both required DateTime
            // values declared as TEXT; createtime is indexed further down. imagesrc is optional
            // and holds up to 256 characters.
            migrationBuilder.CreateTable(
                name: "_alarmlog",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    alarmtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    alarmtype = table.Column<int>(type: "INTEGER", nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    imagesrc = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    machineid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    machinename = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true)
                },
                constraints: table =>
                {
                    // Only id is constrained. Inserting a second row with an existing id fails,
                    // while any number of rows may share machineid, alarmtime or alarmtype.
                    table.PrimaryKey("PK__alarmlog", x => x.id);
                });

            // roomstructid and roomstructfullname are required, but no foreign key is declared, so
            // a row may name a roomstruct id that no longer exists. Deleting a roomstruct does not
            // cascade here. handletime and handler are both nullable, so a row is valid with only
            // the alarm fields filled in.
            migrationBuilder.CreateTable(
                name: "_indooralarmlog",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    alarmmessage = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    alarmtype = table.Column<int>(type: "INTEGER", nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    handletime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    handler = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    roomstructfullname = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    roomstructid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    // The key is the caller-supplied string id; no other uniqueness applies to
                    // this table.
                    table.PrimaryKey("PK__indooralarmlog", x => x.id);
                });

            // begintime and endtime are required, while unlocktime is nullable. A row can
            // therefore record a session with no unlock time at all. As in the other log tables,
            // machineid is required but is not a foreign key. housename (30) and houseaddress
            // (150) use the same limits as in _unlocklog.
            migrationBuilder.CreateTable(
                name: "_intercomlog",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    begintime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    endtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    houseaddress = table.Column<string>(type: "TEXT", maxLength: 150, nullable: true),
                    housename = table.Column<string>(type: "TEXT", maxLength: 30, nullable: true),
                    imagesrc = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    machineid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    machinename = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    unlocktime = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // The primary key is the only constraint; createtime gets a plain, non-unique
                    // index later in Up.
                    table.PrimaryKey("PK__intercomlog", x => x.id);
                });

            // isin is a nullable bool declared as INTEGER, so it holds three states: true, false
            // or null. houseid is optional and carries no foreign key. Unlike card, face and
            // fingerprint, deleting a house leaves its _unlocklog rows untouched, and a row may
            // hold a houseid that matches no house. unlocktime and unlocktype are required.
            migrationBuilder.CreateTable(
                name: "_unlocklog",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    houseaddress = table.Column<string>(type: "TEXT", maxLength: 150, nullable: true),
                    houseid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    housename = table.Column<string>(type: "TEXT", maxLength: 30, nullable: true),
                    imagesrc = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    isin = table.Column<bool>(type: "INTEGER", nullable: true),
                    machineid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    machinename = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    unlocktime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    unlocktype = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Keyed on id alone; duplicates in every other column are allowed.
                    table.PrimaryKey("PK__unlocklog", x => x.id);
                });

            // Principal for both announcementpublish and announcementindoorpublish. Deleting an
            // announcement row cascades to its rows in both tables. title (up to 50) and
            // textcontent (up to 250) are required, so neither may be null. An empty string is
            // still allowed.
            migrationBuilder.CreateTable(
                name: "announcement",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    lastmodifytime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    textcontent = table.Column<string>(type: "TEXT", maxLength: 250, nullable: false),
                    title = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    // Must be created before the two publish tables, whose foreign keys point at
                    // this key.
                    table.PrimaryKey("PK_announcement", x => x.id);
                });

            // Principal for card, face, fingerprint, houseroom and houseentrancemachine, all with
            // cascade delete. name is required and capped at 10 characters; an index on it is
            // added later, and that index is not unique, so two houses may share a name. birthday
            // is a non-nullable DateTime, so every row needs a value. The int columns gender,
            // housetype, identitytype and auditstate have no range check. cloudenable is a
            // required bool declared as INTEGER.
            migrationBuilder.CreateTable(
                name: "house",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    auditstate = table.Column<int>(type: "INTEGER", nullable: false),
                    birthday = table.Column<DateTime>(type: "TEXT", nullable: false),
                    citizenshipnumber = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    cloudaccount = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    cloudenable = table.Column<bool>(type: "INTEGER", nullable: false),
                    cloudid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    gender = table.Column<int>(type: "INTEGER", nullable: false),
                    houseadress = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    housetype = table.Column<int>(type: "INTEGER", nullable: false),
                    identitytype = table.Column<int>(type: "INTEGER", nullable: false),
                    intercomlogintoken = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    intercomuserid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    lastmodifytime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    name = table.Column<string>(type: "TEXT", maxLength: 10, nullable: false),
                    nation = table.Column<string>(type: "TEXT", maxLength: 10, nullable: true),
                    otherintercomsjson = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                    telephone = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true)
                },
                constraints: table =>
                {
                    // Example: deleting house "h1" removes every card, face and fingerprint row
                    // with houseid "h1", plus its houseroom and houseentrancemachine links. Rows
                    // in _unlocklog that mention "h1" stay, because that table has no foreign key.
                    table.PrimaryKey("PK_house", x => x.id);
                });

            // Rows form a tree through parentid, but parentid has no foreign key. The database
            // never checks that a parent exists. Deleting a parent does not remove its children;
            // only the two indexes further down cover parentid. parentid is required, so even a
            // top-level row must store some non-null value there. name is capped at 20 characters
            // and fullname at 50.
            migrationBuilder.CreateTable(
                name: "roomstruct",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    fullname = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    isroom = table.Column<bool>(type: "INTEGER", nullable: false),
                    lastmodifytime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    licensecode = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    name = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    nickname = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    parentid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    unlockpassword = table.Column<string>(type: "TEXT", maxLength: 40, nullable: true)
                },
                constraints: table =>
                {
                    // Principal for eight tables: announcementindoorpublish, backuppackage,
                    // callingmachine, entrancemachine, houseroom, indoormachine,
                    // roomentrancemachine and leavevideo. Deleting one roomstruct also deletes its
                    // entrancemachine rows, and that delete cascades again to their
                    // announcementpublish, houseentrancemachine and leavevideo rows.
                    table.PrimaryKey("PK_roomstruct", x => x.id);
                });

            // Standalone table: no foreign key points into or out of it. Nothing in the schema
            // limits it to one row, since id is the only key. address, name and tel are required.
            // The network columns (currentip, dns, gateway, startip, subnetmask) are nullable.
            // logsretaindays and facescheme are required ints with no range check.
            migrationBuilder.CreateTable(
                name: "t_sys_config",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    address = table.Column<string>(type: "TEXT", maxLength: 120, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    currentip = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    dns = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    facescheme = table.Column<int>(type: "INTEGER", nullable: false),
                    gateway = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    isreportpolice = table.Column<bool>(type: "INTEGER", nullable: false),
                    lastmodifytime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    logsretaindays = table.Column<int>(type: "INTEGER", nullable: false),
                    name = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    remotecommunityid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    remoteintercomuseridformat = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    remoteiotauthorization = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    startip = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    subnetmask = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    tel = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    useremoteintercom = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Keyed on id only, so uniqueness of any setting has to come from the code
                    // writing to this table.
                    table.PrimaryKey("PK_t_sys_config", x => x.id);
                });

            // The key column is u_id rather than id. Most columns carry the u_ prefix, but
            // createtime and lastmodifytime do not, so code mapping these columns must use the
            // names exactly as declared. u_account is required, capped at 15 characters and made
            // unique further down. u_enable is a required bool declared as INTEGER.
            migrationBuilder.CreateTable(
                name: "t_sys_userinfo",
                columns: table => new
                {
                    u_id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    u_account = table.Column<string>(type: "TEXT", maxLength: 15, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    u_creater = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    u_email = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    u_enable = table.Column<bool>(type: "INTEGER", nullable: false),
                    lastmodifytime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    u_mobile = table.Column<string>(type: "TEXT", maxLength: 15, nullable: true),
                    u_name = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    u_password = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true)
                },
                constraints: table =>
                {
                    // Unlike every other table here, the primary key is declared over u_id.
                    table.PrimaryKey("PK_t_sys_userinfo", x => x.u_id);
                });

            // Standalone table with no foreign keys and no extra indexes. fileuri (up to 300) and
            // name are required, and several rows may share the same name or fileuri.
            migrationBuilder.CreateTable(
                name: "template",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    fileuri = table.Column<string>(type: "TEXT", maxLength: 300, nullable: false),
                    name = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    // Only id is unique in this table.
                    table.PrimaryKey("PK_template", x => x.id);
                });

            // No unique index covers packagename, versioncode or versionname, so the same version
            // may be stored more than once under different ids. filemd5 and fileurl are both
            // required, so a row cannot be saved without them.
            migrationBuilder.CreateTable(
                name: "upgradepackage",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    filemd5 = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    fileurl = table.Column<string>(type: "TEXT", maxLength: 256, nullable: false),
                    lastmodifytime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    packagename = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    versioncode = table.Column<int>(type: "INTEGER", nullable: false),
                    versionname = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    // Keyed on id alone; this table has no extra indexes.
                    table.PrimaryKey("PK_upgradepackage", x => x.id);
                });

            // Each card belongs to exactly one house, because houseid is required. data is made
            // unique across the whole table further down. As a result, the same data value cannot
            // be registered to two houses, or twice to one house. algmode is a required int.
            migrationBuilder.CreateTable(
                name: "card",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    algmode = table.Column<int>(type: "INTEGER", nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    data = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    houseid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    lastmodifytime = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Only the id key is declared here; the data uniqueness comes from
                    // IX_card_data below.
                    table.PrimaryKey("PK_card", x => x.id);
                    // Cascade: deleting the house a card points at deletes the card. Inserting a
                    // card whose houseid matches no house violates this key.
                    table.ForeignKey(
                        name: "FK_card_house_houseid",
                        column: x => x.houseid,
                        principalTable: "house",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // data is the only string column in this table without a maxLength, unlike card (50)
            // and fingerprint (1000). faceid is a long declared as INTEGER and is not unique.
            // expireddata is nullable, so a row may carry no expiry. houseid is required, so each
            // face belongs to one house.
            migrationBuilder.CreateTable(
                name: "face",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    data = table.Column<string>(type: "TEXT", nullable: false),
                    expireddata = table.Column<DateTime>(type: "TEXT", nullable: true),
                    faceid = table.Column<long>(type: "INTEGER", nullable: false),
                    houseid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    lastmodifytime = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Keyed on the string id; faceid is a separate column with no constraint.
                    table.PrimaryKey("PK_face", x => x.id);
                    // Cascade: faces are deleted together with their house.
                    table.ForeignKey(
                        name: "FK_face_house_houseid",
                        column: x => x.houseid,
                        principalTable: "house",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // data is required and capped at 1000 characters. Unlike card.data, it has no unique
            // index, so identical data may appear on several rows or houses.
            migrationBuilder.CreateTable(
                name: "fingerprint",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    data = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: false),
                    houseid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    lastmodifytime = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Only id is unique in this table.
                    table.PrimaryKey("PK_fingerprint", x => x.id);
                    // Cascade: fingerprints are deleted together with their house.
                    table.ForeignKey(
                        name: "FK_fingerprint_house_houseid",
                        column: x => x.houseid,
                        principalTable: "house",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Link rows between an announcement and a roomstruct. There is no unique index on the
            // (announcementid, roomstructid) pair. The same pair can therefore be stored twice
            // under different ids, unlike houseroom and houseentrancemachine.
            migrationBuilder.CreateTable(
                name: "announcementindoorpublish",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    announcementid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    roomstructid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    // The key is the link row's own id, not the pair it links.
                    table.PrimaryKey("PK_announcementindoorpublish", x => x.id);
                    // Cascade from announcement: deleting an announcement removes all of its links
                    // to roomstructs.
                    table.ForeignKey(
                        name: "FK_announcementindoorpublish_announcement_announcementid",
                        column: x => x.announcementid,
                        principalTable: "announcement",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from roomstruct: a link row is also removed when its roomstruct is
                    // deleted, so it disappears when either side goes.
                    table.ForeignKey(
                        name: "FK_announcementindoorpublish_roomstruct_roomstructid",
                        column: x => x.roomstructid,
                        principalTable: "roomstruct",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // roomstructid is nullable. A row with null roomstructid belongs to no roomstruct: the
            // foreign key is not checked for it, and no roomstruct delete removes it. fileuri is
            // required and capped at 256 characters.
            migrationBuilder.CreateTable(
                name: "backuppackage",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    fileuri = table.Column<string>(type: "TEXT", maxLength: 256, nullable: false),
                    roomstructid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true)
                },
                constraints: table =>
                {
                    // Keyed on id; createtime and roomstructid get plain indexes below.
                    table.PrimaryKey("PK_backuppackage", x => x.id);
                    // Cascade applies only to rows whose roomstructid is set: deleting roomstruct
                    // "r1" removes the rows holding "r1" and leaves the null ones.
                    table.ForeignKey(
                        name: "FK_backuppackage_roomstruct_roomstructid",
                        column: x => x.roomstructid,
                        principalTable: "roomstruct",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // localip and loginaccount are each made unique within this table further down. The
            // uniqueness does not reach across tables, so an entrancemachine may hold the same
            // localip. roomstructid is required, and loginaccount, loginpassword and name are all
            // non-null.
            migrationBuilder.CreateTable(
                name: "callingmachine",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    isonline = table.Column<bool>(type: "INTEGER", nullable: false),
                    lastmodifytime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    localip = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    loginaccount = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    loginpassword = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    name = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    roomstructid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    // Only id forms the key; the two unique columns are enforced by separate
                    // indexes.
                    table.PrimaryKey("PK_callingmachine", x => x.id);
                    // Cascade: a roomstruct delete removes its calling machines.
                    table.ForeignKey(
                        name: "FK_callingmachine_roomstruct_roomstructid",
                        column: x => x.roomstructid,
                        principalTable: "roomstruct",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Holds one row per machine with many settings, and is both dependent and principal:
            // it references roomstruct and is referenced by announcementpublish,
            // houseentrancemachine and leavevideo. The int settings (bell, volume, mediaday,
            // medianight, nightstarthour, nightendhour, restarttime, switchingtimeoutalarmdelay)
            // have no range in the schema. A value such as 25 in nightstarthour is stored as is.
            // sharepwd and systempwd are capped at 6 characters, and every use* flag is a required
            // bool.
            migrationBuilder.CreateTable(
                name: "entrancemachine",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    bell = table.Column<int>(type: "INTEGER", nullable: false),
                    code = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    intercomlogintoken = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    intercomuserid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    isonline = table.Column<bool>(type: "INTEGER", nullable: false),
                    kernelversion = table.Column<string>(type: "TEXT", maxLength: 300, nullable: true),
                    lastmodifytime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    localip = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    loginaccount = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    loginpassword = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    mediaday = table.Column<int>(type: "INTEGER", nullable: false),
                    medianight = table.Column<int>(type: "INTEGER", nullable: false),
                    name = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    nightendhour = table.Column<int>(type: "INTEGER", nullable: false),
                    nightstarthour = table.Column<int>(type: "INTEGER", nullable: false),
                    num = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    restarttime = table.Column<int>(type: "INTEGER", nullable: false),
                    roomstructid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    sharepwd = table.Column<string>(type: "TEXT", maxLength: 6, nullable: true),
                    softwareversion = table.Column<string>(type: "TEXT", maxLength: 300, nullable: true),
                    switchingtimeoutalarmdelay = table.Column<int>(type: "INTEGER", nullable: false),
                    systempwd = table.Column<string>(type: "TEXT", maxLength: 6, nullable: true),
                    useintercom = table.Column<bool>(type: "INTEGER", nullable: false),
                    useintercomsip = table.Column<bool>(type: "INTEGER", nullable: false),
                    useswitchingtimeoutalarm = table.Column<bool>(type: "INTEGER", nullable: false),
                    usetamperalarm = table.Column<bool>(type: "INTEGER", nullable: false),
                    useunlockbybluetooth = table.Column<bool>(type: "INTEGER", nullable: false),
                    useunlockbynovalidate = table.Column<bool>(type: "INTEGER", nullable: false),
                    useunlockbypassword = table.Column<bool>(type: "INTEGER", nullable: false),
                    volume = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Keyed on id; localip and loginaccount are made unique by indexes below, as
                    // in callingmachine.
                    table.PrimaryKey("PK_entrancemachine", x => x.id);
                    // Cascade: deleting the roomstruct removes this machine, and that delete
                    // continues into the three tables that reference entrancemachine.
                    table.ForeignKey(
                        name: "FK_entrancemachine_roomstruct_roomstructid",
                        column: x => x.roomstructid,
                        principalTable: "roomstruct",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Many-to-many link between house and roomstruct. The pair (houseid, roomstructid) is
            // made unique further down. For example, (h1, r1) can be stored once, while (h1, r2)
            // and (h2, r1) are also allowed.
            migrationBuilder.CreateTable(
                name: "houseroom",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    houseid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    roomstructid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    // The link row has its own id as key; the pair uniqueness comes from a
                    // separate index.
                    table.PrimaryKey("PK_houseroom", x => x.id);
                    // Cascade from house: removing a house removes all of its room links.
                    table.ForeignKey(
                        name: "FK_houseroom_house_houseid",
                        column: x => x.houseid,
                        principalTable: "house",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from roomstruct: removing a roomstruct removes its house links,
                    // leaving the houses themselves in place.
                    table.ForeignKey(
                        name: "FK_houseroom_roomstruct_roomstructid",
                        column: x => x.roomstructid,
                        principalTable: "roomstruct",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // localip is unique within this table (index below). ismaster is a required bool, and
            // nothing in the schema limits a roomstruct to a single master row.
            migrationBuilder.CreateTable(
                name: "indoormachine",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ismaster = table.Column<bool>(type: "INTEGER", nullable: false),
                    isonline = table.Column<bool>(type: "INTEGER", nullable: false),
                    lastmodifytime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    localip = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    roomstructid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    // Keyed on id; localip gets its own unique index later.
                    table.PrimaryKey("PK_indoormachine", x => x.id);
                    // Cascade: indoor machines are removed with their roomstruct.
                    table.ForeignKey(
                        name: "FK_indoormachine_roomstruct_roomstructid",
                        column: x => x.roomstructid,
                        principalTable: "roomstruct",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Has the same shape as indoormachine minus ismaster. However, localip gets no index
            // here at all, so two rows may share a localip.
            migrationBuilder.CreateTable(
                name: "roomentrancemachine",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    isonline = table.Column<bool>(type: "INTEGER", nullable: false),
                    lastmodifytime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    localip = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    roomstructid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    // Only id is unique in this table.
                    table.PrimaryKey("PK_roomentrancemachine", x => x.id);
                    // Cascade: removed with the roomstruct it references.
                    table.ForeignKey(
                        name: "FK_roomentrancemachine_roomstruct_roomstructid",
                        column: x => x.roomstructid,
                        principalTable: "roomstruct",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Link rows between an announcement and an entrancemachine. It is created after
            // entrancemachine because its second foreign key points there. No unique pair index
            // exists, so the same announcement may be linked to one machine more than once.
            migrationBuilder.CreateTable(
                name: "announcementpublish",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    announcementid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    entrancemachineid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    // The key is the link's own id, not the pair.
                    table.PrimaryKey("PK_announcementpublish", x => x.id);
                    // Cascade from announcement.
                    table.ForeignKey(
                        name: "FK_announcementpublish_announcement_announcementid",
                        column: x => x.announcementid,
                        principalTable: "announcement",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from entrancemachine. This also runs indirectly when a roomstruct
                    // delete removes the machine.
                    table.ForeignKey(
                        name: "FK_announcementpublish_entrancemachine_entrancemachineid",
                        column: x => x.entrancemachineid,
                        principalTable: "entrancemachine",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Link between house and entrancemachine. The pair is made unique further down, so a
            // house can be linked to a given machine only once.
            migrationBuilder.CreateTable(
                name: "houseentrancemachine",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    entrancemachineid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    houseid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    // Keyed on its own id; the pair uniqueness comes from
                    // IX_houseentrancemachine_houseid_entrancemachineid.
                    table.PrimaryKey("PK_houseentrancemachine", x => x.id);
                    // Cascade from entrancemachine: removing the machine removes all of its house
                    // links.
                    table.ForeignKey(
                        name: "FK_houseentrancemachine_entrancemachine_entrancemachineid",
                        column: x => x.entrancemachineid,
                        principalTable: "entrancemachine",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from house: removing a house removes all of its machine links.
                    table.ForeignKey(
                        name: "FK_houseentrancemachine_house_houseid",
                        column: x => x.houseid,
                        principalTable: "house",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // References both entrancemachine and roomstruct; videourl is required and capped at
            // 256 characters. Deleting a roomstruct can reach a row along two paths: directly, and
            // through the entrancemachine it deletes. Either way the row ends up deleted.
            migrationBuilder.CreateTable(
                name: "leavevideo",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    entrancemachineid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    leavetime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    roomstructid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    videourl = table.Column<string>(type: "TEXT", maxLength: 256, nullable: false)
                },
                constraints: table =>
                {
                    // Keyed on id; both foreign key columns get plain indexes below.
                    table.PrimaryKey("PK_leavevideo", x => x.id);
                    // Cascade: deleting the entrancemachine removes its leavevideo rows.
                    table.ForeignKey(
                        name: "FK_leavevideo_entrancemachine_entrancemachineid",
                        column: x => x.entrancemachineid,
                        principalTable: "entrancemachine",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade: deleting the roomstruct removes the row even when the
                    // entrancemachine belongs to a different roomstruct.
                    table.ForeignKey(
                        name: "FK_leavevideo_roomstruct_roomstructid",
                        column: x => x.roomstructid,
                        principalTable: "roomstruct",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The four log tables each get a plain, non-unique index on createtime. These are the
            // only indexes those tables have besides their keys.
            migrationBuilder.CreateIndex(
                name: "IX__alarmlog_createtime",
                table: "_alarmlog",
                column: "createtime");

            migrationBuilder.CreateIndex(
                name: "IX__indooralarmlog_createtime",
                table: "_indooralarmlog",
                column: "createtime");

            migrationBuilder.CreateIndex(
                name: "IX__intercomlog_createtime",
                table: "_intercomlog",
                column: "createtime");

            migrationBuilder.CreateIndex(
                name: "IX__unlocklog_createtime",
                table: "_unlocklog",
                column: "createtime");

            // Non-unique: several announcements may share a createtime.
            migrationBuilder.CreateIndex(
                name: "IX_announcement_createtime",
                table: "announcement",
                column: "createtime");

            // Indexes on the foreign key columns of the publish tables let lookups by either side,
            // and cascades from either side, find the link rows without a full scan.
            migrationBuilder.CreateIndex(
                name: "IX_announcementindoorpublish_announcementid",
                table: "announcementindoorpublish",
                column: "announcementid");

            migrationBuilder.CreateIndex(
                name: "IX_announcementindoorpublish_createtime",
                table: "announcementindoorpublish",
                column: "createtime");

            migrationBuilder.CreateIndex(
                name: "IX_announcementindoorpublish_roomstructid",
                table: "announcementindoorpublish",
                column: "roomstructid");

            migrationBuilder.CreateIndex(
                name: "IX_announcementpublish_announcementid",
                table: "announcementpublish",
                column: "announcementid");

            migrationBuilder.CreateIndex(
                name: "IX_announcementpublish_createtime",
                table: "announcementpublish",
                column: "createtime");

            migrationBuilder.CreateIndex(
                name: "IX_announcementpublish_entrancemachineid",
                table: "announcementpublish",
                column: "entrancemachineid");

            // backuppackage gets a createtime index and a roomstructid index. The roomstructid
            // index also holds rows where the column is null.
            migrationBuilder.CreateIndex(
                name: "IX_backuppackage_createtime",
                table: "backuppackage",
                column: "createtime");

            migrationBuilder.CreateIndex(
                name: "IX_backuppackage_roomstructid",
                table: "backuppackage",
                column: "roomstructid");

            migrationBuilder.CreateIndex(
                name: "IX_callingmachine_createtime",
                table: "callingmachine",
                column: "createtime");

            migrationBuilder.CreateIndex(
                name: "IX_callingmachine_localip",
                table: "callingmachine",
                column: "localip",
                unique: true);

            // loginaccount is unique per table as well, so two calling machines cannot share an
            // account name.
            migrationBuilder.CreateIndex(
                name: "IX_callingmachine_loginaccount",
                table: "callingmachine",
                column: "loginaccount",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_callingmachine_roomstructid",
                table: "callingmachine",
                column: "roomstructid");

            migrationBuilder.CreateIndex(
                name: "IX_card_createtime",
                table: "card",
                column: "createtime");

            // card.data is unique across every house: inserting a second card with the same data
            // fails even when houseid differs.
            migrationBuilder.CreateIndex(
                name: "IX_card_data",
                table: "card",
                column: "data",
                unique: true);

            // Plain index on houseid, so loading or cascading a house's cards uses it.
            migrationBuilder.CreateIndex(
                name: "IX_card_houseid",
                table: "card",
                column: "houseid");

            migrationBuilder.CreateIndex(
                name: "IX_entrancemachine_createtime",
                table: "entrancemachine",
                column: "createtime");

            // Same rule as callingmachine: localip and loginaccount are each unique, but only
            // among entrancemachine rows.
            migrationBuilder.CreateIndex(
                name: "IX_entrancemachine_localip",
                table: "entrancemachine",
                column: "localip",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_entrancemachine_loginaccount",
                table: "entrancemachine",
                column: "loginaccount",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_entrancemachine_roomstructid",
                table: "entrancemachine",
                column: "roomstructid");

            migrationBuilder.CreateIndex(
                name: "IX_face_createtime",
                table: "face",
                column: "createtime");

            migrationBuilder.CreateIndex(
                name: "IX_face_houseid",
                table: "face",
                column: "houseid");

            migrationBuilder.CreateIndex(
                name: "IX_fingerprint_createtime",
                table: "fingerprint",
                column: "createtime");

            migrationBuilder.CreateIndex(
                name: "IX_fingerprint_houseid",
                table: "fingerprint",
                column: "houseid");

            migrationBuilder.CreateIndex(
                name: "IX_house_createtime",
                table: "house",
                column: "createtime");

            // Non-unique: two houses with the same name are allowed, and the index only speeds
            // lookups.
            migrationBuilder.CreateIndex(
                name: "IX_house_name",
                table: "house",
                column: "name");

            // entrancemachineid needs its own index because the composite index below leads with
            // houseid. A lookup by entrancemachineid alone cannot use that composite index.
            migrationBuilder.CreateIndex(
                name: "IX_houseentrancemachine_entrancemachineid",
                table: "houseentrancemachine",
                column: "entrancemachineid");

            // Unique over the pair. Its leading houseid column also serves lookups by houseid
            // alone, which is why no separate houseid index is created for this table.
            migrationBuilder.CreateIndex(
                name: "IX_houseentrancemachine_houseid_entrancemachineid",
                table: "houseentrancemachine",
                columns: new[] { "houseid", "entrancemachineid" },
                unique: true);

            // Unique over (houseid, roomstructid). Because houseid leads, house-side lookups use
            // this index, and roomstructid gets its own index next.
            migrationBuilder.CreateIndex(
                name: "IX_houseroom_houseid_roomstructid",
                table: "houseroom",
                columns: new[] { "houseid", "roomstructid" },
                unique: true);

            // Serves lookups and cascades from roomstruct, which the composite index cannot, since
            // roomstructid is its second column.
            migrationBuilder.CreateIndex(
                name: "IX_houseroom_roomstructid",
                table: "houseroom",
                column: "roomstructid");

            migrationBuilder.CreateIndex(
                name: "IX_indoormachine_createtime",
                table: "indoormachine",
                column: "createtime");

            // Unique within indoormachine; roomentrancemachine has no matching index, so addresses
            // there are not checked.
            migrationBuilder.CreateIndex(
                name: "IX_indoormachine_localip",
                table: "indoormachine",
                column: "localip",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_indoormachine_roomstructid",
                table: "indoormachine",
                column: "roomstructid");

            migrationBuilder.CreateIndex(
                name: "IX_leavevideo_entrancemachineid",
                table: "leavevideo",
                column: "entrancemachineid");

            migrationBuilder.CreateIndex(
                name: "IX_leavevideo_roomstructid",
                table: "leavevideo",
                column: "roomstructid");

            migrationBuilder.CreateIndex(
                name: "IX_roomentrancemachine_createtime",
                table: "roomentrancemachine",
                column: "createtime");

            migrationBuilder.CreateIndex(
                name: "IX_roomentrancemachine_roomstructid",
                table: "roomentrancemachine",
                column: "roomstructid");

            migrationBuilder.CreateIndex(
                name: "IX_roomstruct_createtime",
                table: "roomstruct",
                column: "createtime");

            // Plain index on parentid for finding a row's children, with no existence check on the
            // parent, since parentid has no foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_roomstruct_parentid",
                table: "roomstruct",
                column: "parentid");

            // Names must be unique among siblings only. Two rows under parentid "A" cannot both be
            // named "1", but "1" under "A" and "1" under "B" is allowed.
            migrationBuilder.CreateIndex(
                name: "IX_roomstruct_parentid_name",
                table: "roomstruct",
                columns: new[] { "parentid", "name" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_t_sys_userinfo_createtime",
                table: "t_sys_userinfo",
                column: "createtime");

            // Account names are unique, so a second t_sys_userinfo row with an existing u_account
            // fails on insert.
            migrationBuilder.CreateIndex(
                name: "IX_t_sys_userinfo_u_account",
                table: "t_sys_userinfo",
                column: "u_account",
                unique: true);
        }

        /// <summary>
        /// EF Core runs Down when this migration is reverted, and it discards every table and all
        /// of its data. Tables are dropped dependents first: the log, link and machine tables, then
        /// announcement, house, entrancemachine and finally roomstruct. No DropIndex calls are
        /// needed, because dropping a table removes its indexes with it.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The four log tables and the standalone tables have no foreign keys in either
            // direction, so their place in the drop order does not matter.
            migrationBuilder.DropTable(
                name: "_alarmlog");

            migrationBuilder.DropTable(
                name: "_indooralarmlog");

            migrationBuilder.DropTable(
                name: "_intercomlog");

            migrationBuilder.DropTable(
                name: "_unlocklog");

            // Both publish tables must go before announcement, and announcementpublish also before
            // entrancemachine.
            migrationBuilder.DropTable(
                name: "announcementindoorpublish");

            migrationBuilder.DropTable(
                name: "announcementpublish");

            migrationBuilder.DropTable(
                name: "backuppackage");

            migrationBuilder.DropTable(
                name: "callingmachine");

            // card, face and fingerprint reference house, so they are dropped before house further
            // down.
            migrationBuilder.DropTable(
                name: "card");

            migrationBuilder.DropTable(
                name: "face");

            migrationBuilder.DropTable(
                name: "fingerprint");

            // The two house link tables are dropped before house, entrancemachine and roomstruct,
            // which they reference.
            migrationBuilder.DropTable(
                name: "houseentrancemachine");

            migrationBuilder.DropTable(
                name: "houseroom");

            migrationBuilder.DropTable(
                name: "indoormachine");

            // leavevideo references both entrancemachine and roomstruct, so it must be gone before
            // either.
            migrationBuilder.DropTable(
                name: "leavevideo");

            migrationBuilder.DropTable(
                name: "roomentrancemachine");

            migrationBuilder.DropTable(
                name: "t_sys_config");

            migrationBuilder.DropTable(
                name: "t_sys_userinfo");

            migrationBuilder.DropTable(
                name: "template");

            migrationBuilder.DropTable(
                name: "upgradepackage");

            // Dropped only after both publish tables that reference it.
            migrationBuilder.DropTable(
                name: "announcement");

            // Dropped after card, face, fingerprint, houseroom and houseentrancemachine, the five
            // tables that pointed at it.
            migrationBuilder.DropTable(
                name: "house");

            // Must come after announcementpublish, houseentrancemachine and leavevideo, and before
            // roomstruct, which it references.
            migrationBuilder.DropTable(
                name: "entrancemachine");

            // Dropped last, because eight tables, entrancemachine among them, reference it.
            migrationBuilder.DropTable(
                name: "roomstruct");
        }
    }
}
