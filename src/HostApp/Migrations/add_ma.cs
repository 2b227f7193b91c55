/*
 * Creates two tables, multichannelalarm and alarmchannel. Each one hangs off a roomstruct row
 * through a required roomstructid whose rows are deleted along with it. The migration also creates
 * their lookup and uniqueness indexes, and Down drops both tables again. The only rule joining the
 * two tables is the unique index on (multichannelalarmid, channelindex); multichannelalarmid is a
 * plain nullable text column.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace HostApp.Migrations
{
    public partial class add_ma : Migration
    {
        /// <summary>
        /// Up runs when the migration is applied. The tables are created first because the indexes
        /// created after them need those tables to exist.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every id and reference column is TEXT with a model length of 50. SQLite stores the
            // column as plain TEXT and does not reject longer strings.
            migrationBuilder.CreateTable(
                name: "alarmchannel",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    multichannelalarmid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    roomstructid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    alarmtype = table.Column<int>(type: "INTEGER", nullable: false),
                    channelindex = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key is the text id, and nothing in this table generates it, so every
                    // insert must supply one.
                    table.PrimaryKey("PK_alarmchannel", x => x.id);
                    // Deleting a roomstruct row deletes every alarmchannel row that names it, so
                    // removing a building node also removes its channel setup.
                    table.ForeignKey(
                        name: "FK_alarmchannel_roomstruct_roomstructid",
                        column: x => x.roomstructid,
                        principalTable: "roomstruct",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // DateTime values are kept as TEXT, the SQLite provider's storage form, and isonline
            // is a 0/1 INTEGER.
            migrationBuilder.CreateTable(
                name: "multichannelalarm",
                columns: table => new
                {
                    id = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    name = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    createtime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    lastmodifytime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    localip = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    isonline = table.Column<bool>(type: "INTEGER", nullable: false),
                    channels = table.Column<int>(type: "INTEGER", nullable: false),
                    roomstructid = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    num = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_multichannelalarm", x => x.id);
                    // Same cascade as alarmchannel: deleting the roomstruct row removes the alarm
                    // units placed on it.
                    table.ForeignKey(
                        name: "FK_multichannelalarm_roomstruct_roomstructid",
                        column: x => x.roomstructid,
                        principalTable: "roomstruct",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Allows one channel per index per unit, so a second row (A, 1) fails while (A, 0) and
            // (A, 1) coexist. SQLite treats NULLs as distinct here, so two rows (null, 1) both
            // insert.
            migrationBuilder.CreateIndex(
                name: "IX_alarmchannel_multichannelalarmid_channelindex",
                table: "alarmchannel",
                columns: new[] { "multichannelalarmid", "channelindex" },
                unique: true);

            // Serves lookups and cascade checks by roomstructid. The composite index above leads
            // with multichannelalarmid and cannot serve them.
            migrationBuilder.CreateIndex(
                name: "IX_alarmchannel_roomstructid",
                table: "alarmchannel",
                column: "roomstructid");

            migrationBuilder.CreateIndex(
                name: "IX_multichannelalarm_createtime",
                table: "multichannelalarm",
                column: "createtime");

            // When num is set it must be unique. Any number of rows may leave it null, since
            // SQLite unique indexes never match two NULLs.
            migrationBuilder.CreateIndex(
                name: "IX_multichannelalarm_num",
                table: "multichannelalarm",
                column: "num",
                unique: true);

            // Serves listing units by building node and the cascade from roomstruct.
            migrationBuilder.CreateIndex(
                name: "IX_multichannelalarm_roomstructid",
                table: "multichannelalarm",
                column: "roomstructid");
        }

        /// <summary>
        /// Reverses Up. Dropping a table takes its indexes with it, and every row in both tables is
        /// lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Neither table references the other, so the drop order does not matter to any
            // constraint.
            migrationBuilder.DropTable(
                name: "alarmchannel");

            migrationBuilder.DropTable(
                name: "multichannelalarm");
        }
    }
}
