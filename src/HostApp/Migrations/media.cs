/*
 * Migration that adds a nullable type column to entrancemachine and builds a media schema of three
 * tables: mediaposition is the parent, and mediaaffichecontent and mediapositioneqtype each point
 * at it through a nullable position id. Up creates the parent before the two child tables because
 * their foreign keys reference mp_id, and adds the indexes last. Down reverses these steps,
 * dropping both children before the parent and removing the added column last, so Down after Up
 * restores the earlier schema.
 */
namespace HostApp.Migrations
{
    using System;
    using Microsoft.EntityFrameworkCore.Migrations;

    public partial class media : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable and has no default, so existing entrancemachine rows stay
            // valid without being given a value.
            migrationBuilder.AddColumn<string>(
                name: "type",
                table: "entrancemachine",
                type: "TEXT",
                maxLength: 50,
                nullable: true);

            // Only mp_name and mp_remarks may be null. Bool and DateTime values are kept in
            // INTEGER and TEXT columns. This table is created first because both later tables
            // reference mp_id.
            migrationBuilder.CreateTable(
                name: "mediaposition",
                columns: table => new
                {
                    mp_id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    mp_name = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    mp_height = table.Column<int>(type: "INTEGER", nullable: false),
                    mp_width = table.Column<int>(type: "INTEGER", nullable: false),
                    mp_x = table.Column<int>(type: "INTEGER", nullable: false),
                    mp_y = table.Column<int>(type: "INTEGER", nullable: false),
                    enable = table.Column<bool>(type: "INTEGER", nullable: false),
                    mp_remarks = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    lastmodifytime = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The key is a string of up to 50 characters, and nothing here generates its
                    // value.
                    table.PrimaryKey("PK_mediaposition", x => x.mp_id);
                });

            migrationBuilder.CreateTable(
                name: "mediaaffichecontent",
                columns: table => new
                {
                    mac_id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    mac_name = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    mac_positionid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    mac_fitdegree = table.Column<int>(type: "INTEGER", nullable: false),
                    mac_mediatype = table.Column<int>(type: "INTEGER", nullable: false),
                    mac_resourceurl = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    mac_remarks = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    mac_resourcemd5 = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    expirationtime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    publishtime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    lastmodifytime = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_mediaaffichecontent", x => x.mac_id);
                    // With cascade delete, removing a mediaposition row also removes every content
                    // row whose mac_positionid holds that mp_id. Because mac_positionid is
                    // nullable, a content row may also belong to no position.
                    table.ForeignKey(
                        name: "FK_mediaaffichecontent_mediaposition_mac_positionid",
                        column: x => x.mac_positionid,
                        principalTable: "mediaposition",
                        principalColumn: "mp_id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "mediapositioneqtype",
                columns: table => new
                {
                    mpe_id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    mpe_eqtype = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    mpe_positionid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    lastmodifytime = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_mediapositioneqtype", x => x.mpe_id);
                    // The same cascade rule applies here: deleting a position removes its
                    // equipment-type rows.
                    table.ForeignKey(
                        name: "FK_mediapositioneqtype_mediaposition_mpe_positionid",
                        column: x => x.mpe_positionid,
                        principalTable: "mediaposition",
                        principalColumn: "mp_id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This index on createtime lets queries filter or sort content by creation time
            // without scanning the table.
            migrationBuilder.CreateIndex(
                name: "IX_mediaaffichecontent_createtime",
                table: "mediaaffichecontent",
                column: "createtime");

            // This index on the foreign key column speeds lookups of content by position,
            // including the lookups made during cascade deletes.
            migrationBuilder.CreateIndex(
                name: "IX_mediaaffichecontent_mac_positionid",
                table: "mediaaffichecontent",
                column: "mac_positionid");

            migrationBuilder.CreateIndex(
                name: "IX_mediaposition_createtime",
                table: "mediaposition",
                column: "createtime");

            migrationBuilder.CreateIndex(
                name: "IX_mediapositioneqtype_createtime",
                table: "mediapositioneqtype",
                column: "createtime");

            // The unique pair means a position can list a given equipment type only once. For
            // example, rows (P1, A) and (P1, B) can coexist, but a second (P1, A) is rejected.
            // Because mpe_positionid is the leading column, this index also serves lookups by
            // position alone, so that foreign key gets no separate index.
            migrationBuilder.CreateIndex(
                name: "IX_mediapositioneqtype_mpe_positionid_mpe_eqtype",
                table: "mediapositioneqtype",
                columns: new[] { "mpe_positionid", "mpe_eqtype" },
                unique: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The child tables are dropped first so that no foreign key still references
            // mediaposition when it is dropped.
            migrationBuilder.DropTable(
                name: "mediaaffichecontent");

            migrationBuilder.DropTable(
                name: "mediapositioneqtype");

            migrationBuilder.DropTable(
                name: "mediaposition");

            // Dropping the column discards any type values already stored on entrancemachine rows.
            migrationBuilder.DropColumn(
                name: "type",
                table: "entrancemachine");
        }
    }
}
