/*
 * Adds an optional macaddress text column to the indoormachine table, the nightstarthour and
 * nightendhour columns to the roomentrancemachine table and the cascading foreign key from
 * alarmchannel to multichannelalarm on Up, and removes them on Down, so the two methods must stay
 * exact mirrors.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace HostApp.Migrations
{
    public partial class add_MacAddress : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows get NULL and need no default value.
            migrationBuilder.AddColumn<string>(
                name: "macaddress",
                table: "indoormachine",
                type: "TEXT",
                maxLength: 50,
                nullable: true);

            // Existing rows start with 0 for both hours.
            migrationBuilder.AddColumn<int>(
                name: "nightstarthour",
                table: "roomentrancemachine",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "nightendhour",
                table: "roomentrancemachine",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // SQLite cannot add a constraint in place: the alarmchannel table is rebuilt with it.
            migrationBuilder.AddForeignKey(
                name: "FK_alarmchannel_multichannelalarm_multichannelalarmid",
                table: "alarmchannel",
                column: "multichannelalarmid",
                principalTable: "multichannelalarm",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every value stored in this column.
            migrationBuilder.DropColumn(
                name: "macaddress",
                table: "indoormachine");

            migrationBuilder.DropForeignKey(
                name: "FK_alarmchannel_multichannelalarm_multichannelalarmid",
                table: "alarmchannel");

            migrationBuilder.DropColumn(
                name: "nightstarthour",
                table: "roomentrancemachine");

            migrationBuilder.DropColumn(
                name: "nightendhour",
                table: "roomentrancemachine");
        }
    }
}
